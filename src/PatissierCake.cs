/*
 * Places topping items on the cake, but only while the main controller is in the topping state. A
 * touch that starts over the cake's own collider drops one item at the touch point. Dragging adds
 * up the squared per-move deltas, and each time that sum passes the interval another item drops,
 * provided the point is still over the cake. Each item is instantiated from the main controller's
 * current topping prefab, scaled by its height, parented under the topping root, registered with
 * the main controller for pricing, and sorted by height.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PatissierCake : TSBehaviour
{
	const float TOPPING_INTERVAL = 1f;

	PatissierMain main;

	[SerializeField]
	Transform _toppingRoot;
	public Transform toppingRoot { get { return _toppingRoot; } }
	/// <summary>
	/// Sum of squared world deltas since the last placed item. It is reset to zero after each
	/// placement, so item spacing is measured in squared units against TOPPING_INTERVAL.
	/// </summary>
	float dragDistance;

	[SerializeField]
	AudioClip toppingSE;
	// Use this for initialization
	void Start ()
	{
		main = FindObjectOfType<PatissierMain>();
		transform.parent = FindObjectOfType<PatissierObjectRoot>().transform;
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	protected override void OnTouchBegan(PointerEventData eventData)
	{
		if(main.state != PatissierMain.SceneState.TOPPING)	{
			return;
		}

		Vector2 touchPos = eventData.GetWorldPosition();
		if(CheckWithin(touchPos)) {
			ToppingItem(touchPos);

			dragDistance = 0f;
		}
	}

	protected override void OnTouchMove(PointerEventData eventData)
	{
		if(main.state != PatissierMain.SceneState.TOPPING)	{
			return;
		}

		Debug.Log("OnTouchMove");
		dragDistance += eventData.GetWorldDelta().sqrMagnitude;
		
		// The touch point is rebuilt as the cake's position plus the drag's world distance, rather
		// than taken from the event's position.
		Vector2 touchPos = (Vector2)eventData.GetWorldDistance()+ (Vector2)gameObject.transform.position;
		
		if(dragDistance > TOPPING_INTERVAL)
		{
			if(CheckWithin(touchPos)) {
				ToppingItem(touchPos);

				dragDistance = 0f;
			}
		}
	}
	[SerializeField]
	float topSizeReduceCoef = 0.12f;
	[SerializeField]
	float topToppingMinPosY = -2.3f;
	public void ToppingItem(Vector2 pos)
	{
		PatissierToppingItem toppItem = null;
		Vector3 scale = Vector3.one;
		Transform lastChild = null;
		toppItem = Instantiate(main.curToppingItem, pos, Quaternion.identity);
		// Keeps only the last child, so the prefab must have at least one child or lastChild stays
		// null.
		foreach(Transform child in toppItem.transform)
		{
			lastChild = child;
		}
		float topPosY = lastChild.transform.position.y;
		// Items placed higher are smaller. With coef 0.12 and min -2.3, a top child at y = -0.3
		// gives 1 - 0.12*2 = 0.76, and one at y = -2.3 keeps scale 1.
		scale *= 1f-topSizeReduceCoef*(topPosY-topToppingMinPosY);
		toppItem.transform.parent = toppingRoot;
		toppItem.GetComponent<TSScaleSnap>().tgtScale = scale.x;
		main.AddItem(toppItem);
		// The item starts at 90% of the target scale that was handed to TSScaleSnap.
		toppItem.transform.localScale = Vector3.one * 0.9f * scale.x;
		// Lower items draw in front: y = -1.5 gives order 150, and y = 0.5 gives -50.
		toppItem.GetComponentInChildren<SpriteRenderer>().sortingOrder = -Mathf.RoundToInt(toppItem.transform.position.y*100);

		AudioManager.Instance.PlaySE(toppingSE);
	}

	bool IsExistToppingItemAtThisPos(Vector3 pos)
	{
		var hits = Physics2D.RaycastAll(pos, Vector2.zero);
		foreach (var hit in hits)
		{
			if(hit.collider.GetComponent<PatissierToppingItem>())
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// True when any 2D collider at the point belongs to this cake's GameObject. A RaycastAll with
	/// a zero direction acts as a point query.
	/// </summary>
	bool CheckWithin(Vector2 point)
	{
		var hits = Physics2D.RaycastAll(point, Vector2.zero);
		bool isContains = false;
		foreach (var hit in hits)
		{
			if(hit.collider.gameObject == gameObject)
				isContains = true;
		}
		return isContains;
	}
}
