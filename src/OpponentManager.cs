/*
 * Keeps a queue of opponents for matches and refills it from the network. Start seeds the list
 * with locally named opponents. SelectRandomOpponent takes from the head, and when few remain it
 * starts a GameSparks "GetPlayers" event request whose players are appended and shuffled. If fewer
 * than 18 remain after that response, a second HTTP request for random users tops the list up
 * toward 20. The first successful network fill drops the seeded local names. Each OpponentHolder
 * either rolls its level, egg and difficulty around the player's level or takes them from server
 * data, and loads a Facebook profile picture in a coroutine.
 */
using Facebook.MiniJSON;
using GameSparks.Api.Requests;
using GameSparks.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OpponentManager : Singleton<OpponentManager>
{
    /// <summary>
    /// Start seeds the list from these names. The first successful network fill removes them by
    /// full name. Start reads element 0 of the list, so at least one name is needed.
    /// </summary>
    public string[] LocalOpponentNames;
    /// <summary>
    /// The name-only constructor picks from these at random and indexes into the array, so it needs
    /// at least one icon.
    /// </summary>
    public Texture2D[] OfflineOpponentIcons;

    /// <summary>
    /// Target size of the list, also used as the request limit and as the lower bound of the level
    /// window.
    /// </summary>
    private const int NumberOfOpponentsToKeep = 20;
    public List<OpponentHolder> OpponentList;
    private OpponentHolder _currentOpponent;
    public OpponentHolder CurrentOpponent { get { return _currentOpponent; } private set { _currentOpponent = value; } }
    /// <summary>
    /// Cursor for GetPlayerToShowOnly, separate from the queue head.
    /// </summary>
    private int lastIndex;

    /// <summary>
    /// Set while an event request is in flight, so further calls return at once until the response
    /// callback clears it.
    /// </summary>
    private bool UpdateInProgress;
    /// <summary>
    /// Shared by both fill paths so the seeded local opponents are filtered out only once.
    /// </summary>
    private bool LocalsAreInside = true;

    private void Start()
    {
        OpponentList = new List<OpponentHolder>();
        foreach (string str in LocalOpponentNames)
        {
            OpponentList.Add(new OpponentHolder(str));
        }
        CurrentOpponent = OpponentList[0];
    }

    public void SelectRandomOpponent()
    {
        // An empty list gives null, which asks for a refill and keeps the current opponent.
        var opponent = OpponentList.FirstOrDefault();
        if (opponent == null)
        {
            StartCoroutine(GetPlayerListFromParse());
            return;
        }
        OpponentList.RemoveAt(0);
        CurrentOpponent = opponent;
        // The chosen opponent is rotated to the tail while 11 or fewer remain, so a short list
        // keeps cycling. Example: 12 entries become 11 after removal, so it is re-added; 13 become
        // 12 and it is dropped.
        if (OpponentList.Count <= 11)
        {
            OpponentList.Add(opponent);
        }
        // At 6 or fewer a refill starts, and the in-flight guard stops overlapping requests.
        if (OpponentList.Count <= 6)
        {
            StartCoroutine(GetPlayerListFromParse());
        }
    }

    //Same as the other ones but doesn't remove it from the opponentList
    public OpponentHolder GetPlayerToShowOnly()
    {
        // With an empty list a fresh name-only opponent is built on each call, rolling a new
        // level, egg and icon.
        if (OpponentList.Count == 0)
        {
            return new OpponentHolder("EggFighter");
        }
        // Advances before reading, so the first call returns index 1 (or 0 with a single entry).
        // The modulo keeps the cursor valid after the list shrinks.
        lastIndex = (lastIndex += 1) % OpponentList.Count;
        return OpponentList[lastIndex];
    }

    public void SetOpponent(OpponentHolder opponent)
    {
        CurrentOpponent = opponent;
        // Unlike SelectRandomOpponent, the chosen opponent is taken out rather than rotated to the
        // tail.
        OpponentList.Remove(opponent);
    }

    public void StartOpponentPull()
    {
        StartCoroutine(GetPlayerListFromParse());
    }

    public void PullFromCaltatecDirectly()
    {
        // Skips the event request and its in-progress guard and asks the fallback request for a
        // full 20.
        StartCoroutine(GetPlayerListFromCaltatec(NumberOfOpponentsToKeep));
    }


    IEnumerator GetPlayerListFromParse()
    {
        if (UpdateInProgress) yield break;
        UpdateInProgress = true;

        int myLevel = ObjManager.CurrentLevel;
        JSONObject myJson = new JSONObject(JSONObject.Type.OBJECT);
        // Level window for server opponents; at level 15 this asks for levels 10 to 30, and the
        // window stays within 10 to 50.
        int minLevel = Mathf.Clamp(myLevel - NumberOfOpponentsToKeep, 10, 50);
        int maxLevel = Mathf.Clamp(myLevel * 2, NumberOfOpponentsToKeep, 50);
        int limit = NumberOfOpponentsToKeep;

        // The coroutine ends right after sending. The list changes later in the callback, and
        // UpdateInProgress stays set until then.
        new LogEventRequest()
            .SetEventKey("GetPlayers")
            .SetEventAttribute("minLevel", minLevel)
            .SetEventAttribute("maxLevel", maxLevel)
            .SetEventAttribute("limit", limit)
            .Send((response => {
                if (!response.HasErrors)
                {
                    List<GSData> data = response.ScriptData.GetGSDataList("Players");
                    for (int i = 0, dataCount = data.Count; i < dataCount; i++)
                    {
                        GSData log = data[i];
                        string name = log.GetString("name");
                        string userId = log.GetString("userId");
                        // GetInt returns a nullable, so reading .Value needs each record to carry
                        // level, EggIndex and RaceIndex.
                        int level = log.GetInt("level").Value;
                        int eggIndex = log.GetInt("EggIndex").Value;
                        int RaceIndex = log.GetInt("RaceIndex").Value;
                        // The signed-in player's own record is skipped.
                        if (userId != FacebookManager.ID)
                        {
                            OpponentHolder holder = new OpponentHolder(name, level, RaceIndex, eggIndex, userId);
                            // The first ten pictures load at once. Later ones wait 0.3 s per
                            // index, so entry 15 waits 4.5 s, which spreads the image requests
                            // out.
                            if (i >= 10)
                            {
                                StartCoroutine(GetImageWithDelay(holder, userId, i * 0.3f));
                            }
                            else {
                                StartCoroutine(holder.GetPicture("https://graph.facebook.com/" + userId + "/picture?width=120&height=120"));
                            }
                            OpponentList.Add(holder);
                        }
                    }
                    if (LocalsAreInside)
                    {
                        LocalsAreInside = false;
                        // Keeps only opponents whose name matches no local name, so a server
                        // player sharing a local name is dropped too.
                        OpponentList = OpponentList.Where(x => LocalOpponentNames.All(y=>y!=x.FullName)).ToList();
                    }
                    Shuffle(OpponentList);
                }
                else
                {
                    Debug.LogError("GetPlayerListFromParse errors: " + response.Errors);
                }
                // Also runs after errors and asks for the shortfall to 20. With 15 entries it asks
                // for 5.
                if (OpponentList.Count < 18) {
                    StartCoroutine(GetPlayerListFromCaltatec(NumberOfOpponentsToKeep - OpponentList.Count));
                }
                UpdateInProgress = false;
            }));
    }

    IEnumerator GetImageWithDelay(OpponentHolder opponent, string userId, float delay)
    {
        yield return new WaitForSeconds(delay);
        StartCoroutine(opponent.GetPicture("https://graph.facebook.com/" + userId + "/picture?width=120&height=120"));
    }

    /// <summary>
    /// Fisher–Yates shuffle: each position swaps with a random one at or after it. The int
    /// Random.Range excludes its upper bound, so r stays in range.
    /// </summary>
    private void Shuffle(List<OpponentHolder> alpha)
    {
        for (var i = 0; i < alpha.Count; i++)
        {
            var tmp = alpha[i];
            var r = UnityEngine.Random.Range(i, alpha.Count);
            alpha[i] = alpha[r];
            alpha[r] = tmp;
        }
    }

    /// <summary>
    /// Fallback fill from a JSON array of objects with userId and userName. These opponents get
    /// rolled stats from the name-only constructor, and their ID is set afterwards.
    /// </summary>
    IEnumerator GetPlayerListFromCaltatec(int NumberOfGuys)
    {
        print("Fallback to Caltatec Opponents");
        string RandomPlayerUrl = "http://opponents.example/stress/getRandomUsers.php?count=" + NumberOfGuys;
        WWW www = new WWW(RandomPlayerUrl);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("Problem getting random playerlist " + www.error);
            yield break;
        }

        var newlist = Facebook.MiniJSON.Json.Deserialize(www.text) as List<object>;
        // Filters out the local opponents before the new entries are added, so the new entries are
        // never matched against the local names.
        if (LocalsAreInside)
        {
            LocalsAreInside = false;
            OpponentList = OpponentList.Where(x => LocalOpponentNames.All(y => y != x.FullName)).ToList();
        }

        foreach (var obj in newlist)
        {
            var dic = obj as Dictionary<string, object>;
            if (dic["userId"] as string != FacebookManager.ID)
            {
                var opponent = new OpponentHolder(dic["userName"] as string);
                opponent.FacebookID = dic["userId"] as string;
                StartCoroutine(opponent.GetPicture("https://graph.facebook.com/" + dic["userId"] + "/picture?width=120&height=120"));
                OpponentList.Add(opponent);
                // Once the list holds more than 5, each further addition waits half a second, so
                // the remaining entries arrive over time.
                if (OpponentList.Count > 5)
                    yield return new WaitForSeconds(0.5f);
            }
        }
    }
}

