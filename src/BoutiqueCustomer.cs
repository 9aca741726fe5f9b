/*
 * Reacts to touches on a customer. During SELECT, a touch shows a smiling pose with a voice clip,
 * and a touch on a dressed customer adds 50 to voltage. Voltage above 100 sets off an explosion
 * that strips the items, empties every shelf and shows pose 4. Update drains voltage by one per
 * frame; at zero, wearOff clears and an ungrabbed customer returns to the neutral pose. Dropping
 * the customer more than 3 units from its snap target during SELECT sends it away and asks the
 * state manager for the next customer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

// お客さん自体の動き
public class BoutiqueCustomer : TSBehaviour {
	BoutiqueStateManager sm;
	TSPositionSnap tsps;
	ActiveObjectSelector charaAOS;

	public bool hasWeared = false;
	public bool isExit = false;

	/// <summary>
	/// Decays by one each Update and gates the explosion.
	/// </summary>
	int voltage = 0;
	bool wearOff = false;
	public GameObject bombPrefab;
	public AudioClip bombSE;

	[SerializeField]
	string[] normalClips = default(string[]);
	[SerializeField]
	string[] wearedClips = default(string[]);
	[SerializeField]
	string wearOffClip = default(string);
	AudioHandle handle;

	// Use this for initialization
	void Start () {
		sm = FindObjectOfType<BoutiqueStateManager>();
		tsps = GetComponent<TSPositionSnap>();
		charaAOS = GetComponentInChildren<ActiveObjectSelector>();
		DisableAllItems();
	}

	// Update is called once per frame
	void Update () {
		if (voltage > 0) {
			voltage--;
		}
		else {
			// wearOff stays set until voltage drains to zero, blocking smiles and further
			// explosions meanwhile.
			wearOff = false;
			if (!isGrabbed) {
				MakeSmile(false);
			}
		}
	}

	protected override void OnTouchBegan(PointerEventData eventData) {
		if (!wearOff && sm.state == BoutiqueStateManager.SceneState.SELECT) {
			MakeSmile(true);
		}

		// 爆発演出
		if (!wearOff && hasWeared && sm.state == BoutiqueStateManager.SceneState.SELECT) {
			// Three touches five frames apart give 50, then 45 + 50 = 95, then 90 + 50 = 140,
			// which exceeds 100 and explodes; two touches can reach at most 100, which does not.
			voltage += 50;
			if (voltage > 100) {
				GameObject bomb = Instantiate(bombPrefab, transform.position, Quaternion.identity);
				bomb.transform.localScale = Vector3.one * 2;
				AudioManager.Instance.PlaySE(bombSE);
				wearOff = true;
				hasWeared = false;
				DisableAllItems();
				FindObjectOfType<BoutiqueItemStocker>().RemoveStockAll();
				// Pose 4 is shown only after the explosion.
				charaAOS.SelectObjectByIndex(4);

				handle = AudioManager.Instance.PlayManageSE(wearOffClip, handle);
			}
		}
	}

	protected override void OnTouchEnd(PointerEventData eventData) {
		CheckCustomerChange();
		if (!wearOff) {
			MakeSmile(false);
		}
	}

	// ほんまにキャラを交換するか確認
	public void CheckCustomerChange() {
		if (Vector3.Distance(tsps.tgtPos, transform.position) > 3 && sm.state == BoutiqueStateManager.SceneState.SELECT) {
			isExit = true;
			// Moves the snap target 15 units from the world origin along the customer's current
			// direction, and widens the snap radius to 100 so the snap reaches it.
			tsps.tgtPos = transform.position.normalized * 15;
			tsps.snapAreaRad = 100;
			sm.ChangeCurCustomer(true);
		}
	}

	public void FittingItems(List<TSBoutiqueDisplayItem> itemsList) {
		DisableAllItems();
		foreach(TSBoutiqueDisplayItem item in itemsList) {
			// Each item name must match a child of the customer; an unmatched name leaves wornItem
			// null.
			Transform wornItem = transform.Find(item.name);
			SpriteActivator.SetActiveSprite(wornItem.gameObject, true);
			wornItem.GetComponent<SpriteRenderer>().color = item.curColor;
		}
		// An empty list leaves the customer undressed, so MakeSmile uses the plain poses.
		hasWeared = itemsList.Count > 0;

		charaAOS.SelectObjectByIndex(2);
	}

	public void DisableAllItems(){
		foreach (Transform child in gameObject.transform) {
			// Only children carrying BoutiqueWearedItem are hidden; other children stay visible.
			if (child.GetComponent<BoutiqueWearedItem>() != null) {
				SpriteActivator.SetActiveSprite(child.gameObject, false);
			}
		}
	}

	public void CustomerAppear() {
		GetComponent<TSElement>().enabled = true;
		GetComponent<TSPositionSnap>().enabled = true;
		// Snap target is set to the current position so the customer stays where it appears.
		GetComponent<TSPositionSnap>().tgtPos = transform.position;
	}

	public void MakeSmile(bool isSmile) {
		int select;
		if (hasWeared) {
			// Dressed poses are 2 and 3; plain poses below are 0 and 1.
			select = isSmile ? 3 : 2;
			if (isSmile) {
				handle = AudioManager.Instance.PlayManageSE(wearedClips[UnityEngine.Random.Range(0, wearedClips.Length)], handle);
			}
		}
		else {
			select = isSmile ? 1 : 0;
			if (isSmile) {
				handle = AudioManager.Instance.PlayManageSE(normalClips[UnityEngine.Random.Range(0, normalClips.Length)], handle);
			}
		}
		charaAOS.SelectObjectByIndex(select);
	}

}
