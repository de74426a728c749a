/*
 * Keeps the player's social identity and runs the Facebook and Twitter flows. Names, ID, locale
 * and gender sit in static fields with offline defaults. Start restores a saved profile picture
 * and the last profile JSON, then logs in automatically if the login screen was dismissed before.
 * A login passes through SDK init, the login dialog, the picture download, and a profile request
 * whose reply is parsed and cached. Social store items wait in socialBuyItem between the share
 * request and its callback, which grants the reward and closes the shop.
 */
using Facebook.MiniJSON;
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Analytics = UnityEngine.Analytics.Analytics;
using Random = UnityEngine.Random;

public class FacebookManager : Singleton<FacebookManager> {
    public delegate void EventHandler();
    public static event EventHandler FacebookInfoReceived;

    public static string FirstName = "Egg";
    public static string LastName = string.Empty;
    public static string FullName = "Egg Master";
    public static string ID = string.Empty;
    public static string Locale = "en_US";
    public static string Gender = string.Empty;

    public static event EventHandler FullNameReceived;
    public static event EventHandler FacebookPictureReceived;
    public static event EventHandler FacebookShared;
    public static event EventHandler TwitterShared;
    public static event EventHandler LanguageChanged;

    public static bool FacebookInfoReceiveComplete { get; private set; }

    public static bool isTester() {
        // Matches the Facebook ID against the fixed test list; otherwise only the editor counts as
        // a tester.
        foreach (var id in TestIDList) {
            if (ID == id) return true;
        }

        return Application.isEditor;
    }


    const string ProfilePicPath = "/Images/Profile.png";
    public static Texture2D ProfilePic;
    public Texture2D DefaultProfilePic;
    public static bool ShouldShowLoginScreen;

    StoreManager.StoreItemObject socialBuyItem;

    void Awake() {
        // Defaults to true, so the login screen shows until a first successful login clears it.
        ShouldShowLoginScreen = CryptoPlayerPrefsX.GetBool("ShouldShowLoginScreen", true);
        Localization.LoadCSV(Resources.Load<TextAsset>("EggFight-Localization - Sheet1"), false);
        if (CryptoPlayerPrefs.HasKey("language")) {
            // Assigning through the property also sets Localization, raises LanguageChanged and
            // writes the value back, even when the value came from prefs.
            LanguageToUse = (SystemLanguage)CryptoPlayerPrefs.GetInt("language", (int)SystemLanguage.English);
        } else {
            LanguageToUse = Application.systemLanguage;
        }
    }

    void Start() {
        Prime31.Twitter.loginSucceededEvent += HandleloginSucceededEvent;
        Prime31.Twitter.tweetSheetCompletedEvent += TweetSheetCompletedEventHandler;

        // LoadTexture returns DefaultProfilePic when no saved file exists, so the picture event
        // fires only for a saved picture.
        ProfilePic = LoadTexture(ProfilePicPath, DefaultProfilePic);
        if (ProfilePic != DefaultProfilePic) {
            if (FacebookPictureReceived != null) {
                FacebookPictureReceived();
            }
        }

        if (iCloudSyncPrefs.HasKey("FacebookInfo")) {
            // The cached profile reply fills in the names before any login, so they show while
            // offline.
            ParseFacebookData(iCloudSyncPrefs.GetString("FacebookInfo", string.Empty));
        }

        // Automatic login is skipped in the macOS editor and for players who have not yet used the
        // login screen.
        if (Application.platform != RuntimePlatform.OSXEditor && !ShouldShowLoginScreen) {
            LoginWithFacebook();
        }
    }

    public void LoginWithFacebook() {
        if (FB.IsInitialized) {
            FacebookInitComplete();
        } else {
            FB.Init(FacebookInitComplete);
        }
    }

    void FacebookInitComplete() {
        print("Facebook init complete");
        if (FB.IsLoggedIn) {
            // The player is already logged in, so the dialog is skipped; LoginCallback never reads
            // its argument, so passing null is enough.
            LoginCallback(null);
        } else {
            var perms = new List<string>() {"public_profile"};

            FB.LogInWithReadPermissions(perms, LoginCallback);
        }
    }

    void LoginCallback(ILoginResult result) {
        if (FB.IsLoggedIn) {
            print("Facebook login succes");
            ID = AccessToken.CurrentAccessToken.UserId;

            StartCoroutine(GetFacebookPicture());

            FB.ActivateApp();
            FB.API("me?fields=about,gender,first_name,last_name,locale,name", HttpMethod.GET, FacebookDataCallBack);
            // Only the first successful login grants two energy, and the flag is saved as cleared
            // so the grant never repeats.
            if (ShouldShowLoginScreen) {
                ShouldShowLoginScreen = false;
                UserManager.EnergyCount += 2;
                CryptoPlayerPrefsX.SetBool("ShouldShowLoginScreen", false);
            }

            // Taken off before they are added, so repeated logins keep one of each.
            ObjManager.LevelChanged -= SendLevelAsScore;
            ObjManager.LevelChanged += SendLevelAsScore;
            MatchManager.GameEnded -= PostEndGameResult;
            MatchManager.GameEnded += PostEndGameResult;
        } else {
            print("Facebook login failed!");
            LoadGameCenterData();
        }
    }

