/*
 * Fills a store card for a race pack. It looks up the store item and shows the race's profile
 * image, the localized name, the price, and 3D previews of the race's first four eggs.
 * InitWithRace can be called again on the same card, because AddEgg clears each slot first.
 */
using System;
using UnityEngine;

public class RacePackHandler : StoreCardInterface
{
    public Transform EggGroup1;
    public Transform EggGroup2;
    public Transform EggGroup3;
    public Transform EggGroup4;
    public UILabel NameLabel;
    public Transform PriceGroup;
    public UILabel PriceLabel;
    public UITexture RaceProfile;

    private void AddEgg(EggGuyData egg, Transform Card)
    {
        // Old previews are removed so that a re-initialized card does not stack models; the loop
        // runs backwards over the children.
        if (Card.childCount != 0)
        {
            for (int i = Card.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(Card.GetChild(i).gameObject);
            }
        }
        GameObject obj2 = EggTypeManager.CreateShowEggInstance(egg);
        obj2.transform.GetChild(0).GetChild(0).gameObject.layer = 12;
        obj2.transform.parent = Card;
        obj2.transform.localPosition = Vector3.zero;
        // The preview is turned 180 degrees around y and scaled up 75 times within the slot.
        obj2.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        obj2.transform.localScale = Vector3.one * 75f;
    }

    public void InitWithRace(EggRaceData Race)
    {
        base.StoreItemInside = Singleton<StoreManager>.Instance.GetRacePackForRace(Race);
        this.RaceProfile.mainTexture = Race.RaceProfileImage;
        this.NameLabel.text = Localization.Get(Race.RaceType.ToString()) + " " + Localization.Get("Pack");
        this.PriceLabel.text = base.StoreItemInside.GetFormatedPrice();
        // GuyList must hold at least four eggs, or these lookups fail with an index error.
        this.AddEgg(Race.GuyList[0], this.EggGroup1);
        this.AddEgg(Race.GuyList[1], this.EggGroup2);
        this.AddEgg(Race.GuyList[2], this.EggGroup3);
        this.AddEgg(Race.GuyList[3], this.EggGroup4);
    }
}
