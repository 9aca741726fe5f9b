/*
 * Carried baggage that, on a delivery failure, hides its sprite and launches a physics copy with a
 * random push. Reset destroys that copy, shows the sprite again and restores the transform.
 */
using UnityEngine;

public class DeliveryBaggage : MonoBehaviour, IDeliveryFailAnimation
{
	bool isFailAnimation;
	Vector3 defLocalPos;

	[SerializeField]
	Rigidbody2D physicalBaggagePrefab;

	Rigidbody2D physicalBaggageInstance;

	SpriteRenderer sp;

	public bool isTargetFailAnimation { get { return true; } }


	void Start ()
	{
		sp = GetComponent<SpriteRenderer>();
		defLocalPos = transform.localPosition;
	}
	
	void Update ()
	{
	
	}

	void InstantiatePhysicalBaggage()
	{
		sp.enabled = false;
		physicalBaggageInstance = Instantiate(physicalBaggagePrefab, transform.position, Quaternion.identity);
		physicalBaggageInstance.transform.localScale = FindObjectOfType<DeliveryObjectRoot>().transform.localScale;
		Vector2 force;
		// Integer Range excludes its max, so the push is 300 to 699 to the right and -400 to 399
		// vertically.
		force.x = UnityEngine.Random.Range(300, 700);
		force.y = UnityEngine.Random.Range(-400, 400);
		physicalBaggageInstance.AddForce(force);
	}

	///<summary>失敗時のアニメーション</summary>
	public void FailAnimation()
	{
		// The flag makes repeated failure calls spawn only one copy until Reset clears it.
		if (!isFailAnimation)
		{
			//爆散させる
			InstantiatePhysicalBaggage();
			isFailAnimation = true;
		}
	}
	public void Reset()
	{
		sp.enabled = true;
		isFailAnimation = false;
		if (physicalBaggageInstance != null)
		{
			Destroy(physicalBaggageInstance.gameObject);
			physicalBaggageInstance = null;
		}
		transform.localPosition = defLocalPos;
		transform.rotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}
}
