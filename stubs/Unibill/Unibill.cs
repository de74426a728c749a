// Stand-in for the Unibill billing plug-in (billing, plain): initialises with the store's product ids; a purchase
// answers unpaid (onPurchaseFailed) unless a test's own call sets PaysNextPurchases; a test can raise a refund.
using System;
using System.Collections.Generic;
using System.Linq;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }
public enum PurchaseType { Consumable, NonConsumable, Subscription }

public class PurchasableItem
{
    public string Id { get; }
    public string localizedPriceString { get; }
    public PurchaseType PurchaseType { get; }
    public PurchasableItem(string id, string price, PurchaseType type = PurchaseType.Consumable) { Id = id; localizedPriceString = price; PurchaseType = type; }
    public override string ToString() => Id;
}

namespace Unibill
{
    public class PurchaseFailedEvent
    {
        public PurchasableItem PurchasedItem { get; }
        public string Message { get; }
        public PurchaseFailedEvent(PurchasableItem item, string message) { PurchasedItem = item; Message = message; }
    }
}

public static class Unibiller
{
    public static event Action<UnibillState> onBillerReady;
    public static event Action<PurchasableItem> onPurchaseComplete;
    public static event Action<Unibill.PurchaseFailedEvent> onPurchaseFailed;
    public static event Action<PurchasableItem> onPurchaseRefunded;

    /// <summary>The store's catalogue: product ids and prices (the host fills it from the game's store data).</summary>
    public static readonly List<PurchasableItem> Catalog = new List<PurchasableItem>();
    /// <summary>Set only by a test's own call: purchases then succeed.</summary>
    public static bool PaysNextPurchases;
    public static readonly List<string> Owned = new List<string>();
    public static bool Initialised { get; private set; }

    public static PurchasableItem[] AllPurchasableItems => Initialised ? Catalog.ToArray() : new PurchasableItem[0];

    public static void Reset() { onBillerReady = null; onPurchaseComplete = null; onPurchaseFailed = null; onPurchaseRefunded = null; Catalog.Clear(); Owned.Clear(); PaysNextPurchases = false; Initialised = false; }

    public static void Initialise()
    {
        Initialised = true;
        onBillerReady?.Invoke(Catalog.Count > 0 ? UnibillState.SUCCESS : UnibillState.CRITICAL_ERROR);
    }

    public static void initiatePurchase(PurchasableItem item, string developerPayload = "")
    {
        if (item == null || !Catalog.Contains(item)) { onPurchaseFailed?.Invoke(new Unibill.PurchaseFailedEvent(item, "Unknown product")); return; }
        if (!PaysNextPurchases) { onPurchaseFailed?.Invoke(new Unibill.PurchaseFailedEvent(item, "Payment not made")); return; }
        if (item.PurchaseType == PurchaseType.NonConsumable) Owned.Add(item.Id);
        onPurchaseComplete?.Invoke(item);
    }

    public static void restoreTransactions()
    {
        foreach (var id in Owned.ToList()) { var item = Catalog.FirstOrDefault(i => i.Id == id); if (item != null) onPurchaseComplete?.Invoke(item); }
    }

    /// <summary>A test's refund of a product.</summary>
    public static void Refund(string id)
    {
        var item = Catalog.FirstOrDefault(i => i.Id == id);
        Owned.Remove(id);
        if (item != null) onPurchaseRefunded?.Invoke(item);
    }
}
