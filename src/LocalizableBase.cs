/*
 * Base of components whose content follows the current language. LocalizeSystem calls
 * OnLanguageChanged on every active one at each change; each also applies the current language in
 * its own Start, so objects that appear later are set too.
 */
using UnityEngine;

/// <summary>
///  多言語対応の基底
/// </summary>
public abstract class LocalizableBase : MonoBehaviour
{
    void Start()
    {
        // LocalizeSystemが無い（Unknown）ときはそのまま
        if (LocalizeSystem.CurrentLanguage != LocalizeSystem.Language.Unknown)
        {
            OnLanguageChanged(LocalizeSystem.CurrentLanguage);
        }
    }

    //言語が変わった時に呼ばれます
    public abstract void OnLanguageChanged(LocalizeSystem.Language language);
}
