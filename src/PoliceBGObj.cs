/*
 * Background piece that moves left by speed on each call. Once it passes the main controller's
 * minimum x, it jumps to the maximum x at the same height, unless it carries a PoliceTheifHouse
 * component, which keeps moving left.
 */
using UnityEngine;

public class PoliceBGObj : MonoBehaviour 
{
	PoliceMain main;
	// Use this for initialization
	void Start ()
	{
		main = FindObjectOfType<PoliceMain>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	public void Move(float speed = 0f)
	{
		transform.position += Vector3.left*speed;

		if(transform.position.x < main.minBgDistance)
		{
			// The component is converted to bool, so this is true only when a PoliceTheifHouse is
			// attached.
			bool isHouse = GetComponent<PoliceTheifHouse>();
			if(!isHouse)
			{
				float newX = main.maxBgDistance;
				float newY = transform.position.y;
				transform.position = new Vector2(newX, newY);
			}
		}
	}
}
