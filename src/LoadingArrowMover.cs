/*
 * Drives a loading screen: four arrow sprites fill one after another, and a sound plays as each
 * one starts. Update and the PlaySounds coroutine use the same Delay values, measured from Start.
 * Setting Reset restarts the fill timing but not the sounds. The Delays are meant to be in
 * ascending order, because the coroutine waits the gaps between them.
 */
using System.Collections;
using UnityEngine;

public class LoadingArrowMover : MonoBehaviour
{
    public UISprite Arrow1;
    public UISprite Arrow2;
    public UISprite Arrow3;
    public UISprite Arrow4;
    public UISprite Background;
    public float Delay1;
    public float Delay2;
    public float Delay3;
    public float Delay4;
    public float DurationOfOne;
    public bool Reset;
    public AudioClip Sound1;
    public AudioClip Sound2;
    public AudioClip Sound3;
    public AudioClip Sound4;
    /// <summary>
    /// Time from which every arrow's fill is measured; Start sets it, and Reset sets it again.
    /// </summary>
    private float StartTime;

    private IEnumerator PlaySounds()
    {
        yield return new WaitForSeconds(this.Delay1);
        base.GetComponent<AudioSource>().clip = this.Sound1;
        base.GetComponent<AudioSource>().Play();
        // The coroutine waits only the gap after the previous sound, so each clip starts at its
        // own Delay after Start.
        yield return new WaitForSeconds(this.Delay2 - this.Delay1);
        base.GetComponent<AudioSource>().clip = this.Sound2;
        base.GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(this.Delay3 - this.Delay2);
        base.GetComponent<AudioSource>().clip = this.Sound3;
        base.GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(this.Delay4 - this.Delay3);
        base.GetComponent<AudioSource>().clip = this.Sound4;
        base.GetComponent<AudioSource>().Play();
    }

    private void Start()
    {
        this.StartTime = Time.time;
        // Keeps the background at the screen's aspect ratio for a height of 768. For 1920x1080,
        // integer division gives 768*1920/1080 = 1365.
        this.Background.width = (768 * Screen.width) / Screen.height;
        base.StartCoroutine(this.PlaySounds());
    }

    public void JustFillIt()
    {
        this.Arrow1.fillAmount = 1f;
        this.Arrow2.fillAmount = 1f;
        this.Arrow3.fillAmount = 1f;
        this.Arrow4.fillAmount = 1f;
    }

    private void Update()
    {
        if (this.Reset)
        {
            this.Reset = false;
            this.StartTime = Time.time;
        }
        // Each fill runs from 0 to 1 over DurationOfOne, starting at its delay. With Delay2 = 0.5
        // and DurationOfOne = 1, one second after start arrow 2 is half full. Before its delay the
        // value is negative and clamps to 0.
        this.Arrow1.fillAmount = Mathf.Clamp01(((Time.time - this.StartTime) - this.Delay1) / this.DurationOfOne);
        this.Arrow2.fillAmount = Mathf.Clamp01(((Time.time - this.StartTime) - this.Delay2) / this.DurationOfOne);
        this.Arrow3.fillAmount = Mathf.Clamp01(((Time.time - this.StartTime) - this.Delay3) / this.DurationOfOne);
        this.Arrow4.fillAmount = Mathf.Clamp01(((Time.time - this.StartTime) - this.Delay4) / this.DurationOfOne);
    }
}
