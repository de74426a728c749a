/*
 * Drives the in-match announcer: round banners, the "fight" quad, timeout and KO sprites, and
 * short combo or status texts on one label, each paired with a voice clip picked by language.
 * Start schedules the first round banner and subscribes to GameEventManager events for match
 * start, hits and ass kicks, and OnDestroy undoes both. The one label is shared state:
 * ShowComboTextHelper refuses new text while it is enabled, and the scheduled HideComboText frees
 * it again. Only ShowCustomText with overridePreviousText can replace a text that is still
 * showing.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class FightTextController : Singleton<FightTextController> {
	
	/// <summary>
	/// Serializable so arrays of these pairs can be filled in the inspector; each pairs a line of
	/// text with the clip spoken with it.
	/// </summary>
	[Serializable]
	public class TextVoicePair {
		public string Text;
		public AudioClip Sound;
	}
	
	public UILabel FightTestLabel;
	public Color BadTextColor;
	public Color GoodTextColor;
	/// <summary>
	/// Read from the label in Start, before any text changes it, and restored when ShowCustomText
	/// gets TextColor 0.
	/// </summary>
	private Color DefaultTextColor; 
	public TextVoicePair[] ComboTextPairList;
	public TextVoicePair[] ComboTextPairListBad;
	/// <summary>
	/// Turkish combo list, used for both good and bad hits.
	/// </summary>
	public TextVoicePair[] ComboTextPairListTR;
	
	//fight texts
	public UI2DSprite FightTextSprite;
	public Sprite Round1Texture;
	public Sprite Round2Texture;
	public Sprite FinalRoundTexture;
	public Sprite KoTexture;
	public Sprite TimeOutTexture;
	
	//audios
	public AudioSource audioSource;
	public AudioClip[] HeadBlock,HeadBlockTR;
	public AudioClip FirstCrackEN,FirstCrackTR;
	public AudioClip SoundRound1,SoundRound1TR;
	public AudioClip SoundRound2,SoundRound2TR;
	public AudioClip SoundRoundFinal;
	public AudioClip SoundFight;
	public AudioClip SoundPerfect,SoundPerfectTR;
	public AudioClip SoundKO,SoundKOTR;
	public AudioClip SoundTimeout;
	
	/// <summary>
	/// Appear time sizes the grow and scale tweens; disappear time is taken out of each total
	/// duration so the shrink ends on time.
	/// </summary>
	float TextAppearDuration = 0.4f, TextDisappearDuration = 0.2f;
	
	/// <summary>
	/// Steps through the head block clips in order, wrapping at the array length.
	/// </summary>
	int lastHeadBlockVoiceIndex = 0;
	
	/// <summary>
	/// Indexed by the integer value of RaceTypes, so each array needs an entry for every race value
	/// used.
	/// </summary>
	public TextVoicePair[] SuperPowerSoundsEnglish, SuperPowerSoundsTurkish;
	
	public MeshRenderer StaticFightQuad;

	/// <summary>
	/// Hits with damage at or below this show no combo text.
	/// </summary>
	public float MinDamageToShowText;
	
	void Start()
	{
		// The round banner waits half a second after Start.
		Invoke ("GetShowRoundStart",0.5f);
		
		GameEventManager.MatchStarted += ShowFight;
		GameEventManager.HitToOpponent += ShowRandomComboTextByHealth;
		GameEventManager.HitToUser += ShowRandomBADComboTextByHealth;
		GameEventManager.AssKick += HandleAssKick;
		DefaultTextColor = FightTestLabel.color;
	}
	
	/// <summary>
	/// Static events would keep calling this object after it is destroyed, so every handler added
	/// in Start is removed here.
	/// </summary>
	void OnDestroy () {
		//cancel scheduled events (hides)
		CancelInvoke();
		
		GameEventManager.MatchStarted -= ShowFight;
		GameEventManager.HitToOpponent -= ShowRandomComboTextByHealth;
		GameEventManager.HitToUser -= ShowRandomBADComboTextByHealth;
		GameEventManager.AssKick -= HandleAssKick;
	}
	
	void GetShowRoundStart(){
		ShowRoundStart(MatchManager.Instance.RoundCount);
	}

    /// <summary>
    /// Endless mode shows no round banner or voice. Round 2 and 3 get their own sprites; any other
    /// round number shows the round 1 sprite.
    /// </summary>
    public void ShowRoundStart(int round = 1) {
        if (MatchManager.CurrentGameMode == MatchManager.GameType.Endless) {
            return;
        }
        print("Showign round start tex no " + round);
		Sprite texToShow = Round1Texture;
		if(round == 2)
			texToShow = Round2Texture;
		else if(round == 3)
			texToShow = FinalRoundTexture;
		StartCoroutine(ShowTexture(texToShow, 2,false));
		
		AudioClip au = null;
		if(round == 1)
			au = (FacebookManager.LanguageToUse == SystemLanguage.Turkish) ? SoundRound1TR : SoundRound1;
		else if(round == 2)
			au = (FacebookManager.LanguageToUse == SystemLanguage.Turkish) ? SoundRound2TR : SoundRound2;
		else if(round == 3)
			au = SoundRoundFinal;
		audioSource.PlayOneShot(au);
	}
	
	/// <summary>
	/// Starts the fight-quad coroutine and plays the fight voice.
	/// </summary>
	public void ShowFight(){
		StartCoroutine(ShowFightTexture());
		
		audioSource.PlayOneShot(SoundFight);
	}
	
	public void ShowTimeout(){
		StartCoroutine(ShowTexture(TimeOutTexture, 5, false));
		
		audioSource.PlayOneShot(SoundTimeout);
	}
	
	/// <summary>
	/// KO shows for 5 seconds and, unlike timeout, shakes for that time.
	/// </summary>
	public void ShowKo(){
		StartCoroutine(ShowTexture(KoTexture, 5, true));
		
		audioSource.PlayOneShot((FacebookManager.LanguageToUse == SystemLanguage.Turkish) ? SoundKOTR : SoundKO);
	}
	
	public void ShowHeadBlock(){
		if(FightTestLabel.enabled)	//if a combo text is active, dont show head block, its a waste of voice (since the player is okay with it)
			return;

		ShowCustomText(Localization.Get("Head Block") + "!", 1, false, 0);
		
		AudioClip[] headBlockVoices = (FacebookManager.LanguageToUse == SystemLanguage.Turkish) ? HeadBlockTR : HeadBlock;
		audioSource.PlayOneShot(headBlockVoices[lastHeadBlockVoiceIndex]);
		// With three clips the index runs 0, 1, 2, 0.
		lastHeadBlockVoiceIndex = (lastHeadBlockVoiceIndex + 1) % headBlockVoices.Length;
	}
	
	public void ShowFirstCrack(bool isUser){
		audioSource.PlayOneShot((FacebookManager.LanguageToUse == SystemLanguage.Turkish) ? FirstCrackTR : FirstCrackEN);

		// The user's first crack shows in the good color, the opponent's in the bad one, and it
		// replaces any text still on screen.
		ShowCustomText(Localization.Get("First Crack") + "!", 1.5f, true, isUser ? 1 : -1);
	}
	
	void HandleAssKick(){
		//show perfect
		ShowCustomText(Localization.Get("Perfect") + "!", 1, false, 1);
		FightTestLabel.color = GoodTextColor;
		//play human voice
		AudioClip sound = (FacebookManager.LanguageToUse == SystemLanguage.Turkish) ? SoundPerfectTR : SoundPerfect;
		audioSource.PlayOneShot(sound);
	}
	
	//picks random text for super powers and plays the sound
	public void ShowSuperPowerText(RaceTypes Race) {
		// Both the voice and the text come from the same race entry of the current language's
		// array.
		audioSource.PlayOneShot(FacebookManager.LanguageToUse == SystemLanguage.Turkish
			? SuperPowerSoundsTurkish[(int)Race].Sound
			: SuperPowerSoundsEnglish[(int)Race].Sound);
		ShowCustomText(FacebookManager.LanguageToUse == SystemLanguage.Turkish
						   ? SuperPowerSoundsTurkish[(int)Race].Text
						   : SuperPowerSoundsEnglish[(int)Race].Text, 3,true,
					   GameManager.Instance.EggControllerUser.SuperPowerController.PowerImmunityOn ? 1 : -1);
	}
	
	/// <summary>
	/// Grows the sprite to half its pixel size, holds, shrinks it to nothing, then hides it and
	/// runs callback; it stops at once if no sprite widget is set.
	/// </summary>
	IEnumerator ShowTexture (Sprite textureToShow, float duration = 2, bool shake = false, Action callback = null) {
		if(FightTextSprite == null)
			yield break;
		
        // A sprite taller than it is wide is turned 90 degrees; others are reset to no rotation.
        if (textureToShow.rect.height > textureToShow.rect.width) {
            // rotate the sprite to fit it into texture
            FightTextSprite.transform.localRotation = Quaternion.Euler(0, 0, 90);
        } else {
            FightTextSprite.transform.localRotation = Quaternion.identity;
        }
        
        FightTextSprite.sprite2D = textureToShow;
		// Starts from 1x1 so the tweens grow it; a 400x200 sprite ends at 200x100.
		FightTextSprite.width = 1;
		FightTextSprite.height = 1;
		FightTextSprite.enabled = true;
		
		TweenHeight th = TweenHeight.Begin (FightTextSprite, TextAppearDuration, (int)textureToShow.rect.height/2);
		th.method = UITweener.Method.EaseOut;
		TweenWidth tw = TweenWidth.Begin (FightTextSprite, TextAppearDuration, (int)textureToShow.rect.width/2);
		tw.method = UITweener.Method.EaseOut;
		
		if(shake){
			// The shake lasts until the shrink begins.
			iTween.ShakePosition(FightTextSprite.gameObject, new Vector3(0.02f,0.02f,0), duration - TextDisappearDuration);
		}
		
		// With duration 2 the sprite grows and holds for 1.8 s, then shrinks over 0.2 s.
		yield return new WaitForSeconds(duration - TextDisappearDuration);
		
		th = TweenHeight.Begin (FightTextSprite, TextDisappearDuration, 0);
		th.method = UITweener.Method.EaseIn;
		tw = TweenWidth.Begin (FightTextSprite, TextDisappearDuration, 0);
		tw.method = UITweener.Method.EaseIn;
		
		yield return new WaitForSeconds(TextDisappearDuration);
		
		FightTextSprite.enabled = false;
		
		//callback delegate
		if(callback != null)
			callback();
	}

	/// <summary>
	/// Scales the quad up from zero over duration, starts fading it at duration minus one second,
	/// fades alpha at one unit per second, then waits another second before turning it off; with
	/// the default 3 that is about 4 s in all.
	/// </summary>
	IEnumerator ShowFightTexture (float duration = 3)
	{
		float disappearDuration = 1;
		StaticFightQuad.gameObject.SetActive(true);
		
		iTween.ScaleFrom(StaticFightQuad.gameObject, Vector3.zero, duration);
		
		yield return new WaitForSeconds (duration - disappearDuration);
		
        float transparency = 1;
        while (transparency > 0) {
            // Clamped at 0 so the loop ends on an exact zero alpha.
            transparency = Math.Max(0, transparency - Time.deltaTime/disappearDuration);

            Color c = Color.white;
            c.a = transparency;
            StaticFightQuad.materials[0].SetColor("_Color", c);

            yield return null;
        }
		
		yield return new WaitForSeconds(disappearDuration);
		
		StaticFightQuad.gameObject.SetActive(false);
	}
	
	//called by event
	public void ShowRandomComboTextByHealth(float damage){
		
		// Called before the other checks, so the first hit of the match is always consumed here
		// and shows First Crack rather than a combo text.
		bool isFirstHit = GameManager.Instance.CheckFirstHit(true);
		 
		// Skips the text while a voice is playing, outside a running game, or while another text
		// is shown.
		if(!isFirstHit && damage > MinDamageToShowText && !audioSource.isPlaying && GameManager.GameInProgress && !FightTestLabel.enabled)
		{
			FightTestLabel.color = GoodTextColor;
            TextVoicePair[] pairList = (FacebookManager.LanguageToUse == SystemLanguage.Turkish)
										   ? ComboTextPairListTR
										   : ComboTextPairList;
			TextVoicePair tvp = pairList[UnityEngine.Random.Range(0,pairList.Length)];
			ShowComboTextHelper(tvp.Text);
			
			if(tvp.Sound != null){
				// Played through the source's clip, so isPlaying stays true while it lasts and the
				// check above keeps combo voices from overlapping.
				audioSource.clip = tvp.Sound;
				audioSource.Play();
			}
		}
	}
	
	public void ShowRandomBADComboTextByHealth(float damage){
		
		// False marks a hit on the user; CheckFirstHit still counts it, but shows First Crack only
		// for the user's hits.
		bool isFirstHit = GameManager.Instance.CheckFirstHit(false);
		
		if(!isFirstHit && damage > MinDamageToShowText && !audioSource.isPlaying && GameManager.GameInProgress && !FightTestLabel.enabled)
		{
			FightTestLabel.color = BadTextColor;
            TextVoicePair[] pairList = (FacebookManager.LanguageToUse == SystemLanguage.Turkish)
                                           ? ComboTextPairListTR
                                           : ComboTextPairListBad;
            TextVoicePair tvp = pairList[UnityEngine.Random.Range(0, pairList.Length)];
			ShowComboTextHelper(tvp.Text);

			if(tvp.Sound != null){
				audioSource.clip = tvp.Sound;
				audioSource.Play();
			}			
		}
	}
	
	//used by tutorial manager to teach user some special texts
	public void ShowCustomText(string text, float duration = 1, bool overridePreviousText = false, int TextColor = 0){
		
		// TextColor sign picks the color: 0 default, positive good, negative bad.
		if(TextColor == 0)
			FightTestLabel.color = DefaultTextColor;
		else if(TextColor > 0)
			FightTestLabel.color = GoodTextColor;
		else if(TextColor < 0)
			FightTestLabel.color = BadTextColor;

		// Hiding the label lets the helper accept the new text, and cancelling the pending hide
		// keeps the old one from cutting the new text short.
		if(overridePreviousText){
			FightTestLabel.enabled = false;
			CancelInvoke("HideComboText");
		}
		ShowComboTextHelper(text, duration);
	}
	
	/// <summary>
	/// Drops the text without queuing it when a text is already on screen.
	/// </summary>
	private void ShowComboTextHelper(string text, float duration = 1){
		if(FightTestLabel.enabled)
			return;
		
		FightTestLabel.text = text;
		FightTestLabel.enabled = true;
		// Scale is reset before ScaleFrom so it tweens back up to full size.
		FightTestLabel.transform.localScale = Vector3.one;
		iTween.ScaleFrom(FightTestLabel.gameObject, Vector3.zero, TextAppearDuration);
		// The shake lasts at most 0.4 s; a duration of 0.5 gives 0.5 - 0.2 = 0.3 s.
		iTween.ShakePosition(FightTestLabel.gameObject, new Vector3(0.04f,0.04f,0), Mathf.Min(0.4f,duration - TextDisappearDuration));
		// Clears the label after duration, which frees it for the next text.
		Invoke ("HideComboText",duration);
	}
	
	public void HideComboText(){
		FightTestLabel.enabled = false;
	}
}
