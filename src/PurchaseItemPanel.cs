/*
 * Shows one package row in the shop and passes its button clicks to PurchaseStateManager, which
 * holds all the purchase logic; the manager calls Initialize on every refresh with the item id,
 * bought state and formatted price. Setting IsPurchased always swaps the buy button for the bought
 * icon, so the row never shows both.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseItemPanel : MonoBehaviour
{
    [SerializeField] private Image newIconImage; // NEWアイコン
    [SerializeField] private Image itemNameImage; // アイテム名
    [SerializeField] private Text priceText; // 価格
    [SerializeField] private Button detailButton; // 詳細ボタン
    [SerializeField] private Button purchaseButton; // 購入ボタン
    [SerializeField] private Image purchasedImage; // 購入済み表示アイコン
    [SerializeField] private GameObject detailPanel; // 詳細パネル
    private PurchaseStateManager manager;

    public string ItemId { get; private set; }

    private bool isPurchased = false;
    public bool IsPurchased { get { return this.isPurchased; }
        set {
            this.isPurchased = value;
            this.RefleshPurchaseButton();
        }
    }

    public string Price {
        get { return this.priceText.text; }
        set { this.priceText.text = value; }
    }

    /// <summary>
    /// Assigning through the IsPurchased and Price properties, rather than the fields, keeps the
    /// buttons and the price label in step with the values.
    /// </summary>
    public void Initialize(PurchaseStateManager manager, string itemId, bool isPurchased, string price)
    {
        this.manager = manager;
        this.ItemId = itemId;
        this.IsPurchased = isPurchased;
        this.Price = price;
    }

    private void RefleshPurchaseButton() {
        this.purchasedImage.gameObject.SetActive(this.IsPurchased);
        this.purchaseButton.gameObject.SetActive(!this.IsPurchased);
    }

    public void OnPurchaseButtonClick()
    {
        this.manager.OnPurchaseButtonClick(this.ItemId);
    }

    public void OnDetailButtonClick()
    {
        this.manager.OnDetailButtonClick(this.ItemId);
    }
}
