/*
 * Three drawing modes with implicit values, Default being zero.
 */
namespace unitycoder_MobilePaint
{
	public enum DrawMode
	{
		Default,
		CustomBrush,
		FloodFill
	}
}
