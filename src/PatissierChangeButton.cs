/*
 * Button that asks the main controller for another random topping when touched, and shows the
 * chosen topping's palette sprite.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PatissierChangeButton : TSBehaviour
{
	PatissierMain main;
	SpriteRenderer sp;
	
	void Start () 
	{
		main = FindObjectOfType<PatissierMain>();
		sp = GetComponent<SpriteRenderer>();
	}

	void Update () 
	{

	}

	protected override void OnTouchBegan(PointerEventData eventData)
	{
		main.SetCurItemAtRandom();
	}

	public void ChangeSprite(Sprite sprite)
	{
		// Running Start here means a call that arrives before Start still finds the renderer.
		if(!sp) Start();
		sp.sprite = sprite;
	}
}
