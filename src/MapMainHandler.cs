using UnityEngine;

/// <summary>
/// The fight map: the rise effect of a new egg, the ground-hit effect, and the thumbnail of the
/// match's recording for the end screen.
/// </summary>
public class MapMainHandler : Singleton<MapMainHandler>
{
    public Texture MapThumbnail;
    public ParticleSystem EggRiseEffect;
    public ParticleSystem GroundHitEffect;

    void Start()
    {
        GameEventManager.TriggerGameSceneOpened();
        EveryplayHelper.OnThumbnailReady += ThumbnailReady;
    }

    new void OnDestroy()
    {
        EveryplayHelper.OnThumbnailReady -= ThumbnailReady;
    }

    void ThumbnailReady(Texture2D texture)
    {
        MapThumbnail = texture;
    }

    public void PlayEggRiseEffect()
    {
        EggRiseEffect.transform.position = GameManager.Instance.EggObjectOpponent.transform.position;
        EggRiseEffect.Play();
    }

    public void PlayGroundHitEffect(Vector3 contactPoint)
    {
        GroundHitEffect.transform.position = contactPoint;
        GroundHitEffect.Play();
    }
}
