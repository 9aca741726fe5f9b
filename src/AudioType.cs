/// <summary>
/// Two audio kinds with explicit values: BGM is zero and SE is one.
/// </summary>
public enum AudioType {
	BGM = 0,
	SE = 1
}
