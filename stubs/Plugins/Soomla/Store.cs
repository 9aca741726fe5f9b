// Stand-in for the Soomla Store plugin's store calls (SoomlaStore, StoreInventory) over the
// device's billing service. No payment can be made here: a purchase always ends not bought, a
// restore finds nothing, and balances stay 0 unless a test sets one. Every answer comes on a
// later frame, from a hidden object that goes away with the world it was made in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Soomla.Store
{
    public static class SoomlaStore
    {
        /// <summary>The market's currency (a Japanese store account).</summary>
        public const string MarketCurrency = "JPY";

        public static bool Initialized { get { return StoreService.Current.assets != null; } }

        /// <summary>Reads the assets and the market's details of their goods; answers when done.</summary>
        public static void Initialize(IStoreAssets storeAssets, Action onInitialized)
        {
            StoreService.Answer(s => {
                s.assets = storeAssets;
                RefreshDetails(storeAssets);
                onInitialized();
            });
        }

        /// <summary>Answers whether the restore ran; nothing was ever bought, so no balance changes.</summary>
        public static void RestoreTransactions(Action<bool> onFinished)
        {
            StoreService.Answer(s => onFinished(s.assets != null));
        }

        /// <summary>Answers the market items of the goods with their market details.</summary>
        public static void RefreshMarketItemsDetails(Action<List<MarketItem>> onFinished)
        {
            StoreService.Answer(s => onFinished(s.assets == null ? null : RefreshDetails(s.assets)));
        }

        static List<MarketItem> RefreshDetails(IStoreAssets assets)
        {
            var items = new List<MarketItem>();
            foreach (VirtualGood good in assets.GetGoods())
            {
                var market = good.PurchaseType as PurchaseWithMarket;
                if (market == null) continue;
                MarketItem item = market.MarketItem;
                item.MarketCurrencyCode = MarketCurrency;
                item.MarketPriceAndCurrency = "¥" + item.Price.ToString("#,0", CultureInfo.InvariantCulture);
                items.Add(item);
            }
            return items;
        }
    }

    public static class StoreInventory
    {
        /// <summary>Asks the market to buy the item; answers whether it was bought (never, here).</summary>
        public static void BuyItem(string itemId, Action<bool> onFinished)
        {
            StoreService.Answer(s => onFinished(false));
        }

        public static int GetItemBalance(string itemId)
        {
            int balance;
            StoreService.Current.balances.TryGetValue(itemId, out balance);
            return balance;
        }

        /// <summary>
        /// For tests only: marks a good as owned (balance &gt; 0) or not, as a paid purchase would.
        /// Nothing in the game or the player may call it.
        /// </summary>
        public static void SetBalance(string itemId, int balance)
        {
            StoreService.Current.balances[itemId] = balance;
        }
    }

    /// <summary>The store's state and its answers, on a hidden object.</summary>
    internal class StoreService : MonoBehaviour
    {
        static StoreService current;
        internal IStoreAssets assets;
        internal readonly Dictionary<string, int> balances = new Dictionary<string, int>();

        internal static StoreService Current
        {
            get
            {
                if (current == null)
                {
                    var go = new GameObject("SoomlaStore");
                    go.hideFlags = HideFlags.HideAndDontSave;
                    DontDestroyOnLoad(go);
                    current = go.AddComponent<StoreService>();
                }
                return current;
            }
        }

        internal static void Answer(Action<StoreService> answer)
        {
            StoreService s = Current;
            s.StartCoroutine(Later(s, answer));
        }

        static IEnumerator Later(StoreService s, Action<StoreService> answer)
        {
            yield return null;
            answer(s);
        }
    }
}
