using UnityEngine;

/// <summary>
/// Adds nothing over EggObject; the empty Start runs no per-egg setup for the player.
/// </summary>
public class EggUser : EggObject{
	// Use this for initialization
	void Start () {
	
	}
}
