/// <summary>
/// Two play modes with explicit values: Single is zero and Multiple is one.
/// </summary>
public enum AudioPlayType {
	Single = 0,
	Multiple = 1
}
