/*
 * Serializable description of one scene and of the names and locations of its Android asset
 * bundle, all derived from the scene path, pack type and version.
 */
using UnityEngine;
using System;
using System.IO;

[Serializable]
public class SceneInfo
{
	public enum ContentPackType
	{
		NotContent = -1,
		Pack_0 = 0,
		Pack_1 = 1,
		Pack_2 = 2,
		Pack_3 = 3,
		Pack_4 = 4,
		Pack_5 = 5
	}

	private const string platformStr = "Android";

	public string path;
	public bool isAssetBundle;
	public ContentPackType contentPackType = ContentPackType.NotContent;
	public string assetBundleVersion = "1.0.0";

	public bool isContent => contentPackType != ContentPackType.NotContent;
	/// <summary>
	/// Pack_1 to Pack_5 count as paid; Pack_0 and NotContent do not.
	/// </summary>
	public bool isPaymentContent => 0 < (int) contentPackType;

	public string levelName => Path.GetFileNameWithoutExtension(path);
	/// <summary>
	/// Example: path Scenes/Forest.unity with version 1.0.0 gives levelName Forest, then
	/// forest-android, then forest-android-1.0.0. That bundle is stored at
	/// persistentDataPath/AssetBundles/forest-android-1.0.0 and fetched from S3 key
	/// AssetBundle/Android/forest-android-1.0.0.
	/// </summary>
	public string assetBundleNameWithoutVersion => string.Format("{0}-{1}", levelName, platformStr).ToLower();
	public string assetBundleName => string.Format("{0}-{1}", assetBundleNameWithoutVersion, assetBundleVersion);
	public string assetBundleStreamingPath => string.Format("{0}/{1}", AssetBundleSceneLoader.streamingBasePath, assetBundleName);
	public string assetBundleStreamingUrl => string.Format("{0}/{1}", AssetBundleSceneLoader.streamingBaseUrl , assetBundleName);
	public string assetBundleS3StreamingPath => string.Format("AssetBundle/{0}/{1}", platformStr, assetBundleName);
	public string assetBundlePersistentPath => string.Format("{0}/{1}", AssetBundleSceneLoader.persistentBasePath, assetBundleName);
	public string assetBundlePersistentUrl => string.Format("{0}/{1}", AssetBundleSceneLoader.persistentBaseUrl, assetBundleName);
}
