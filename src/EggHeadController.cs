using UnityEngine;

/// <summary>
/// Holds the head explosion object; Start and Update are empty.
/// </summary>
public class EggHeadController : MonoBehaviour
{

    public GameObject eggHeadExplosion;
    void Start()
    {

    }


    // Update is called once per frame
    void Update()
    {

    }
}
