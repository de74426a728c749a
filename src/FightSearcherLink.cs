using UnityEngine;

public class FightSearcherLink : Singleton<FightSearcherLink> {

    public static VersusMainHandler VersusHandle; //static so a new versus screen isnt spawned again to look for opponent
    public VersusMainHandler VersusHandleL; //instance

	// Use this for initialization
	void Start () {
        // Copies the inspector reference into the static field when Start runs.
        VersusHandle = VersusHandleL;
	}
	
}
