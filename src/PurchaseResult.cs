/// <summary>
/// Purchase outcomes with implicit values, Success being zero.
/// </summary>
public enum PurchaseResult {
	Success,
	Cancelled,  // キャンセル
	Refund,		// 返金
	BusyTransaction,
	InternalError
}
