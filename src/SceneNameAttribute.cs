using UnityEngine;

/// <summary>
/// Inspector marker: shows a string field as a scene-name picker. No runtime behaviour.
/// </summary>
public class SceneNameAttribute : PropertyAttribute
{
    // ビルド設定で有効なシーンのみ
    public readonly bool enableOnly;

    public SceneNameAttribute(bool enableOnly)
    {
        this.enableOnly = enableOnly;
    }
}
