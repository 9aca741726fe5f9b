namespace CodeStage.AdvancedFPSCounter.Labels
{
	/// <summary>
	/// Labels anchor/pivot positions in world space.
	/// </summary>
	/// <remarks>
	/// <para>Used to set up text pivots and anchors how they relate to the root element.</para>
	/// <para>Title means that text label will be pivoted by upper right corner and will be rendered
	/// towoards bottom left corner that's why text will end up in upper left.</para>
	/// <para>Values are important, same as <see cref="TextAnchor"/></para>
	/// </remarks>
	public enum LabelAnchor : byte
	{
		/// <summary>
		/// Values follow declaration order from zero; the remarks say they must match TextAnchor,
		/// so reorder nothing.
		/// </summary>
		UpperLeft,		// align to left and grow to the bottom
		UpperRight,		// align to right and grow to the bottom
		LowerLeft,		// align to left and grow to the top
		LowerRight,		// align to right and grow to the top
		/// <summary>
		/// Center members come after the corners, so their numbers are four and five, not
		/// positional.
		/// </summary>
		UpperCenter,	// aligh to middle and grow to the bottom
		LowerCenter,	// aligh to middle and grow to the top
	}
}
