/**
 * Defines ease types
 */
public enum EaserEase
{
    /// <summary>
    /// The standard curves come in In, Out and InOut triples.
    /// </summary>
    InSine,
    OutSine,
    InOutSine,

    InBack,
    OutBack,
    InOutBack,

    InCubic,
    OutCubic,
    InOutCubic,

    InElastic,
    OutElastic,
    InOutElastic,

    InBounce,
    OutBounce,
    InOutBounce,

    /// <summary>
    /// The five members from here on fall outside the triple pattern.
    /// </summary>
    Flat,
    MonsterBounce,
    RacerJump,
    SinLoop,
    OutBoyon,

}
