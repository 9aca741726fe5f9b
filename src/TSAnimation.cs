/*
 * Cycles the renderer's sprite through spriteList while isAnimation is set, one step every 1/fps
 * seconds.
 */
using UnityEngine;
using UnityEngine.EventSystems;


/// <summary>
/// カードめくりのアニメーション.
/// </summary>
public class TSAnimation : TSCommon
{
    public Sprite[] spriteList;
    int curSpriteIndex = 0;

    public float fps = 10.0f;

    float _t;

    public bool isAnimation = false;

    void Start()
    {
        _t = 0.0f;
    }

    void Update()
    {
        if (isAnimation)
        {
            _t += Time.deltaTime;

            if (_t > 1.0f / fps)
            {
                curSpriteIndex = (curSpriteIndex + 1) % spriteList.Length;
                sprite = spriteList[curSpriteIndex];
                // Resetting to zero drops leftover time, so at 10 fps each sprite shows for
                // slightly more than 0.1 s.
                _t = 0.0f;
            }
        }
    }

}
