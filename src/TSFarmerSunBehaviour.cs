/*
 * A sun that makes random unpulled vegetables grow while it is held, and spawns sun-light effects
 * over and over. SunSetup fills the list with every TSFarmerVegi that has not yet appeared. A
 * touch removes the ones pulled out since then, grows one at once, and starts two coroutines that
 * run until the touch ends. Growing only sets a vegetable's isGrow flag. An entry leaves the list
 * once that vegetable is no longer small, so a small one can be picked again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class TSFarmerSunBehaviour : TSBehaviour
{
    [SerializeField]
    List<TSFarmerVegi> vegies;
    [SerializeField]
    private float growSeconds;
    [SerializeField]
    private FarmerSunLightBehaviour sunLight = null;
    [SerializeField]
    private float sunAnimDuration;
    [SerializeField]
    private float sunBetweenDuration;


    public void SunSetup()
    {
        TSFarmerVegi[] tsFarmerVegies = FindObjectsOfType<TSFarmerVegi>();

        vegies.Clear();

        foreach (TSFarmerVegi vegi in tsFarmerVegies)
        {
            if (vegi.GetIsAppear() == false)
                vegies.Add(vegi);
        }
    }

    override protected void OnTouchBegan(PointerEventData eventData)
    {
        // The loop goes over a copy of the list because removing from a List while enumerating it
        // throws.
        foreach (TSFarmerVegi vegi in vegies.ToArray()) 
        {
            if (vegi.GetIsAppear())
                vegies.Remove(vegi);
        }
        GrowOneShot();
        StartCoroutine("GrowCoroutine");
        StartCoroutine("SunLightCoroutine");
    }
    override protected void OnTouchEnd(PointerEventData eventData)
    {
        StopCoroutine("GrowCoroutine");
        StopCoroutine("SunLightCoroutine");
    }

    protected void GrowOneShot()
    {
        // Random.Range with int arguments excludes the maximum, so with an empty list it returns
        // 0; the Count checks below cover that case.
        int vegiIndex = Random.Range(0, vegies.Count);
        if (vegies.Count != 0)
        {
            vegies[vegiIndex].isGrow = true;
        }
        if (vegies.Count != 0 && !vegies.ToArray()[vegiIndex].isSmall)
        {
            vegies.RemoveAt(vegiIndex);
        }
    }

    IEnumerator GrowCoroutine()
    {
        float _t = 0;
        while (true)
        {
            int vegiIndex = Random.Range(0, vegies.Count);
            // A grow needs three things at once: a non-empty list, a 20% roll that frame, and more
            // than growSeconds passed since the last grow.
            if (vegies.Count != 0 && Random.value > 0.8f && _t > growSeconds)
            {
                vegies[vegiIndex].isGrow = true;
                _t = 0;
            }
            _t += Time.deltaTime;
            yield return new WaitForEndOfFrame();
            // This check runs after the frame wait, against the index drawn at the top of this
            // pass, whether or not that vegetable was told to grow.
            if (vegies.Count != 0 && !vegies.ToArray()[vegiIndex].isSmall)
            {
                vegies.RemoveAt(vegiIndex);
            }
        }
    }

    /// <summary>
    /// Spawns one sun light each sunBetweenDuration seconds for as long as the touch lasts.
    /// </summary>
    IEnumerator SunLightCoroutine()
    {
        while (true)
        {
            float _t = 0;
            FarmerSunLightBehaviour sl = Instantiate(sunLight, transform.position, transform.rotation);
            sl.animDuration = sunAnimDuration;
            while( _t < sunBetweenDuration)
            {
                _t += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        }
    }

    /// <summary>
    /// Spawns three lights with shrinking durations: nowTime 1, 2 and 3 give sunAnimDuration * 3/3,
    /// 2/3 and 1/3.
    /// </summary>
    IEnumerator SunLightAnim()
    {
        int time = 3;
        int nowTime = 1;
        while (nowTime <= time)
        {
            FarmerSunLightBehaviour sl = Instantiate(sunLight, transform.position, transform.rotation);
            sl.animDuration = sunAnimDuration * (time + 1 - nowTime) / time;

            float _t = 0;
            while (_t < sunBetweenDuration)
            {
                _t += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            nowTime++;
        }
    }
}