public class TouchTimeHolder
{
    public float ScreenPositionNormalized;
    public float Time;

    public TouchTimeHolder(float time, float screenPos)
    {
        Time = time;
        ScreenPositionNormalized = screenPos;
    }
}

[Serializable]
public class OpponentHolder
{
    public string FacebookID = string.Empty;
    public string FullName;
    public Texture2D ProfilePic;
    public int Level;

    public float Difficulty;

    public EggGuyData OpponentEggGuy;
    public OpponentHolder(string name)
    {
        int level = ObjManager.CurrentLevel;
        FullName = name;
        Difficulty = GetDifficulty();
        // Same level window as the server request. At level 30 this gives Range(10, 50), so 10 to
        // 49, because the int upper bound is exclusive.
        int minLevel = Mathf.Clamp(level - 20, 10, 50);
        int maxLevel = Mathf.Clamp(level * 2, 20, 50);
        Level = UnityEngine.Random.Range(minLevel, maxLevel);

        var AllEggs = Singleton<EggTypeManager>.Instance.ListOfAllEggsTotal;
        // max is the last egg whose required level the rolled level meets.
        int max = AllEggs.FindLastIndex(x => x.MinLvlRequared <= Level);

        int wantedIndex;
        // One time in four, any egg from 0 to max is picked; otherwise one of the last three up to
        // max. Example: max 8 gives 0 to 8, or 6 to 8.
        if (UnityEngine.Random.Range(0, 4) == 0)
        {
            wantedIndex = Mathf.Clamp(UnityEngine.Random.Range(0, max + 1), 0, AllEggs.Count);
        }
        else //take egg in window
        {
            wantedIndex = Mathf.Clamp(UnityEngine.Random.Range(max - 2, max + 1), 0, AllEggs.Count);
        }

        var egg = AllEggs[wantedIndex];
        OpponentEggGuy = egg;
        // A random offline icon, replaced if GetPicture later succeeds.
        ProfilePic = Singleton<OpponentManager>.Instance.OfflineOpponentIcons[UnityEngine.Random.Range(0, Singleton<OpponentManager>.Instance.OfflineOpponentIcons.Length)];
      }

