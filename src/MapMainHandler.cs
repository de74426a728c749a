using UnityEngine;

/// <summary>
/// The fight map's effects and thumbnail.
/// </summary>
public class MapMainHandler : Singleton<MapMainHandler>
{
    public Texture MapThumbnail;

    public void PlayEggRiseEffect()
    {
    }

    public void PlayGroundHitEffect(Vector3 contactPoint)
    {
    }
}
