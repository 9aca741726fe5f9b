/*
 * Builds a FireFighter scene in the constructor: ground and walls tagged Fire_WaterCollision, a
 * water arc whose aim is dragged by a handle, a fire engine with driver and fighter shapes and two
 * nozzles, and building prefabs with flames and a rescuee. All of it is handed to
 * FireFighterStateManager, which is activated last. Most tests wait for PLAY through ToPlay, put
 * the fire out by feeding microphone samples (Blow) or by holding the hose on the building, then
 * follow RESULT, MOVE and SETTING while counting played sounds. Some also check that no logged
 * line starts with "Exception". Other tests call manager and fighter methods directly to check
 * building order and where the water comes from.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using S = FireFighterStateManager.SceneState;

/// <summary>G10 FireFighter: drive to a burning building, blow or hose the flames out, free the person, drive on.</summary>
public class FireFighterTests
{
    /// <summary>
    /// Position of buildPosTgt; each building is expected to stop here in x, to one decimal place.
    /// </summary>
    static readonly Vector3 BuildPos = new Vector3(3, 0, 0);
    readonly FireFighterStateManager sm;
    readonly FireShapeFighting fighter;
    readonly WaterArchRenderer water;
    readonly GameObject handler;
    readonly Transform[] tips;

    public FireFighterTests()
    {
        World.Reset();
        // Fixed seed for the scene's random choices.
        Random.InitState(3);
        World.Camera2D();
        World.Audio();
        // A 40-wide ground at y = -6, tagged as a water collision surface; the confetti test
        // expects it to land there.
        C<BoxCollider2D>("ground", new Vector3(0, -6, 0)).size = new Vector2(40, 1);
        GameObject.Find("ground").tag = "Fire_WaterCollision";
        World.Make("mic", Vector3.zero, typeof(MicrophoneInput));
        Seq(World.Make("siren", Vector3.zero, typeof(SequencialObjectController), typeof(FireFighterSiren)), "normal", "siren");

        // The water: an aim point, a wet spot at the arc's end, the arc; a handle that drags the aim and turns the water on
        // while held (TSDragableOther + TSMessage wired in the inspector).
        var aim = C<TSElement>("aim", Vector3.zero);
        // The wet spot starts far off screen; WaterArchRenderer uses it as the arc's end point
        // (ePosObj), with a radius-2 trigger.
        var wet = C<CircleCollider2D>("wet", new Vector3(-2000, -2000, 0));
        wet.gameObject.AddComponent<FireFighterHoseWater>();
        wet.isTrigger = true;
        wet.radius = 2;
        var wgo = World.Inactive("water", null, typeof(LineRenderer), typeof(WaterArchRenderer));
        wgo.GetComponent<LineRenderer>().materials = new[] { new Material((Shader)null), new Material((Shader)null) };
        water = wgo.GetComponent<WaterArchRenderer>();
        water.ePosObj = wet.transform;
        water.tPosObj = aim.transform;
        water.collidePtcl = C<ParticleSystem>("collide", Vector3.zero);
        water.splashPtcl = C<ParticleSystem>("splash", Vector3.zero);
        water.pos0obj = C<Transform>("pos0", Vector3.zero);
        water.pos1obj = C<Transform>("pos1", Vector3.zero);
        // One second of silent audio named "FireFighter/water"; the hose test expects it played
        // once while the water stays on.
        water.Set("waterSound", AudioClip.Create("FireFighter/water", 44100, 1, 44100, false));
        wgo.SetActive(true);
        handler = World.Inactive("waterHandler", null, typeof(BoxCollider2D), typeof(TSElement), typeof(TSDragableOther), typeof(TSMessage));
        handler.transform.position = new Vector3(-3, -4, 0);
        // Dragging the handle moves the aim point directly.
        handler.GetComponent<TSDragableOther>().Set("dragTarget", aim).Set("directTransform", true);
        // Touch begin turns the water on and touch end turns it off, through the listeners Msg
        // adds.
        handler.GetComponent<TSMessage>().dataList = new[] { Msg(TSEventType.TouchBegan, true), Msg(TSEventType.TouchEnd, false) };
        handler.SetActive(true);

        var engine = C<EaserMove>("engine", new Vector3(-4, -2, 0));
        var driver = World.Inactive("driver", engine.transform, typeof(SpriteRenderer), typeof(TSElement), typeof(TSScaleSnap), typeof(EaserScale), typeof(FireShapeDriving));
        // The driver's scale target is zero.
        driver.GetComponent<EaserScale>().tgtScale = Vector3.zero;
        driver.SetActive(true);
        var fgo = World.Inactive("fighter", null, typeof(Rigidbody2D), typeof(TSElement), typeof(TSPositionSnap), typeof(TSScaleSnap), typeof(TSScaleBegin),
            typeof(EaserMoveParabola), typeof(EaserRotate), typeof(EaserScale), typeof(SequencialObjectController), typeof(FireShapeFighting));
        fgo.transform.position = new Vector3(-6, -4, 0);
        // Zero gravity keeps the fighter in place until the scene moves it.
        fgo.GetComponent<Rigidbody2D>().gravityScale = 0;
        Seq(fgo, "normal", "joy");
        // Index 0 is the hand nozzle on the fighter and index 1 the ladder nozzle on the engine;
        // the ladder test relies on this order.
        var nozzles = new[] { Nozzle("hand", fgo.transform), Nozzle("ladderNozzle", engine.transform) };
        // Each nozzle's first child is its "tip", the point the water starts from.
        tips = nozzles.Select(n => n.transform.GetChild(0)).ToArray();
        // Scale snap and scale easer come from the hand nozzle only.
        fighter = fgo.GetComponent<FireShapeFighting>().Set("anotherShape", driver).Set("ladderTgt", C<Transform>("ladder", new Vector3(-4, 1, 0)))
            .Set("waterStartNull", tips.Select(t => t.gameObject).ToArray()).Set("nozzleList", nozzles).Set("waterArchRenderer", water)
            .Set("nozzleScaleSnap", nozzles[0].GetComponent<TSScaleSnap>()).Set("nozzleEaserScale", nozzles[0].GetComponent<EaserScale>())
            .Set("collideParticle", water.collidePtcl);
        fgo.SetActive(true);

        var sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
        // Both tires share one 100 by 100 sprite and get EaserRotate components below for the
        // manager to turn.
        var tires = new[] { "tireF", "tireR" }.Select(n => C<SpriteRenderer>(n, new Vector3(-4, -3, 0))).ToArray();
        foreach (var t in tires) t.sprite = sprite;

        var go = World.Inactive("FireFighterStateManager", null, typeof(FireFighterStateManager));
        sm = go.GetComponent<FireFighterStateManager>();
        sm.worldMoveTgt = C<EaserMove>("world", Vector3.zero);
        sm.tireEaseRot_F = tires[0].gameObject.AddComponent<EaserRotate>();
        sm.tireEaseRot_R = tires[1].gameObject.AddComponent<EaserRotate>();
        sm.engineMoveTgt = engine;
        sm.buildPosTgt = C<Transform>("buildPos", BuildPos);
        var rescuee = Rescuee();
        // Both normal buildings share one rescuee prefab; the surprise list holds one building.
        sm.buildPrefabArray = new[] { Building("house1", rescuee), Building("house2", rescuee) };
        sm.surpriseBuildPrefabArray = new[] { Building("surprise", rescuee) };
        sm.Set("shapeFighting", fighter).Set("shapeDriving", driver.GetComponent<FireShapeDriving>()).Set("waterHandler", handler).Set("waterArchRenderer", water);
        // Activated last, once every reference it uses is assigned.
        go.SetActive(true);
    }

    /// <summary>
    /// Makes the object and returns T if already present, otherwise adds it; for Transform the
    /// existing transform is returned.
    /// </summary>
    static T C<T>(string name, Vector3 pos) where T : Component { var go = World.Make(name, pos); return go.GetComponent<T>() ?? go.AddComponent<T>(); }

    static void Seq(GameObject go, params string[] names)
    {
        var soc = go.GetComponent<SequencialObjectController>();
        soc.awakeSeq = "";
        // Unlike the Farmer helper, each frame is made as a root object rather than as a child.
        soc.seqObjList = names.Select(n => new SequencialObject { name = n, objList = new[] { World.Make(n, Vector3.zero, typeof(SpriteRenderer)) } }).ToArray();
    }

    TSMessage.MessageData Msg(TSEventType type, bool on)
    {
        var d = new TSMessage.MessageData { eventType = type, messageEvent = new TSMessage.MessageEvent() };
        // The listener ignores its event argument and switches the water to the captured on value.
        d.messageEvent.AddListener(e => water.SetActiveWater(on));
        return d;
    }

    FireNozzleRotate Nozzle(string name, Transform parent)
    {
        var go = World.Inactive(name, parent, typeof(TSElement), typeof(TSScaleSnap), typeof(EaserScale), typeof(EaserRotate), typeof(FireNozzleRotate));
        // Sits at local (1, 0.5) on its parent and turns with the shared water arc.
        go.transform.localPosition = new Vector3(1, 0.5f, 0);
        go.GetComponent<FireNozzleRotate>().wl = water;
        World.Inactive("tip", go.transform).SetActive(true);
        go.SetActive(true);
        return go.GetComponent<FireNozzleRotate>();
    }

    static GameObject Rescuee()
    {
        var go = World.Inactive("rescuee", null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(CircleCollider2D), typeof(Rigidbody2D),
            typeof(TSElement), typeof(TSPositionSnap), typeof(TSDragable), typeof(Animator), typeof(FireRescueeSprite));
        // Zero gravity in the prefab; the first test expects gravity above 5 once the person is
        // dragged free and let go.
        go.GetComponent<Rigidbody2D>().gravityScale = 0;
        // The box goes in as colHalf and the circle as colFull.
        go.GetComponent<FireRescueeSprite>().Set("colHalf", go.GetComponent<BoxCollider2D>()).Set("colFull", go.GetComponent<CircleCollider2D>());
        return EngineHost.MakePrefab(go);
    }

    /// <summary>Three flames (one gives way to the rescuee) round a small wall that stops the water.</summary>
    static GameObject Building(string name, GameObject rescuee)
    {
        var b = World.Inactive(name, null, typeof(FireBuildBehaviour), typeof(ParallaxMove));
        var wall = World.Inactive("wall", b.transform, typeof(BoxCollider2D));
        wall.tag = "Fire_WaterCollision";
        // The wall lies at local z = 1, behind the flames.
        wall.transform.localPosition = new Vector3(0, 0, 1);
        wall.SetActive(true);
        // Flames left, above and right of the centre, 0.8 away, each a radius-0.4 trigger with a
        // steam particle child.
        foreach (var p in new[] { new Vector3(-0.8f, 0, 0), new Vector3(0, 0.8f, 0), new Vector3(0.8f, 0, 0) })
        {
            var f = World.Inactive("flame", b.transform, typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(Animator), typeof(FireFlameBehaviour));
            f.transform.localPosition = p;
            f.GetComponent<CircleCollider2D>().isTrigger = true;
            f.GetComponent<CircleCollider2D>().radius = 0.4f;
            f.GetComponent<Rigidbody2D>().gravityScale = 0;
            World.Inactive("steam", f.transform, typeof(ParticleSystem)).SetActive(true);
            f.SetActive(true);
        }
        b.GetComponent<FireBuildBehaviour>().rescueePrefabArray = new[] { rescuee };
        return EngineHost.MakePrefab(b);
    }

    /// <summary>Frames with the microphone fed at a level (loudness = 100 × level).</summary>
    static void Blow(float level, int frames)
    {
        // Each frame gets a fresh buffer of 735 identical samples before the step.
        for (int i = 0; i < frames; i++) { EngineHost.FeedMicrophone(Enumerable.Repeat(level, 735).ToArray()); EngineHost.Step(); }
    }

    static int Played(string clip) { return EngineHost.PlayedSounds.Count(s => s == clip); }
    /// <summary>
    /// Fails if any logged line starts with "Exception".
    /// </summary>
    static void NoExceptions() { Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Exception")); }
    /// <summary>
    /// Waits up to 400 frames for PLAY and returns the building in play.
    /// </summary>
    FireBuildBehaviour ToPlay() { Assert.True(World.StepUntil(() => sm.state == S.PLAY, 400)); return sm.curBuildObject; }

    [Fact]
    public void BlowingAndPullingThePersonOutEndTheFireThenTheEngineDrivesToTheNextBuilding()
    {
        var building = ToPlay();
        Assert.Equal(BuildPos.x, building.transform.position.x, 1);
        Assert.True(handler.activeSelf);
        var flames = building.GetComponentsInChildren<FireFlameBehaviour>();
        // Two flames remain because one spot holds the rescuee.
        Assert.Equal(2, flames.Length);

        var rescuee = building.GetComponentInChildren<FireRescueeSprite>();
        var at = rescuee.transform.position;
        // Drags the person 2 units down, which frees them.
        EngineHost.Drag(at, at + Vector3.down * 2);
        Assert.False(rescuee.isRemain);
        EngineHost.Step();
        Assert.True(rescuee.GetComponent<Rigidbody2D>().gravityScale > 5, "let go, the person falls from the base gravity on");
        // Freeing the person alone does not end the round.
        Assert.Equal(S.PLAY, sm.state);

        var before = flames.Select(f => f.Get<float>("baseScale")).ToArray();
        Blow(0.2f, 15);
        // Fifteen frames of blowing at 0.2 shrink every flame's baseScale.
        Assert.All(flames.Zip(before, (f, b) => f.Get<float>("baseScale") < b), Assert.True);
        // Keeps blowing one frame at a time, at most 120 frames, until the state leaves PLAY.
        for (int i = 0; i < 120 && sm.state == S.PLAY; i++) Blow(0.2f, 1);
        Blow(0, 1);
        Assert.Equal(S.RESULT, sm.state);
        Assert.All(flames, f => Assert.False(f));
        // One syoka per flame, so two.
        Assert.Equal(2, Played("FireFighter/syoka"));

        EngineHost.Step(30);
        Assert.Equal(1, Played("_Common/fanfareA"));
        Assert.Equal("joy", fighter.GetComponent<SequencialObjectController>().seqObjName);
        Assert.True(World.StepUntil(() => sm.state == S.MOVE, 200));
        EngineHost.Step();
        // The siren plays once, one frame after MOVE begins.
        Assert.Equal(1, Played("FireFighter/siren"));
        Assert.True(World.StepUntil(() => sm.state == S.SETTING, 400));
        // The old building is destroyed by SETTING and the new one stands at BuildPos.
        Assert.False(building);
        Assert.Equal(BuildPos.x, sm.curBuildObject.transform.position.x, 1);
        // ToPlay returns the same building that SETTING brought.
        Assert.Same(sm.curBuildObject, ToPlay());
        NoExceptions();
    }

    [Fact]
    public void HoseHeldOnTheBuildingPutsOutTheFlamesAndBlastsThePersonFree()
    {
        var building = ToPlay();
        var rescuee = building.GetComponentInChildren<FireRescueeSprite>();
        var from = handler.transform.position;
        EngineHost.PressAt(0, from);
        EngineHost.Step();
        // The water is on after the first pressed frame.
        Assert.True(water.isActive);
        // Frame i moves the pointer to from + (BuildPos − from)·i/10; from (-3, -4), frame 5 is at
        // (0, -2) and frame 10 on the building.
        for (int i = 1; i <= 10; i++) { EngineHost.MoveTo(0, from + (BuildPos - from) * (i / 10f)); EngineHost.Step(); }
        Assert.True(World.StepUntil(() => sm.state == S.RESULT, 300));
        Assert.False(rescuee.isRemain);
        // One of three rescuee voice clips is played.
        Assert.Contains(EngineHost.PlayedSounds, s => new[] { "uwa", "pupepope", "tsumeta" }.Any(v => s == "FireFighter/_NA/_rescuee/" + v));
        Assert.Equal(2, Played("FireFighter/syoka"));
        Assert.Equal(1, Played("FireFighter/water"));
        EngineHost.Step();
        // One frame after RESULT the water is off although the pointer is still down.
        Assert.False(water.isActive, "RESULT turns the water off");
        EngineHost.ReleasePointer(0);
        EngineHost.Step();
        NoExceptions();
    }

    [Fact]
    public void ConfettiFallsAndBurstsOnTheGround()
    {
        var go = World.Make("confetti", new Vector3(0, -3, 0), typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(ParticleSystem));
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        // A long lifetime so the confetti cannot vanish before it lands.
        go.AddComponent<FireCakeConfettiParticle>().baseLifeLength = 1000;
        EngineHost.Step(10);
        // It starts at y = -3 and must be lower and still visible after 10 frames.
        Assert.True(go.transform.position.y < -3 && go.GetComponent<SpriteRenderer>().enabled, "it falls first");
        Assert.True(World.StepUntil(() => !go.GetComponent<SpriteRenderer>().enabled, 120), "and lands on the ground");
        // On landing the sprite is hidden, the body stops and the particles play.
        Assert.Equal(Vector2.zero, go.GetComponent<Rigidbody2D>().velocity);
        Assert.True(go.GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void NormalBuildingsComeInTurnAndASurpriseAtMostTenApart()
    {
        EngineHost.Step();
        // Forty buildings made straight through the manager's MakeBuilding with false, keeping
        // each name.
        var names = Enumerable.Range(0, 40).Select(i => ((FireBuildBehaviour)sm.Call("MakeBuilding", false)).name).ToList();
        var normals = names.Where(n => !n.StartsWith("surprise")).ToList();
        // Normal buildings alternate starting with house2.
        Assert.All(normals.Select((n, i) => n == (i % 2 == 0 ? "house2(Clone)" : "house1(Clone)")), Assert.True); // house1 came at BEGIN
        Assert.Contains(names, n => n.StartsWith("surprise"));
        Assert.DoesNotContain(string.Join(",", names.Select(n => n[0])), new string('h', 11));
    }

    [Fact]
    public void OnTheLadderTheWaterComesFromTheEngineFiveTimesStrongerAndAMissFalls()
    {
        ToPlay();
        // The fighter's resting y, which it must return to after a fall.
        var y = fighter.Get<Vector3>("defPos").y;
        fighter.transform.position = new Vector3(-4, 0, 0);
        // At the ladder spot the water comes from the ladder tip with power 0.1.
        fighter.RideCheck(); // TSMessage on release
        Assert.Same(tips[1], water.sPosObj);
        Assert.Equal(0.1f, sm.nowWaterPower);
        // Off the engine it comes from the hand tip with power 0.02, a fifth as strong.
        fighter.TouchBeganOffEngine(); // TSMessage on press
        Assert.Same(tips[0], water.sPosObj);
        Assert.Equal(0.02f, sm.nowWaterPower);
        // Released away from the ladder, the fighter falls back within 120 frames and the power
        // stays at the hand's 0.02.
        fighter.transform.position = new Vector3(2, 3, 0);
        fighter.RideCheck();
        Assert.True(World.StepUntil(() => fighter.transform.position.y == y, 120), "falls back to the ground");
        Assert.Equal(0.02f, sm.nowWaterPower);
    }
}
