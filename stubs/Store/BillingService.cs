// Stand-in for the app store's in-app billing service: it is available and lists the game's products
// with their prices, but it takes no payment, so every purchase and restore is answered unpaid (failed).
// Only a test's own call to AnswerPaidForTests makes it answer paid.
using System;
using System.Collections.Generic;

public class BillingProduct
{
    public string sku;
    public string price;
    public string currency;
    public bool consumable;

    public BillingProduct(string sku, string price, string currency, bool consumable)
    {
        this.sku = sku;
        this.price = price;
        this.currency = currency;
        this.consumable = consumable;
    }
}

public static class BillingService
{
    private static readonly List<BillingProduct> products = new List<BillingProduct>
    {
        new BillingProduct("evilheroes", "1.99", "USD", false),
        new BillingProduct("allcustoms", "4.99", "USD", false),
        new BillingProduct("freecheckpoint", "2.99", "USD", false),
        new BillingProduct("candydoubler", "1.99", "USD", false),
        new BillingProduct("unlockalllevels", "2.99", "USD", false),
        new BillingProduct("earlyunlockantigravity", "0.99", "USD", false),
        new BillingProduct("earlyunlockjatpack", "0.99", "USD", false),
        new BillingProduct("earlyunlockmirror", "0.99", "USD", false),
        new BillingProduct("earlyunlockmixed", "0.99", "USD", false),
        new BillingProduct("earlyunlockspeed", "0.99", "USD", false),
        new BillingProduct("candypacksmall", "0.99", "USD", true),
        new BillingProduct("candypackmedium", "2.49", "USD", true),
        new BillingProduct("candypacklarge", "6.99", "USD", true),
        new BillingProduct("candymagnet", "0.99", "USD", true),
        new BillingProduct("helmet", "0.99", "USD", true),
        new BillingProduct("triplejump", "0.99", "USD", true),
        new BillingProduct("twins", "0.99", "USD", true),
        new BillingProduct("allboost", "2.99", "USD", true),
        new BillingProduct("cloverfield", "1.99", "USD", true),
    };

    private static readonly List<string> owned = new List<string>();

    private static bool paid;

    /// <summary>For tests only: makes the store take payment (true) or answer unpaid again (false).</summary>
    public static void AnswerPaidForTests(bool pays)
    {
        paid = pays;
        if (!pays)
        {
            owned.Clear();
        }
    }

    public static bool IsAvailable()
    {
        return true;
    }

    public static List<BillingProduct> GetProducts()
    {
        return new List<BillingProduct>(products);
    }

    /// <summary>Answers at once: (true, "") when paid, otherwise (false, the store's error text).</summary>
    public static void Purchase(string sku, Action<bool, string> done)
    {
        BillingProduct product = products.Find(p => p.sku == sku);
        if (product == null)
        {
            done(false, "Item unavailable (4)");
            return;
        }
        if (!paid)
        {
            done(false, "Payment declined (6)");
            return;
        }
        if (!product.consumable && !owned.Contains(sku))
        {
            owned.Add(sku);
        }
        done(true, string.Empty);
    }

    /// <summary>Answers at once with the non-consumables owned, or fails when the store takes no payment.</summary>
    public static void Restore(Action<bool, List<string>> done)
    {
        if (!paid)
        {
            done(false, new List<string>());
            return;
        }
        done(true, new List<string>(owned));
    }
}
