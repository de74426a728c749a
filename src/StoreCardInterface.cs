using UnityEngine;

/// <summary>
/// Base of the shop's cards: holds the store item the card sells.
/// </summary>
public class StoreCardInterface : MonoBehaviour
{
    public StoreManager.StoreItemObject StoreItemInside { get; set; }
}
