using Soomla.Store;

/// <summary>
/// This class defines our game's economy and the assets that can be purchased/earned/spent in our game.
/// It implements the IStoreAssets interface because it defines how our game's virtual economy
/// is structured.
/// </summary>
public class WorkWorkStoreAssets : IStoreAssets {

    /// <summary>
    /// Each product id matches the item id of its good below; both must stay equal for purchase
    /// lookups.
    /// </summary>
    public const string PID_WORKWORK_PACK01 = "workwork_pack1";
    /// <summary>
    /// A price of zero is passed to the market item, which records a price but does not make the
    /// item free.
    /// </summary>
    public const double PRICE_WORKWORK_PACK01 = 0;

    public const string PID_WORKWORK_PACK02 = "workwork_pack2";
    public const double PRICE_WORKWORK_PACK02 = 0;

    public const string PID_WORKWORK_PACK03 = "workwork_pack3";
    public const double PRICE_WORKWORK_PACK03 = 0;

    public const string PID_WORKWORK_PACK04 = "workwork_pack4";
    public const double PRICE_WORKWORK_PACK04 = 0;

    /// <summary>
    /// The store reads this number; raise it whenever the asset definitions change.
    /// </summary>
    public int GetVersion() {
        return 2;
    }


    /// <summary>
    /// Specific implementation of the IStoreAssets interface to provide the game's
    /// virtual currencies.
    /// </summary>
    /// <returns>The currencies.</returns>
    public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[]{};
    }

    /// <summary>
    /// A lifetime good is owned once and stays owned, matching the non-consumable market item.
    /// </summary>
    public static VirtualGood GOODS_WORKWORK_PACK01 = new LifetimeVG(
        "WorkWork_Pack01",           // name
            "Package 01",  // desc
            "workwork_pack1",          // item id
            new PurchaseWithMarket(new MarketItem(PID_WORKWORK_PACK01, MarketItem.Consumable.NONCONSUMABLE, PRICE_WORKWORK_PACK01))
        );


    public static VirtualGood GOODS_WORKWORK_PACK02 = new LifetimeVG(
        "WorkWork_Pack02",           // name
            "Package 02",  // desc
            "workwork_pack2",          // item id
            new PurchaseWithMarket(new MarketItem(PID_WORKWORK_PACK02, MarketItem.Consumable.NONCONSUMABLE, PRICE_WORKWORK_PACK02))
        );

    public static VirtualGood GOODS_WORKWORK_PACK03 = new LifetimeVG(
        "WorkWork_Pack03",           // name
            "Package 03",  // desc
            "workwork_pack3",          // item id
            new PurchaseWithMarket(new MarketItem(PID_WORKWORK_PACK03, MarketItem.Consumable.NONCONSUMABLE, PRICE_WORKWORK_PACK03))
        );

    public static VirtualGood GOODS_WORKWORK_PACK04 = new LifetimeVG(
        "WorkWork_Pack04",           // name
            "Package 04",  // desc
            "workwork_pack4",          // item id
            new PurchaseWithMarket(new MarketItem(PID_WORKWORK_PACK04, MarketItem.Consumable.NONCONSUMABLE, PRICE_WORKWORK_PACK04))
        );

    /// <returns>Returns a list of all virtual goods in the game.</returns>
    public VirtualGood[] GetGoods() {
        // Only the first two packs are listed, so pack03 and pack04 are never returned by the
        // store even though they are declared.
        return new VirtualGood[] {
            GOODS_WORKWORK_PACK01,
            GOODS_WORKWORK_PACK02,
            };
    }
    
    /// <returns>Returns a list of all virtual currency packs in the game.</returns>
    public VirtualCurrencyPack[] GetCurrencyPacks() {
        return new VirtualCurrencyPack[]{};
    }

    /// <returns>Returns a list of all virtual categories in the game.</returns>
    public VirtualCategory[] GetCategories() {
        return new VirtualCategory[]{};
    }

}
