using UnityEngine;

/// <summary>
/// Shows the social profile picture and refreshes it when a new one arrives.
/// </summary>
public class FacebookInfoGuiHandle : MonoBehaviour
{
    public UITexture FacebookPic;
    
    private void Start()
    {
        FacebookManager.FacebookPictureReceived += () => FacebookPic.mainTexture = FacebookManager.ProfilePic;
        // The picture may already be loaded before this panel starts.
        if (FacebookManager.ProfilePic != null)
        {
            FacebookPic.mainTexture = FacebookManager.ProfilePic;
        }
    }
}
