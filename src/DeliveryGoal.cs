/*
 * Goal marker slid left by speed world units on each Move call, with no speed factor.
 */
using UnityEngine;

public class DeliveryGoal : MonoBehaviour
{
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}

	public void Move(float speed = 0)
	{
		transform.position += Vector3.left * speed;
	}
}
