using UnityEngine;

/// <summary>
/// Base of the game's one-of-a-kind components. Instance is the live component of that type and is
/// found again after a scene load; a second copy (the Managers set made again when the loading
/// scene runs for the in-game tutorial) removes its whole object.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (T)FindObjectOfType(typeof(T));
            }
            return _instance;
        }
    }

    // Runs only for subclasses without an Awake of their own.
    void Awake()
    {
        if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