    public OpponentHolder(string name, int level, int RaceIndex, int EggIndex, string FacebookID = "")
    {
        FullName = name;
        Level = level;
        // A race index past the end is capped to the last race.
        if (RaceIndex >= Singleton<EggTypeManager>.Instance.EggRace.Length)
        {
            RaceIndex = Singleton<EggTypeManager>.Instance.EggRace.Length - 1;
        }
        OpponentEggGuy = Singleton<EggTypeManager>.Instance.EggRace[RaceIndex].GuyList[EggIndex];
        // Starts with the default picture until a GetPicture call replaces it.
        ProfilePic = Singleton<FacebookManager>.Instance.DefaultProfilePic;
        Difficulty = GetDifficulty();
        this.FacebookID = FacebookID;
    }

    /// <summary>
    /// Rolls difficulty from the player's own level, not the opponent's. Example: level 35 with win
    /// ratio 0.5 gives a range of 0.5 to 1.0, and a ratio below 0.4 halves both ends to 0.25 and
    /// 0.5. Above level 70 max becomes 1.25, and above 100 min becomes 0.75; both override the
    /// halving.
    /// </summary>
    float GetDifficulty()
    {
        int level = ObjManager.CurrentLevel;
        float min = Mathf.Min(level / 70f, 0.5f);
        float max = level > 7 ? 1.0f : 0.5f;
        if (MatchManager.GetWinRatio() < 0.4f)
        {
            min /= 2;
            max /= 2;
        }

        if (level > 70)
        {
            max = 1.25f;
        }

        if (level > 100)
        {
            min = 0.75f;
        }

        return UnityEngine.Random.Range(min, max);
    }

    public string FirstName
    {
        get
        {
            // First word of the trimmed name; a name with no spaces is returned whole.
            return FullName.Trim().Split(' ')[0];
        }
    }

    /// <summary>
    /// Assigns the texture only on success, so a failed load keeps the picture already set.
    /// </summary>
    public IEnumerator GetPicture(string url)
    {

        WWW www = new WWW(url);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            yield break;
        }
        ProfilePic = www.texture;
    }
}
