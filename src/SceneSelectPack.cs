/*
 * Groups the SceneSelectPackItem children of one pack, which Awake collects including inactive
 * ones. Initialize enables every item when the pack is available; otherwise it enables only the
 * item whose levelName matches the daily scene. That item is also marked as daily, and locked
 * packs get the not-available copy image.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SceneSelectPack : MonoBehaviour
{
    [SerializeField]
    private Image copyImage;

    private SceneSelectPackItem[] items;

    public string[] ItemLevelNames
    {
        // Builds a new array in child order on each call.
        get { return items.Select((_item) => { return _item.levelName; }).ToArray(); }
    }

    void Awake()
    {
        items = GetComponentsInChildren<SceneSelectPackItem>(true);
    }

    public void Initialize(bool packAvailable, SceneInfo dailySceneInfo, Sprite notAvailableCopy)
    {
        foreach (var item in items)
        {
            bool itemAvailable = packAvailable || IsDailyItem(item, dailySceneInfo);
            item.Initialize(itemAvailable);

            if(IsDailyItem(item, dailySceneInfo))
            {
                item.InitializeDailyContent();
            }
        }

        if (!packAvailable)
        {
            copyImage.sprite = notAvailableCopy;
        }
    }

    private bool IsDailyItem(SceneSelectPackItem item, SceneInfo dailySceneInfo)
    {
        if (dailySceneInfo == null)
            return false;

        // 一致していたらそれはデイリーコンテンツ
        return item.levelName == dailySceneInfo.levelName;
    }
}
