using UnityEngine;

/// <summary>
/// Holds one customer's fuel group, vehicle and order colors.
/// </summary>
[System.Serializable]
public class GasCustomer {

		public GasGroup gasGroup;
		public GasVehicleBehaviour vehicle;

		/// now it just contains each order sprite's color
		public Color[] colors;

}
