/*
 * Stamps a custom brush onto the scene's MobilePaintCustom canvas at a random point when Space is
 * pressed, or when a touch ends while a forward ray from this object hits a collider within 100
 * units.
 */
using UnityEngine;
using unitycoder_MobilePaint;
using UnityEngine.EventSystems;



public class MobilePaintCustomBrush : TSBehaviour
{

    MobilePaintCustom paint;

	// Use this for initialization
	void Start ()
	{
        // Update and OnTouchEnd both use this, so a canvas must exist when Start runs.
        paint = FindObjectOfType<MobilePaintCustom>();

    }
	
	// Update is called once per frame
	void Update ()
	{
	    if (Input.GetKeyDown(KeyCode.Space))
	    {
            Debug.Log("aaa");
	        paint.DrawCustomBrush(Random.Range(0, 100), Random.Range(0, 100), 0);
	    }
	    
	}

    protected override void OnTouchEnd(PointerEventData eventData)
    {
        Debug.Log("aaaaaa");

        RaycastHit hitInfo = new RaycastHit();

        if (Physics.Raycast(transform.position, Vector3.forward, out hitInfo, 100.0f))
        {

            Debug.Log("hit");
            Vector2 textureTouchPos = new Vector2();
            textureTouchPos.x = hitInfo.textureCoord.x * 529;
            textureTouchPos.y = hitInfo.textureCoord.y * 436;

            paint.DrawCustomBrush(Random.Range(0, 100), Random.Range(0, 100), 0);
        }

    }

}
