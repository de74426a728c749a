/*
 * Shows the profile picture on a texture, using one already loaded at Start and replacing it
 * whenever FacebookManager reports a new one. The handler is removed from the static event on
 * destroy.
 */
using UnityEngine;

public class FacebookInfoGuiHandle : MonoBehaviour
{
    public UITexture FacebookPic;
    
    private void Start()
    {
        FacebookManager.FacebookPictureReceived += ShowPicture;
        if (FacebookManager.ProfilePic != null)
        {
            FacebookPic.mainTexture = FacebookManager.ProfilePic;
        }
    }

    private void OnDestroy()
    {
        FacebookManager.FacebookPictureReceived -= ShowPicture;
    }

    private void ShowPicture()
    {
        FacebookPic.mainTexture = FacebookManager.ProfilePic;
    }
}
