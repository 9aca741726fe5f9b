/*
 * Pushes the object's Rigidbody2D once per accepted touch-down, using forceVec either as given or
 * scaled along a random direction.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class TSAddForce : TSCommon
{
    public bool isRandom;
    public Vector2 forceVec;
    
    protected override void OnTouchBegan(PointerEventData eventData)
    {
        var addForceVec = Vector2.zero;
        if (isRandom)
        {
            var angle = UnityEngine.Random.Range(0.0f, 360.0f) * Mathf.Deg2Rad;
            // Example: forceVec (2,2) at 90° gives (2,0), since x follows the sine and y the
            // cosine.
            addForceVec = new Vector2(forceVec.x * Mathf.Sin(angle), forceVec.y * Mathf.Cos(angle));
        }
        else
        {
            addForceVec = forceVec;
        }

        GetComponent<Rigidbody2D>().AddForce(addForceVec);
    }
}
