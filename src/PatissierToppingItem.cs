/*
 * Placed topping item with a price, a palette image and a list of sorting renderers. In Start it
 * offsets each renderer's sorting order by the item's height and disables its polygon collider.
 * The main controller re-enables the collider on entering result, where a touch fires the
 * animator's "anim" trigger.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class PatissierToppingItem : TSBehaviour
{
	PatissierMain main;
	Animator anim;
	PolygonCollider2D collid;

	[SerializeField]
	List<SpriteRenderer> _spSortingList;
	public List<SpriteRenderer> spSortingList
	{get{
		// An empty serialized list is replaced by the first child's SpriteRenderer.
		if(_spSortingList.Count == 0) {	
			_spSortingList = new List<SpriteRenderer>();
			_spSortingList.Add(gameObject.transform.GetChild(0).GetComponent<SpriteRenderer>());
		}
		return _spSortingList;
	}}

	[SerializeField]
	SpriteRenderer _spPaletteImage;
	public SpriteRenderer spPaletteImage
	{get{
		if(!_spPaletteImage) {	
			_spPaletteImage = gameObject.transform.GetChild(0).GetComponent<SpriteRenderer>();
		}
		return _spPaletteImage;
	}}

	[SerializeField]
	int _price;
	public int price
	{get{return _price;}}
	// Use this for initialization
	void Start ()
	{
		main = FindObjectOfType<PatissierMain>();
		anim = GetComponent<Animator>();
		collid = GetComponent<PolygonCollider2D>();
		SetSortingOrder(10-(int)transform.position.y*100);
		SetCollider(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	protected override void OnTouchBegan(PointerEventData eventData)
	{
		if(main.state == PatissierMain.SceneState.RESULT){
			anim.SetTrigger("anim");
		}
	}

	public void SetCollider(bool b)
	{
		collid.enabled = b;
	}

	void SetSortingOrder(int val)
	{
		foreach(SpriteRenderer sp in  spSortingList)
		{
			// Subtracts height*100 from each existing order, truncated: y = -1.5 adds 150, and y =
			// 0.5 subtracts 50.
			sp.sortingOrder -= (int)(transform.position.y*100);
		}
	}
}
