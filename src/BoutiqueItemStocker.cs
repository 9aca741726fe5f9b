/*
 * Keeps one displayed item per shelf: head, eyewear, shoes, tops, bottom and costume, each with a
 * list of item names and a shelf position. OnItemStocked finds the first shelf whose list has the
 * item name, dismisses the item already there, records the new one and returns the shelf position.
 * RemoveStock clears shelves holding an object with a given name, and RemoveStockAll clears every
 * shelf. The name lists are built from the inspector arrays in Start, so OnItemStocked needs Start
 * to have run.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

// 様々な棚にアイテムを収納する
public class BoutiqueItemStocker : MonoBehaviour {
	public TSBoutiqueDisplayItem headStock;
	public Transform headStockPos;
	/// <summary>
	/// List copies of the inspector arrays, used only for name lookup.
	/// </summary>
	List<string> headItemList;
	public string[] headItemArray;

	public TSBoutiqueDisplayItem eyewearStock;
	public Transform eyewearStockPos;
	List<string> eyewearItemList;
	public string[] eyewearItemArray;

	public TSBoutiqueDisplayItem shoesStock;
	public Transform shoesStockPos;
	List<string> shoesItemList;
	public string[] shoesItemArray;

	public TSBoutiqueDisplayItem topsStock;
	public Transform topsStockPos;
	List<string> topsItemList;
	public string[] topsItemArray;

	public TSBoutiqueDisplayItem bottomStock;
	public Transform bottomStockPos;
	List<string> bottomItemList;
	public string[] bottomItemArray;

	public TSBoutiqueDisplayItem costumeStock;
	public Transform costumeStockPos;
	List<string> costumeItemList;
	public string[] costumeItemArray;
	
	// Use this for initialization
	void Start () {
		headItemList = headItemArray.ToList<string>();
		eyewearItemList = eyewearItemArray.ToList<string>();
		shoesItemList = shoesItemArray.ToList<string>();
		topsItemList = topsItemArray.ToList<string>();
		bottomItemList = bottomItemArray.ToList<string>();
		costumeItemList = costumeItemArray.ToList<string>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public Vector3 OnItemStocked(TSBoutiqueDisplayItem item, string itemName){
		// Shelves are tried in a fixed order and the first match returns, so a name listed for two
		// shelves always goes to the earlier one.
		if (headItemList.IndexOf(itemName) != -1) {
			if (headStock != null) {
				// Replaces the shelf's current item, so each shelf holds at most one item.
				headStock.Dismiss();
			}
			headStock = item;
			return headStockPos.position;
		}
		if (eyewearItemList.IndexOf(itemName) != -1) {
			if (eyewearStock != null) {
				eyewearStock.Dismiss();
			}
			eyewearStock = item;
			return eyewearStockPos.position;
		}
		if (shoesItemList.IndexOf(itemName) != -1) {
			if (shoesStock != null) {
				shoesStock.Dismiss();
			}
			shoesStock = item;
			return shoesStockPos.position;
		}
		if (topsItemList.IndexOf(itemName) != -1) {
			if (topsStock != null) {
				topsStock.Dismiss();
			}
			topsStock = item;
			return topsStockPos.position;
		}
		if (bottomItemList.IndexOf(itemName) != -1) {
			if (bottomStock != null) {
				bottomStock.Dismiss();
			}
			bottomStock = item;
			return bottomStockPos.position;
		}
		if (costumeItemList.IndexOf(itemName) != -1) {
			if (costumeStock != null) {
				costumeStock.Dismiss();
			}
			costumeStock = item;
			return costumeStockPos.position;
		}
		// A name on no shelf gets Vector3.zero and is not recorded anywhere.
		return Vector3.zero;
	}

	// エフェクトが途中で消された時のため
	public void RemoveStock(string itemName){
		// Matches on the stocked object's GameObject name and keeps checking after a hit, so every
		// shelf holding that name is cleared.
		if (headStock != null && headStock.gameObject.name == itemName) {
			headStock.Dismiss();
			headStock = null;
		}
		if (eyewearStock != null && eyewearStock.gameObject.name == itemName) {
			eyewearStock.Dismiss();
			eyewearStock = null;
		}
		if (shoesStock != null && shoesStock.gameObject.name == itemName) {
			shoesStock.Dismiss();
			shoesStock = null;
		}
		if (topsStock != null && topsStock.gameObject.name == itemName) {
			topsStock.Dismiss();
			topsStock = null;
		}
		if (bottomStock != null && bottomStock.gameObject.name == itemName) {
			bottomStock.Dismiss();
			bottomStock = null;
		}
		if (costumeStock != null && costumeStock.gameObject.name == itemName) {
			costumeStock.Dismiss();
			costumeStock = null;
		}
	}
	
	// ほんまにキャラを交換するときのため
	public void RemoveStockAll(){
		// Dismisses and nulls every occupied shelf; empty shelves are skipped. The customer
		// explosion calls this.
		if (headStock != null) {
			headStock.Dismiss();
			headStock = null;
		}
		if (eyewearStock != null ) {
			eyewearStock.Dismiss();
			eyewearStock = null;
		}
		if (shoesStock != null) {
			shoesStock.Dismiss();
			shoesStock = null;
		}
		if (topsStock != null ) {
			topsStock.Dismiss();
			topsStock = null;
		}
		if (bottomStock != null ) {
			bottomStock.Dismiss();
			bottomStock = null;
		}
		if (costumeStock != null ) {
			costumeStock.Dismiss();
			costumeStock = null;
		}
	}
}