    public void LoadGameCenterData() {
      
    }

    void SendLevelAsScore() {
        // The current level is posted as the player's Facebook score.
        var scoresRequest = new Dictionary<string, string> {{"score", ObjManager.CurrentLevel.ToString()}};
        FB.API("/me/scores", HttpMethod.POST, null, scoresRequest);
        FB.LogAppEvent("fb_mobile_level_achieved", null);
    }

    void PostEndGameResult() {
        
    }

    void FacebookDataCallBack(IGraphResult result) {
        // An error reply keeps the profile already held.
        if (!string.IsNullOrEmpty(result.Error)) return;
        var response = result.RawResult;
        ParseFacebookData(response);
        // Stored raw so the next Start can parse it before logging in.
        iCloudSyncPrefs.SetString("FacebookInfo", response);
    }

    private void ParseFacebookData(string response) {
        print("Facebook info is : " + response);
        var json = new JSONObject(response);
        json.GetField(ref FirstName, "first_name");
        json.GetField(ref LastName, "last_name");
        json.GetField(ref FullName, "name");
        json.GetField(ref Locale, "locale");
        json.GetField(ref ID, "id");
        json.GetField(ref Gender, "gender");

        // Any other gender value leaves the analytics gender unset.
        if (Gender == "male") {
            Analytics.SetUserGender(UnityEngine.Analytics.Gender.Male);
        } else if (Gender == "female") {
            Analytics.SetUserGender(UnityEngine.Analytics.Gender.Female);
        }

        FirstName = ParseUnicodeEscapes(FirstName);
        LastName = ParseUnicodeEscapes(LastName);
        FullName = ParseUnicodeEscapes(FullName);

        // Both events fire before FacebookInfoReceiveComplete turns true, so their handlers still
        // see it as false.
        if (FullNameReceived != null) {
            FullNameReceived();
        }

        if (FacebookInfoReceived != null) {
            FacebookInfoReceived();
        }

        FacebookInfoReceiveComplete = true;
    }

    public static string ParseUnicodeEscapes(string escapedString) {
        // Replace C# escaped characters
        string output = escapedString
            // Double backslash can erroneously suppress single-char escapes,
            // so use the private char \uF00B to signify that a double-backslash
            // string was there
            .Replace("\\\\", "\uF00B")
            .Replace("\\\\", "\\"); // Unescape double backslashes

        // Replace C# Unicode character references with proper characters
        output =
            new Regex(@"(?:\\u([0-9a-fA-F]{4}))|(?:\\U([0-9a-fA-F]{8}))")
                .Replace(output, (match) =>
                                     ((char) int.Parse(match.Value.Substring(2), NumberStyles.HexNumber))
                                         .ToString(CultureInfo.InvariantCulture));

        // Finally, replace the double-backslash escapements that we hid before
        output = output.Replace("\uF00B", "\\");
        return output;
    }

    IEnumerator GetFacebookPicture() {
        // Requests a 120×120 picture for the current ID, so ID must be set first.
        var www = new WWW("https://graph.facebook.com/" + ID + "/picture?width=120&height=120");

        yield return www;

        if (!string.IsNullOrEmpty(www.error)) {
            // On error, the current picture, whether saved or default, stays in place.
            Debug.LogError("Problem getting player picture ");
            yield break;
        }

        ProfilePic = www.texture;
        print("Facebook picture received");
        if (FacebookPictureReceived != null) {
            FacebookPictureReceived();
        }

        // Saved to disk so the next Start shows it without a network call.
        SaveTexture(ProfilePicPath, ProfilePic);
    }

    public string GetShortName() {
        // First "Egg" and last "Master" give "Egg M."; an empty last name leaves only the first
        // name.
        var res = FirstName;
        if (LastName.Length > 0) {
            res += " " + LastName[0] + ".";
        }

        return res;
    }

    void SaveTexture(string relativePath, Texture2D texture) {
        // The size goes into plain PlayerPrefs so LoadTexture can use it when it allocates the
        // texture.
        PlayerPrefs.SetInt("ProfilePicWidth", texture.width);
        PlayerPrefs.SetInt("ProfilePicHeight", texture.height);

        // Takes the directory part of the path: "/Images/Profile.png" gives the persistent data
        // path plus "/Images".
        var path = Application.persistentDataPath + relativePath.Substring(0, relativePath.LastIndexOf('/'));

        Directory.CreateDirectory(path);
        File.WriteAllBytes(Application.persistentDataPath + relativePath, texture.EncodeToPNG());
    }

    Texture2D LoadTexture(string relativePath, Texture2D defaultTexture = null) {
        if (File.Exists(Application.persistentDataPath + relativePath)) {
            // Starts at the saved size, or 180×180 if none was saved; LoadImage then resizes it to
            // match the decoded PNG.
            var result = new Texture2D(PlayerPrefs.GetInt("ProfilePicWidth", 180), PlayerPrefs.GetInt("ProfilePicHeight", 180));
            result.LoadImage(File.ReadAllBytes(Application.persistentDataPath + relativePath));

            return result;
        } else {
            return defaultTexture;
        }
    }

