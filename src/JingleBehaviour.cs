/*
 * Root of the jingle overlay that CustomSceneLoader creates when a scene change starts. It survives
 * the change; OnLoad, called once the new scene has loaded, plays the closing half and then removes
 * the overlay. While it exists CustomSceneLoader refuses new loads.
 */
using UnityEngine;

public class JingleBehaviour : MonoBehaviour
{
    // 後半（閉じる演出）の長さ
    [SerializeField]
    private float closeDuration = 0.5f;

    void Awake()
    {
        // シーン遷移をまたいで残る
        DontDestroyOnLoad(gameObject);
    }

    // 新しいシーンの読み込み完了時に呼ばれる
    public void OnLoad()
    {
        Destroy(gameObject, closeDuration);
    }
}
