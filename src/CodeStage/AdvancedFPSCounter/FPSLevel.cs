namespace CodeStage.AdvancedFPSCounter
{
	/// <summary>
	/// Levels of FPS. Used to separate FPS values to colored labels.
	/// </summary>
	public enum FPSLevel : byte
	{
		// order is important
		// less FPS is worse, leads to system's performace degradation
		Normal,
		/// <summary>
		/// Declaration order ranks severity, so comparisons between levels rely on this order.
		/// </summary>
		Warning,
		Critical,
	}
}