    public void MakeASocialBuy(StoreManager.StoreItemObject item) {
        // Held so the share or request callback knows which reward to grant; a sponsor type not
        // listed below stores the item without starting anything.
        socialBuyItem = item;

        if (item.Sponsor == StoreManager.StoreItemObject.SponsorType.Twitter) {
            SharePostOnTwitter();
        } else if (item.Sponsor == StoreManager.StoreItemObject.SponsorType.Facebook) {
            SharePostOnFacebook();
        } else if (item.Sponsor == StoreManager.StoreItemObject.SponsorType.FacebookFriend) {
            FB.AppRequest(
                GetSocialMessege(),
                null,
                null,
                null,
                null,
                string.Empty,
                Localization.Get("FBFriendTitle"),
                appRequestCallback);
        }
    }

    public void SharePostOnFacebook() {
        // Without a login, this only starts one and returns; the share must be requested again
        // afterwards.
        if (!FB.IsLoggedIn) {
            Instance.LoginWithFacebook();
            return;
        }

        FB.FeedShare(
            string.Empty,
            new System.Uri("https://itunes.apple.com/app/id828989994"),
            GetSocialMessege(),
            Localization.Get("FBFeedLinkName"),
            string.Empty,
            new System.Uri("https://cdn.example/files/Icon512.png"),
            string.Empty,
            FacebookPostCallback
        );
    }

    public void SharePostOnTwitter() {
      print("Sharing on twitter");
        // Without a login this asks for one; HandleloginSucceededEvent shares once it succeeds.
        if (Prime31.Twitter.isLoggedIn()) {
            Prime31.Twitter.showTweetComposer(GetSocialMessege());
        } else {
            Prime31.Twitter.showLoginDialog();
        }
    }

    void FacebookPostCallback(IShareResult result) {
        Debug.Log("FacebookPostCallback");
        if (result != null) {
            // Energy is granted only for a share that was not cancelled and has a pending item,
            // and clearing the item limits the grant to once. FacebookShared fires whether or not
            // an item was pending.
            if (!result.Cancelled) {
                if (socialBuyItem != null) {
                    UserManager.EnergyCount += socialBuyItem.Amonth;
                    socialBuyItem.Available = false;
                    socialBuyItem = null;
                    StoreHandler.Instance.CloseTheShop();
                }

                if (FacebookShared != null) {
                    FacebookShared();
                }
            }
        }
    }

    string GetSocialMessege() {
        // Random.Range with int bounds excludes 7, so one of the keys socialShare1 to socialShare6
        // is used, with the localized race name filled in.
        return string.Format(Localization.Get("socialShare" + Random.Range(1, 7)),
            Localization.Get(Singleton<UserManager>.Instance.ChoosenEggGuy.Race.RaceType.ToString())) + " #EggFight";
    }

    void appRequestCallback(IAppRequestResult result) {
        Debug.Log("appRequestCallback");

        if (result != null) {
            // A null or non-object reply becomes an empty dictionary, which grants nothing.
            var dict = Json.Deserialize(result.RawResult) as Dictionary<string, object> ?? new Dictionary<string, object>();
            object obj = 0;
            if (dict.TryGetValue("cancelled", out obj)) {
                Debug.Log("Request cancelled");
            } else if (dict.TryGetValue("request", out obj)) {
                print(result.RawResult);
                if (dict.ContainsKey("to")) {
                    var to = dict["to"] as List<object>;
                    print("Request end invitation count " + to.Count);

                    // Gold scales with the number of invites sent: an item Amonth of 5 sent to 3
                    // friends gives 15. This path needs socialBuyItem to still be set.
                    UserManager.GoldCount += socialBuyItem.Amonth * to.Count;

                    socialBuyItem.Available = false;
                    socialBuyItem = null;
                    StoreHandler.Instance.CloseTheShop();
                }
            }
        }
    }

    private void TweetSheetCompletedEventHandler(bool done) {
        print("Share to twitter completed: " + done);
        // Grants the same reward as the Facebook share, but only when the composer reports done.
        if (done) {
            if (socialBuyItem != null) {
                UserManager.EnergyCount += socialBuyItem.Amonth;
                socialBuyItem.Available = false;
                socialBuyItem = null;
                StoreHandler.Instance.CloseTheShop();
            }

            if (TwitterShared != null) {
                TwitterShared();
            }
        }
    }

    void HandleloginSucceededEvent(string obj) {
        print("Twitter log in success");
        SharePostOnTwitter();
    }

    public static SystemLanguage LanguageToUse {
        get { return _languageToUse; }
        // Localization takes the enum name, such as "English". Listeners are raised before the
        // value is saved.
        set {
            _languageToUse = value;
            Localization.language = LanguageToUse.ToString();
            if (LanguageChanged != null) {
                LanguageChanged();
            }

            CryptoPlayerPrefs.SetInt("language", (int)value);
        }
    }

    static SystemLanguage _languageToUse = SystemLanguage.English;

    private static string[] TestIDList = new[] {"100000001", "100000002", "100000003"};
}
