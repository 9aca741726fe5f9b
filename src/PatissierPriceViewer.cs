/*
 * Shows the main controller's total price in a TextMesh, rewriting it every frame.
 */
using UnityEngine;

public class PatissierPriceViewer : MonoBehaviour
{
	PatissierMain main;
	TextMesh textMesh;

	void Start () 
	{
		main = FindObjectOfType<PatissierMain>();
		textMesh = GetComponent<TextMesh>();
	}

	void Update () 
	{
		textMesh.text = main.totalPrice.ToString();
	}
}
