/*
 * Tests in-app purchases through IAPManager. Start assigns three result callbacks and only then
 * calls Activate. The purchase and refresh callbacks write their outcome and the item's count to
 * the log. The purchase button requests "workwork_pack1" only while its count is zero. The restore
 * button asks for a refresh of market item details.
 */
using UnityEngine;
using Soomla.Store;

public class IAPTest : MonoBehaviour
{
	void Start () 
	{
		IAPManager.Instance.OnMarketPurchaseFinisued = 
			new IAPManager.MarketPurchaseFinisuedCallack(
				( itemId, status) => {
					if( status == PurchaseResult.Success ){
						Debug.Log( itemId + " is purchased" ); 
					}else
					if( status == PurchaseResult.Cancelled ){
						Debug.Log( itemId + " is cancelled" ); 
					}else
					if( status == PurchaseResult.Refund ){
						Debug.Log( itemId + " is refund" ); 
					}else
					{
						// Reached for any status other than Success, Cancelled or Refund.
						Debug.Log( itemId + " is busy" ); 
					}
					// Logs the count after every result, so a success should show a nonzero count.
					Debug.Log("NumItem:" + IAPManager.Instance.GetItemCount( itemId ) );
				}
			);
		IAPManager.Instance.OnRestoreTransactionsFinished =
			new IAPManager.RestoreTransactionsFinishedCallback(
				(success)=> {
					if ( success ) {
						Debug.Log( "restore is success" );
					} else {
						Debug.Log( "restore is failed" );
					}
				}
				);
		IAPManager.Instance.OnMarketItemsRefreshFinished =
			new IAPManager.MarketItemsRefreshFinished(
				(success,item)=> {
					if ( success ) {
						Debug.Log( "restore is success" );
					} else {
						Debug.Log( "restore is failed" );
					}
				}
				);
		IAPManager.Instance.Activate();
	}
	
	void Update () 
	{

	}

	public void OnButtonPurchase()
	{
		Debug.Log("onbutton purchase");
		if (IAPManager.Instance.GetItemCount( "workwork_pack1" ) == 0) {
			IAPManager.Instance.PurchaseItemRequest( "workwork_pack1" );
		} else {
			Debug.Log("workwork_pack1 is already purchased");
		}
	}

	public void OnButtonRestore()
	{
		Debug.Log("onbutton restore");
		IAPManager.Instance.RefreshMarketItemDetailsRequest();
	}
}
