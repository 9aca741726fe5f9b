/// <summary>
/// Five gas groups with implicit values starting at zero.
/// </summary>
public enum GasGroup{
	NORMAL,
	KANA,
	ALPHABET,
	HORSE,
	UFO
}
