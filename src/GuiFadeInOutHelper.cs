/*
 * Fades a UI element in on start through its TweenAlpha and, while enabled, plays the tween in
 * reverse on GameEventManager.CameraFadeOut.
 */
using UnityEngine;
public class GuiFadeInOutHelper : MonoBehaviour
{
    public TweenAlpha myTween;

    private void Start()
    {
        CameraFadeIn();
    }

    private void OnEnable()
    {
        GameEventManager.CameraFadeOut += CameraFadeOut;
    }

    private void OnDisable()
    {
        GameEventManager.CameraFadeOut -= CameraFadeOut;
    }

    private void CameraFadeIn()
    {
        myTween.enabled = true;
        myTween.Play();
    }

    private void CameraFadeOut()
    {
        myTween.enabled = true;
        // The reverse fade waits 2.8 s and then runs for 1.1 s.
        myTween.delay = 2.8f;
        myTween.duration = 1.1f;
        myTween.PlayReverse();
    }
}
