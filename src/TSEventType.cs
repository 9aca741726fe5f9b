/*
 * Nine touch event kinds with implicit values starting at zero.
 */
using UnityEngine;

public enum TSEventType{
	TouchBegan,
	TouchEnd,
	Click,
	TouchMoveBegan,
	TouchMoveEnd,
	TouchMove,
	TouchDrop,
	TouchEnter,
	TouchLeave
}
