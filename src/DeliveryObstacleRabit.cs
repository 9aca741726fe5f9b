/*
 * Variant that moves its second object onto the first object's current position before switching,
 * so the swap shows where the first one stood.
 */
using UnityEngine;

public class DeliveryObstacleRabit : DeliveryObstacle, IDeliveryFailAnimation
{
    public override void FailAnimation()
    {
        aos.objArray[1].transform.position = aos.objArray[0].transform.position;

        base.FailAnimation();
    }
    public override void FootAnimation()
    {
        aos.objArray[1].transform.position = aos.objArray[0].transform.position;

        base.FootAnimation();
    }
}
