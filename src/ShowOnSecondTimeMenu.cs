using UnityEngine;

public class ShowOnSecondTimeMenu : MonoBehaviour
{

	// Use this for initialization
	void Start () 
    {
        // Hidden on the first menu visit and shown on later ones. This is checked only once, in
        // Start.
        gameObject.SetActive(!MainMenuHandler.FirstTimeMenu);
    }
}
