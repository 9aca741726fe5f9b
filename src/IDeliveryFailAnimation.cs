/*
 * Pairs a fail-animation call with a read-only flag.
 */
using UnityEngine;

public interface IDeliveryFailAnimation {
	void FailAnimation();

	/// <summary>
	/// Has no setter, so callers can only read it.
	/// </summary>
	bool isTargetFailAnimation{ get; }
}
