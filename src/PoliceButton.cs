/*
 * Left and right buttons that must be tapped alternately to call the police main's TapMove. A
 * static value records the side last tapped. A tap on the other side moves and flips it, while a
 * repeat on the same side does nothing. The side expected next is shown at full alpha and the
 * other at half.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PoliceButton : TSBehaviour
{
	PoliceMain main;

	[SerializeField]
	PoliceButton buttonL;
	[SerializeField]
	PoliceButton buttonR;

	/// <summary>
	/// Static, so both buttons read and write the same value.
	/// </summary>
	public static LastTapArea lastTapArea = LastTapArea.RIGHT;
	[SerializeField]
	LastTapArea thisButtonDirection;

	public TSScaleSnap tsss {get; private set;}
	public SpriteRenderer sp {get; private set;}

	[SerializeField]
	AudioClip runSE;
	// Use this for initialization
	void Start ()
	{
		main = FindObjectOfType<PoliceMain>();
		sp = GetComponent<SpriteRenderer>();
		tsss = GetComponent<TSScaleSnap>();
		// A reloaded scene starts again with the left button expected.
		lastTapArea = LastTapArea.RIGHT;
		
		if(thisButtonDirection == LastTapArea.LEFT)
			SetAlpha(1f);
		else 
			SetAlpha(0.5f);
	}

	// Update is called once per frame
	void Update ()
	{
		
	}

	protected override void OnTouchBegan(PointerEventData eventData)
	{
		TapBtn();
	}

	void TapBtn()
	{
		if(thisButtonDirection == LastTapArea.LEFT)
			TapButtonL();
		else 
			TapButtonR();
	}

	public enum LastTapArea
	{	
		LEFT,
		RIGHT
	}
	public void TapButtonL()
	{
		// When left is tapped twice in a row, the second tap finds LEFT stored and is ignored.
		if(lastTapArea == LastTapArea.RIGHT)
		{
			main.TapMove ();
			lastTapArea = LastTapArea.LEFT;
			// Dims the side just tapped and brightens the other, through the serialized references
			// to both buttons.
			buttonL.SetAlpha(0.5f);
			buttonR.SetAlpha(1f);
		}
	}
	public void TapButtonR()
	{
		if(lastTapArea == LastTapArea.LEFT)
		{	
			main.TapMove ();
			lastTapArea = LastTapArea.RIGHT;
			buttonL.SetAlpha(1f);
			buttonR.SetAlpha(0.5f);
		}
	}

	/// <summary>
	/// Changes only alpha and keeps the sprite's color.
	/// </summary>
	public void SetAlpha(float alpha)
	{
		Color col = sp.color;
		col.a = alpha;
		sp.color = col;
	}
}
