using UnityEngine;

/// <summary>
/// Base of the shop's cards: holds the store item the card sells and shows its amount and price.
/// </summary>
public class StoreCardInterface : MonoBehaviour
{
    public UILabel AmountLabel;
    public UILabel CostLabel;

    public StoreManager.StoreItemObject StoreItemInside { get; set; }

    /// <summary>
    /// A sponsored item shows its sponsor instead of a price.
    /// </summary>
    public void ShowItem(StoreManager.StoreItemObject item, Color fontColor)
    {
        StoreItemInside = item;
        AmountLabel.text = item.Amonth.ToString();
        AmountLabel.color = fontColor;
        CostLabel.text = item.Sponsor == StoreManager.StoreItemObject.SponsorType.None ? item.GetFormatedPrice() : item.Sponsor.ToString();
    }
}
