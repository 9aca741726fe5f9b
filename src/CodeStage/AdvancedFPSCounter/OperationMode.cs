namespace CodeStage.AdvancedFPSCounter
{
	/// <summary>
	/// Operation modes of the counter.
	/// </summary>
	public enum OperationMode : byte
	{
		/// <summary>
		/// Disabled is zero, so a default-initialized field means the counter is off.
		/// </summary>
		Disabled,
		Background,
		Normal,
	}
}
