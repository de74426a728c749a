/*
 * Holds the smoke objects and trail renderers for the egg's jump and ground effects, all assigned
 * from the Inspector.
 */
using UnityEngine;

public class EggEffectController : MonoBehaviour
{

    public GameObject smokeOnFirstJump;
    public GameObject smokeOnSecondJump;
    public GameObject smokeOnGroundEnter;
    public GameObject smokeOnGroundStay;
    public TrailRenderer trail;
    public TrailRenderer trail1OnSecondJump;
    public TrailRenderer trail2OnSecondJump;
    float trailStartWidth;
    float trailTime;
    float trailSecondJumpTime;
    void Start()
    {
    }
}
