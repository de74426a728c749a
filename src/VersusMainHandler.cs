using UnityEngine;

/// <summary>
/// The versus screen: the opponent search, then the fight scene.
/// </summary>
public class VersusMainHandler : MonoBehaviour
{
}
