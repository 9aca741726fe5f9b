/*
 * Background piece that gets a random vertical offset and scale when it starts, then is slid left
 * each time Move is called, with speedFactor giving layers different apparent speeds.
 */
using UnityEngine;

public class DeliveryBGObj : MonoBehaviour
{
	[SerializeField]
	float yOffset;			//地面に合わせる用
	[SerializeField]
	float yRandom;			//ランダムで体積に良い感じにズレを作る
	[SerializeField]
	float scaleRandom;
	[SerializeField]
	float speedFactor = 1f;	//後景と前景で移動速度が違うはずなので擬似的に速度差を出す

	void Start ()
	{
		transform.localPosition += Vector3.up * (yOffset + UnityEngine.Random.Range(-1f, 1f) * yRandom);
		transform.localScale = Vector3.one * (1f + UnityEngine.Random.Range(-1f, 1f) * scaleRandom);
	}
	
	void Update ()
	{
	
	}

	public void Move(float speed = 0)
	{
		transform.position += Vector3.left * speed * speedFactor;
	}
}
