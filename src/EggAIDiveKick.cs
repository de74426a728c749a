using UnityEngine;

/// <summary>
/// The opponent's AI, inside every opponent egg.
/// </summary>
public class EggAIDiveKick : MonoBehaviour
{
    public float Difficulty;
}
