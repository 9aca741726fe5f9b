/*
 * Runs the racing scene through countdown, race, goal and the move to the next race. Build creates
 * a player, a drag strip, three generators and the RacerStateManager, and its lane arguments
 * decide which spawns cross the player's row at y 0. Tests advance by frames and read the
 * manager's state and speeds, the player's position and body, the rival machines in the scene and
 * the clip names played. ToRun waits for SETTING and then 240 frames before checking that the race
 * is under way; the first test times that countdown to the frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>G18 Racer: countdown, the race with lane drags, items, jumps and rivals, the goal, the next race.</summary>
public class RacerTests
{
    RacerStateManager sm;
    TSRacerPlayer player;
    Transform track, body;
    static readonly Vector3 PlayerPos = new Vector3(-4, 0, 0), DragPos = new Vector3(3, -3, 0);
    /// <summary>
    /// The top race speed, reused in the assertions on speed and spawn gaps.
    /// </summary>
    const float Max = 0.5f;

    /// <summary>
    /// Each test calls Build itself, with its own lanes.
    /// </summary>
    public RacerTests() { World.Reset(); Random.InitState(18); }

    static GameObject Sprite(string name, Transform parent) { var go = World.Inactive(name, parent, typeof(SpriteRenderer)); go.SetActive(true); return go; }

    /// <summary>
    /// Items and jump boxes are triggers, while rivals are solid so a crash registers; the object
    /// is returned inactive.
    /// </summary>
    static GameObject Prefab(string name, System.Type kind, bool trigger)
    {
        var go = World.Inactive(name, null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(ParallaxMove), kind);
        go.GetComponent<BoxCollider2D>().isTrigger = trigger;
        return go;
    }

    /// <summary>
    /// Its ParallaxMove is switched off, and each rival carries one tire sprite.
    /// </summary>
    static GameObject Rival(string name)
    {
        var go = Prefab(name, typeof(RacerMachineBehaviour), false);
        go.GetComponent<ParallaxMove>().enabled = false;
        var m = go.GetComponent<RacerMachineBehaviour>();
        m.isRivalMachine = true;
        m.tires = new[] { Sprite("tire", go.transform) };
        return EngineHost.MakePrefab(go);
    }

    /// <summary>
    /// One prefab and one spawn point at x 10 in the given lane, with the interval base set before
    /// activation.
    /// </summary>
    RacerItemGenerator Generator(string name, GameObject item, float laneY, float interval)
    {
        var g = World.Inactive(name, null, typeof(RacerItemGenerator)).GetComponent<RacerItemGenerator>();
        g.items = new[] { EngineHost.MakePrefab(item) };
        g.genPoints = new[] { new Vector3(10, laneY, 0) };
        g.Set("genItemIntervalBase", interval).gameObject.SetActive(true);
        return g;
    }

    /// <summary>The scene; each generator spawns in one lane (the player drives at y 0).</summary>
    void Build(float itemLane = 2.5f, float rivalLane = -2.5f, float jumpLane = 2.5f, float raceLength = 100)
    {
        World.Camera2D();
        World.Audio();
        track = World.Make("raceMoveTgt", Vector3.zero, typeof(EaserMove)).transform;

        var p = World.Inactive("player", null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(ParallaxMove),
            typeof(SequencialObjectController), typeof(RacerMachineBehaviour), typeof(TSRacerPlayer));
        p.transform.position = PlayerPos;
        var rb = p.GetComponent<Rigidbody2D>();
        // Zero gravity and drag 10 keep the player from drifting, so it stays where drags put it.
        rb.gravityScale = 0; rb.drag = 10;
        p.GetComponent<ParallaxMove>().moveTgt = track;
        var soc = p.GetComponent<SequencialObjectController>();
        soc.controllBySetActive = true;
        // Five vehicle entries; the crash test expects the player to leave NORMAL.
        soc.seqObjList = new[] { "NORMAL", "RUN", "BICYCLE", "ROCKET", "SHINKANSEN" }
            .Select(n => new SequencialObject { name = n, loopable = true, objList = new[] { World.Inactive(n, p.transform) } }).ToArray();
        // The body child carries the jump ease, and the items test measures its local y as lift.
        body = World.Inactive("body", p.transform, typeof(EaserMoveLocal)).transform;
        body.GetComponent<EaserMoveLocal>()._ease = EaserEase.RacerJump;
        body.gameObject.SetActive(true);
        p.GetComponent<RacerMachineBehaviour>().tires = new[] { Sprite("tire", p.transform) };
        var bomb = EngineHost.MakePrefab(World.Inactive("bomb"));
        player = p.GetComponent<TSRacerPlayer>().Set("bombPrefab", bomb).Set("shadow", Sprite("shadow", p.transform));
        p.SetActive(true);

        // A 17 by 3 strip along y -3; with horizontal moves off, a drag only steers the player up
        // or down.
        var drag = World.Inactive("dragArea", null, typeof(BoxCollider2D), typeof(TSDragableOther));
        drag.transform.position = new Vector3(0, -3, 0);
        drag.GetComponent<BoxCollider2D>().size = new Vector2(17, 3);
        var dragArea = drag.GetComponent<TSDragableOther>().Set("moveHorizontal", false);
        dragArea.dragTarget = player;
        drag.SetActive(true);

        // Spawn intervals are 10 for items, 20 for rivals and 30 for jump boxes; picking up an
        // item scales speed by 1.5.
        var itemGen = Generator("itemGen", Prefab("item", typeof(RacerItemBehaviour), true), itemLane, 10);
        itemGen.items[0].GetComponent<RacerItemBehaviour>().speedEffect = 1.5f;
        var rivalGen = Generator("rivalGen", Rival("rivalX"), rivalLane, 20);
        var jumpGen = Generator("jumpGen", Prefab("jump", typeof(RacerJumpBox), true), jumpLane, 30);

        var m = World.Inactive("RacerStateManager", null, typeof(RacerStateManager));
        sm = m.GetComponent<RacerStateManager>();
        sm.raceMoveTgt = track; sm.raceSpeedAccRate = 0.01f; sm.raceSpeedMax = Max;
        // intervalLength 30 is the distance the track moves between NEXT and SETTING in the first
        // test.
        sm.raceLength = raceLength; sm.intervalLength = 30; sm.lamp = World.Make("lamp", new Vector3(0, 4, 0), typeof(SpriteRenderer), typeof(RacerLampBehaviour)).GetComponent<RacerLampBehaviour>();
        // Rival targets sit at x -4, y 1.5 and -1.5; the first test finds one rival settled at the
        // top one.
        sm.Set("dragArea", dragArea).Set("itemGen", itemGen).Set("rivalGen", rivalGen).Set("jumpGen", jumpGen)
          .Set("rivalMachines", new[] { Rival("rival0"), Rival("rival1"), Rival("rival2") })
          .Set("rivalTgtTop", World.Make("rivalTop", new Vector3(-4, 1.5f, 0)).transform)
          .Set("rivalTgtBottom", World.Make("rivalBottom", new Vector3(-4, -1.5f, 0)).transform);
        m.SetActive(true);
    }

    int Played(string n) { return EngineHost.PlayedSounds.Count(s => s == n); }
    RacerMachineBehaviour[] Rivals() { return Object.FindObjectsOfType<RacerMachineBehaviour>().Where(r => r.isRivalMachine).ToArray(); }

    void ToRun()
    {
        // Allows 5 frames to reach SETTING, then the 240-frame countdown.
        Assert.True(World.StepUntil(() => sm.state == RacerStateManager.SceneState.SETTING, 5));
        EngineHost.Step(240);
        Assert.Equal(RacerStateManager.SceneState.RUN, sm.state);
    }

    [Fact]
    public void RaceCountsDownRunsToTheGoalAndTheNextRaceIsSetUp()
    {
        Build();
        Assert.True(World.StepUntil(() => sm.state == RacerStateManager.SceneState.SETTING, 5));
        // After 239 frames it is still READY with the lamp on and three start sounds; the 240th
        // frame starts RUN.
        EngineHost.Step(239);
        Assert.Equal(RacerStateManager.SceneState.READY, sm.state);
        Assert.True(sm.lamp.GetComponent<Renderer>().enabled);
        Assert.Equal(3, Played("Racer/start_pu"));
        EngineHost.Step();
        Assert.Equal(RacerStateManager.SceneState.RUN, sm.state);
        Assert.Equal(1, Played("Racer/start_po-n"));

        EngineHost.Step(60);
        // After 60 frames the track has moved below x -5 while the player stays at x -4.
        Assert.True(track.position.x < -5, "the track scrolls");
        Assert.Equal(PlayerPos.x, player.transform.position.x, 3);
        EngineHost.PressAt(0, DragPos);
        EngineHost.Step();
        // Dragging from (3, -3) up to y 1 brings the player to y 1 within 20 frames.
        EngineHost.MoveTo(0, new Vector3(DragPos.x, 1, 0));
        EngineHost.Step(20);
        Assert.Equal(1f, player.transform.position.y, 1);
        EngineHost.ReleasePointer(0);

        bool rivals = false;
        // rivals |= runs first on every frame, so the check passes only if some rival appeared
        // before GOAL was reached.
        Assert.True(World.StepUntil(() => (rivals |= Rivals().Any()) && sm.state == RacerStateManager.SceneState.GOAL, 400));
        Assert.True(Object.FindObjectsOfType<RacerItemBehaviour>().Any() && Object.FindObjectsOfType<RacerJumpBox>().Any(), "the generators spawn");
        Assert.Equal(1, Played("Racer/cheer"));
        Assert.True(player.isGoal);
        Assert.False(player.GetComponent<TSElement>().enabled);

        var racing = new HashSet<RacerMachineBehaviour>(Rivals());
        Assert.True(World.StepUntil(() => sm.state == RacerStateManager.SceneState.NEXT, 125));
        float trackX = track.position.x;
        EngineHost.Step(2);
        // Two steps after NEXT, exactly two new rival machines exist.
        Assert.Equal(2, Rivals().Count(r => !racing.Contains(r)));
        Assert.True(World.StepUntil(() => sm.state == RacerStateManager.SceneState.SETTING, 100));
        // The track moves exactly 30 from NEXT to SETTING, and the player returns to x -4.
        Assert.Equal(trackX - 30, track.position.x, 2);
        Assert.Equal(PlayerPos.x, player.transform.position.x, 1);
        Assert.Contains(Rivals(), r => Vector3.Distance(r.transform.position, new Vector3(-4, 1.5f, 0)) < 0.1f);

        // 241 frames covers the step into SETTING plus the 240-frame countdown.
        EngineHost.Step(241);
        Assert.Equal(RacerStateManager.SceneState.RUN, sm.state);
    }

    [Fact]
    public void CrashIntoARivalChangesTheVehicle()
    {
        // Rivals spawn in the player's row, so one collides.
        Build(rivalLane: 0);
        ToRun();
        Assert.True(World.StepUntil(() => Played("_Common/explosion") > 0, 400));
        Assert.NotEqual("NORMAL", player.GetComponent<SequencialObjectController>().seqObjName);
        // The crash leaves the speed cap away from 0.5 and a bomb copy in the scene.
        Assert.NotEqual(Max, sm.curSpeedMax);
        Assert.Contains(Object.FindObjectsOfType<GameObject>(), g => g.name == "bomb(Clone)");
    }

    [Fact]
    public void ItemsScaleTheSpeedAndJumpBoxesLiftThePlayer()
    {
        Build(itemLane: 0, jumpLane: 0);
        ToRun();
        float before = 0, lift = 0;
        bool picked = false;
        // Speed is recorded before each step, so the frame the item sound first rises can compare
        // speeds; for example, 0.5 before becomes 0.75 after, checked to one decimal place.
        for (int i = 0; i < 400 && sm.state == RacerStateManager.SceneState.RUN; i++)
        {
            before = sm.raceSpeed;
            int items = Played("Racer/item_hirou_a");
            EngineHost.Step();
            lift = Mathf.Max(lift, body.localPosition.y);
            if (Played("Racer/item_hirou_a") > items && !picked) { picked = true; Assert.Equal(before * 1.5f, sm.raceSpeed, 1); }
        }
        Assert.True(picked);
        Assert.True(Played("Racer/jump") > 0);
        Assert.True(lift > 2, "the jump lifts the body");
        // 40 frames after the race loop the body is back at y 0 and the jump is over.
        EngineHost.Step(40);
        Assert.Equal(0f, body.localPosition.y, 3);
        Assert.False(player.isJumping);
    }

    [Fact]
    public void GeneratorsSpawnByRisingChanceAndRivalsDriftBackSlowly()
    {
        Build(raceLength: 200);
        ToRun();
        EngineHost.Step(100); // at top speed
        // Items already present are marked as seen, so only new spawns get timed.
        var seen = new HashSet<Object>(Object.FindObjectsOfType<RacerItemBehaviour>());
        var spawnAt = new List<float>();
        RacerMachineBehaviour rival = null;
        float rivalX = 0;
        int rivalFrames = 0;
        var old = new HashSet<RacerMachineBehaviour>(Rivals());
        while (sm.state == RacerStateManager.SceneState.RUN)
        {
            EngineHost.Step();
            // Logs the track x at each new item's first frame; the track moves toward negative x,
            // so earlier spawns have larger values.
            foreach (var it in Object.FindObjectsOfType<RacerItemBehaviour>()) if (seen.Add(it)) spawnAt.Add(track.position.x);
            // Takes the first rival not present at the start and, 10 frames later, expects it to
            // have drifted back between 0.5 and 1.5.
            if (rival == null && (rival = Rivals().FirstOrDefault(r => !old.Contains(r))) != null) rivalX = rival.transform.position.x;
            else if (rival != null && ++rivalFrames == 10) Assert.InRange(rivalX - rival.transform.position.x, 0.5f, 1.5f);
        }
        Assert.True(rivalFrames >= 10);
        // Each gap is earlier x minus later x, so it is positive.
        var gaps = spawnAt.Zip(spawnAt.Skip(1), (a, b) => a - b).ToList();
        Assert.True(gaps.Count >= 3);
        // With Max 0.5 the smallest gap must exceed 10.75.
        Assert.True(gaps.Min() > 10 + 1.5f * Max, "the first due call never spawns");
        // The largest and smallest gaps must differ by more than 1.
        Assert.True(gaps.Max() - gaps.Min() > 2 * Max, "gaps vary with the rising chance");
        // The last spawn comes at a track x above -180, within a race length of 200.
        Assert.True(spawnAt.Last() > -200 + 20, "nothing spawns in the last 20 units");
    }
}
