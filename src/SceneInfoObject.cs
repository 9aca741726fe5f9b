/*
 * Asset that lists all scenes with the global bundle switches; lookup by level name returns the
 * first match or null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SceneInfoObject : ScriptableObject
{
	public bool useAssetBundle;
	public bool isAssetBundleIncluded;

	public List<SceneInfo> sceneInfoList;

	void OnEnable()
	{
		hideFlags |= HideFlags.NotEditable;
	}
	public SceneInfo FindSceneInfo(string levelName)
	{
		return sceneInfoList.FirstOrDefault(_info => _info.levelName == levelName);
	}
}
