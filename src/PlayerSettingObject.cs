/*
 * Asset that holds the app's bundle version string for reading at runtime.
 */
using UnityEngine;

public class PlayerSettingObject : ScriptableObject
{
	// Bundle Version
	public string bundleVersion;
}
