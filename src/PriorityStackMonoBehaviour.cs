/*
 * Base for components that may coexist; Instance searches the scene on every call and returns the
 * one with the highest priority number, which Awake assigns above the current maximum.
 */
using UnityEngine;
using System.Linq;

public class PriorityStackMonoBehaviour<T> : MonoBehaviour
	where T : PriorityStackMonoBehaviour<T>
{
	private int priorityNumber;

	protected static T instance;

	// 優先度の高いインスタンスのみ返す
	public static T Instance
	{
		get
		{
			var instances = FindObjectsOfType<T>();
			return instances.OrderByDescending( x => x.priorityNumber ).FirstOrDefault();
		}
	}

	void Awake()
	{
		if (PriorityStackMonoBehaviour<T>.Instance == null)
		{
			this.priorityNumber = 0;
		}
		else
		{
			this.priorityNumber = FindObjectsOfType<T>().Max<T>(x => x.priorityNumber) + 1;
		}
	}
}
