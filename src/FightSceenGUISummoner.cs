/*
 * Instantiates UI prefabs on request: a top bar under TopAnchor that slides in, and a fight
 * searcher under this object with its first child switched on.
 */
using UnityEngine;
public class FightSceenGUISummoner : Singleton<FightSceenGUISummoner>
{

	public GameObject 			 FightSearcherPref;
	public Transform 			 TopAnchor;
	public GameObject 			 TopGUIPref;

	public void SummonTopBar()
	{
		GameObject instance = GameObject.Instantiate(TopGUIPref) as GameObject;
		instance.transform.parent = TopAnchor;
		instance.transform.localPosition = Vector3.zero;
		instance.transform.localScale = new Vector3(0.94f, 0.94f, 0.94f);
		// MoveFrom animates from the (0,41,0) offset back to the current position over 1.5 s.
		iTween.MoveFrom(instance, new Vector3(0, 41, 0), 1.5f);
	}

	public void SummonFightSearcher()
	{
		GameObject instance = GameObject.Instantiate(FightSearcherPref) as GameObject;
		instance.transform.parent = this.transform;
		instance.transform.localPosition = Vector3.zero;
		instance.transform.localScale = Vector3.one;
		instance.transform.GetChild(0).gameObject.SetActive(true);
	}
}
