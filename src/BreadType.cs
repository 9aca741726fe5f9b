/*
 * Four bread shapes with implicit values, CIRCLE zero through ELLIPSE three.
 */
using UnityEngine;

public enum BreadType {
	CIRCLE,
	SQUARE,
	TRIANGLE,
	ELLIPSE,
}
