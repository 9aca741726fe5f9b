/*
 * Surprise variant of the vehicle: the driver eats during refilling and shows a crash face after
 * an explosion. When isHorse is set, the engine sound becomes a whinny, and a breath sound plays
 * when an animation ends during SETTING.
 */
using UnityEngine;

public class GasVehicleSurprise : GasVehicleBehaviour {

    SequencialObjectController soc;

    [SerializeField]
    private bool isHorse;

    public override void OnRefill()
    {
        driver.SelectObjectByName("eat");
    }

    public override void Explosion()
    {
        base.Explosion();
        driver.SelectObjectByName("crash");
    }

    public void EndAnimetionSurprise()
    {
        EndAnimation();
    }

    public override void EndAnimation()
    {
        base.EndAnimation();

        if(sm.state == GasStateManager.SceneState.SETTING&&isHorse)
        {
            AudioManager.Instance.PlaySE("GasStation/horse_breath");
        }
    }

    protected override void StartEngine()
    {
        if (isHorse)
        {
            AudioManager.Instance.PlaySE("GasStation/horse_inanaki");

        }
        else
        {
            base.StartEngine();
        }
    }


}
