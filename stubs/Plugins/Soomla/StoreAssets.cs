// Stand-in for the Soomla Store plugin (namespace Soomla.Store): the store-asset types a game
// declares its goods with. Data only; the store calls are in Store.cs.
namespace Soomla.Store
{
    /// <summary>The game's economy as the store reads it at initialisation.</summary>
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    public class VirtualCurrency { }
    public class VirtualCurrencyPack { }
    public class VirtualCategory { }

    /// <summary>A good bought with a purchase type; its balance is kept by StoreInventory.</summary>
    public abstract class VirtualGood
    {
        public string Name;
        public string Description;
        public string ItemId;
        public PurchaseType PurchaseType;

        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
        {
            Name = name;
            Description = description;
            ItemId = itemId;
            PurchaseType = purchaseType;
        }
    }

    /// <summary>A good owned once and for good.</summary>
    public class LifetimeVG : VirtualGood
    {
        public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public abstract class PurchaseType { }

    /// <summary>Bought with real money through the market's billing.</summary>
    public class PurchaseWithMarket : PurchaseType
    {
        public MarketItem MarketItem;

        public PurchaseWithMarket(MarketItem marketItem)
        {
            MarketItem = marketItem;
        }
    }

    /// <summary>A market product. The Market* fields are filled from the market's answer.</summary>
    public class MarketItem
    {
        public enum Consumable { NONCONSUMABLE }

        public string ProductId;
        public Consumable consumable;
        public double Price;
        public string MarketPriceAndCurrency = "";
        public string MarketCurrencyCode = "";

        public MarketItem(string productId, Consumable consumable, double price)
        {
            ProductId = productId;
            this.consumable = consumable;
            Price = price;
        }
    }
}
