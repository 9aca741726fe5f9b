/*
 * Holds a band sprite reference and an integer order for one stage.
 */
using UnityEngine;

public class FlowerBandStage : MonoBehaviour
{
		public TSFlowerBand stageSprite;
		public int myOrder;
}
