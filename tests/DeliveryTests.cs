/*
 * Builds a Delivery course and runs it through taps and key presses. The scene has a camera with
 * wiggle components, a 40x20 tap area, and an object root holding the obstacle and background
 * roots plus the courier shape with its baggage. DeliveryMain gets the goal, obstacle and
 * background templates as prefabs. Run is the driver: it waits for RUN and steps until the state
 * leaves RUN, pressing the tap area whenever an unstomped obstacle comes 1.5 to 2.2 units ahead.
 * Tests read the level and curDistance fields, the live obstacles, the shape's animator state and
 * sound counts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using State = DeliveryMain.SceneState;

/// <summary>G07 Delivery: the courier runs a built course, jumping obstacles on taps, into the goal.</summary>
public class DeliveryTests
{
    DeliveryMain main;
    DeliveryShape shape;
    /// <summary>
    /// (0, 3) lies inside the 40x20 tap area centred on the origin.
    /// </summary>
    readonly Vector3 tapPoint = new Vector3(0, 3, 0);

    public DeliveryTests()
    {
        World.Reset();
        Random.InitState(7);
        var cam = World.Camera2D();
        cam.gameObject.AddComponent<PosWiggler>();
        cam.gameObject.AddComponent<DeliveryFailCamWiggle>();
        World.Audio();
        World.Make("tapArea", Vector3.zero, typeof(BoxCollider2D), typeof(DeliveryTapArea)).GetComponent<BoxCollider2D>().size = new Vector2(40, 20);

        var root = World.Inactive("objectRoot", null, typeof(EaserScale), typeof(EaserMove), typeof(DeliveryObjectRoot));
        var obsRoot = Child("obsRoot", root);
        var bgRoot = Child("bgObjRoot", root);
        // The shape's collider is a trigger and its body is kinematic, so it meets obstacles and
        // the goal through trigger contacts and is not moved by physics.
        var shapeGo = Child("shape", root, typeof(Animator), typeof(EaserMoveLocal), typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(DeliveryShape));
        shapeGo.transform.localPosition = new Vector3(-4, 0, 0);
        shapeGo.GetComponent<BoxCollider2D>().isTrigger = true;
        shapeGo.GetComponent<Rigidbody2D>().isKinematic = true;
        shape = shapeGo.GetComponent<DeliveryShape>().Set("shapeAnim", shapeGo.GetComponent<Animator>()).Set("jumpSE", Clip("jump"));
        var thrown = World.Inactive("thrownBaggage", null, typeof(Rigidbody2D)).GetComponent<Rigidbody2D>();
        // The thrown copy is a separate Rigidbody2D prefab; the carried baggage is the
        // SpriteRenderer that the fail test checks.
        Child("baggage", shapeGo, typeof(SpriteRenderer), typeof(DeliveryBaggage)).GetComponent<DeliveryBaggage>()
            .Set("physicalBaggagePrefab", EngineHost.MakePrefab(thrown));
        root.SetActive(true);

        var obstacle = World.Inactive("obstacle", null, typeof(BoxCollider2D), typeof(ActiveObjectSelector), typeof(DeliveryObstacle));
        obstacle.transform.localPosition = new Vector3(0, 0.3f, 0);
        var aos = obstacle.GetComponent<ActiveObjectSelector>();
        // Index 0 is the normal look and index 1 the hit look that the tests read.
        aos.objArray = new[] { Child("normal", obstacle), Child("hit", obstacle) };
        aos.defaultObj = aos.objArray[0];
        var goal = World.Inactive("goal", null, typeof(BoxCollider2D), typeof(DeliveryGoal));
        // The goal's collider is 20 units tall, so the shape reaches it at any jump height.
        goal.GetComponent<BoxCollider2D>().size = new Vector2(1, 20);
        var bg = World.Inactive("tree", null, typeof(DeliveryBGObj));

        var mainGo = World.Inactive("main", null, typeof(DeliveryMain));
        main = mainGo.GetComponent<DeliveryMain>().Set("shape", shape)
            .Set("goalPrefabs", new List<GameObject> { EngineHost.MakePrefab(goal) })
            .Set("obstaclePrefabs", new List<GameObject> { EngineHost.MakePrefab(obstacle) })
            .Set("bgObjPrefabs", new List<GameObject> { EngineHost.MakePrefab(bg) }).Set("bgObjList", new List<DeliveryBGObj>())
            .Set("obsRoot", obsRoot.transform).Set("bgObjRoot", bgRoot.transform).Set("objectRoot", root.GetComponent<DeliveryObjectRoot>())
            .Set("successSE", Clip("successSE")).Set("failSE", Clip("failSE")).Set("startSE", Clip("startSE"))
            .Set("hintNA", Clips("hintNA")).Set("startNA", Clips("startNA")).Set("successNA", Clips("successNA")).Set("failNA", Clips("failNA"));
        mainGo.SetActive(true);
    }

    static GameObject Child(string name, GameObject parent, params System.Type[] types)
    {
        var go = World.Inactive(name, parent.transform, types);
        go.SetActive(true);
        return go;
    }
    static AudioClip Clip(string name) { return AudioClip.Create(name, 441, 1, 44100, false); }
    static AudioClip[] Clips(string name) { return new[] { Clip(name) }; }

    int Level { get { return main.Get<int>("level"); } }
    float Distance { get { return main.Get<float>("curDistance"); } }
    /// <summary>
    /// FindObjectsOfType returns only active objects, so the inactive obstacle template is not
    /// counted.
    /// </summary>
    static DeliveryObstacle[] Obstacles() { return Object.FindObjectsOfType<DeliveryObstacle>(); }
    int Played(string name) { return EngineHost.PlayedSounds.Count(s => s == name); }

    /// <summary>Waits for RUN, then runs until the state leaves RUN; with jumps, the tap area is held for half a
    /// second whenever an obstacle not yet passed comes within reach.</summary>
    void Run(bool jump)
    {
        Assert.True(World.StepUntil(() => main.state == State.RUN, 300), "the course starts running");
        // Counts down the frames left while the tap area is held.
        int hold = 0;
        // The 2000-frame cap ends the loop even if the state never leaves RUN.
        for (int i = 0; i < 2000 && main.state == State.RUN; i++)
        {
            float x = shape.transform.position.x;
            // Stomped obstacles (isFoot) are skipped, so one obstacle cannot cause a second hold
            // after it is trodden on.
            if (jump && hold == 0 && Obstacles().Any(o => !o.isFoot && o.transform.position.x - x > 1.5f && o.transform.position.x - x < 2.2f))
            {
                EngineHost.PressAt(0, tapPoint);
                // 30 frames at 60 fps is half a second of holding.
                hold = 30;
            }
            // The pre-decrement releases the pointer on the frame the count reaches zero.
            if (hold > 0 && --hold == 0) EngineHost.ReleasePointer(0);
            EngineHost.Step();
        }
        // Releases the pointer in case the run ended during a hold.
        EngineHost.ReleasePointer(0);
    }

    [Fact]
    public void ClearRunIntoTheGoalWinsTheRoundAndTheNextCourseBegins()
    {
        // After one frame the round is in BEGIN with the course already built and BGM_work
        // playing.
        EngineHost.Step();
        Assert.Equal(State.BEGIN, main.state);
        var firstCourse = Obstacles();
        Assert.NotEmpty(firstCourse);
        Assert.Contains("BGM_work", EngineHost.PlayedSounds);

        Run(jump: true);

        Assert.Equal(State.RESULT, main.state);
        Assert.True(main.isSuccess, "the goal was reached without a hit");
        // A clean run raises level 1 to 2 and distance 40 to 60.
        Assert.Equal(2, Level);
        Assert.Equal(60f, Distance);
        // The check needs at least one jump sound per obstacle of the first course.
        Assert.True(Played("jump") >= firstCourse.Length, "a jump per obstacle");
        Assert.Equal(1, Played("successSE"));
        Assert.True(World.StepUntil(() => shape.CheckAnimatorState("Goal"), 120), "the goal pose after the run-in");
        Assert.Equal(1, Played("successNA"));

        Assert.True(World.StepUntil(() => main.state == State.BEGIN, 200));
        // The next BEGIN destroys the old obstacles; Unity's bool conversion makes each destroyed
        // one false.
        Assert.All(firstCourse, o => Assert.False(o, "the old course is destroyed"));
        Assert.True(World.StepUntil(() => main.state == State.RUN, 150), "the next round runs");
        Assert.Equal(2, Level);
    }

    [Fact]
    public void SideHitFailsTheRoundThrowsTheBaggageAndRestartsTwoSecondsLater()
    {
        EngineHost.Step();
        Run(jump: false);

        Assert.Equal(State.RESULT, main.state);
        Assert.False(main.isSuccess);
        // Exactly one obstacle is marked as the one hit, and it switches to its hit look.
        var hit = Obstacles().Single(o => o.isTargetFailAnimation);
        Assert.Equal(1, hit.GetComponent<ActiveObjectSelector>().curObjIndex);
        Assert.False(shape.GetComponentInChildren<SpriteRenderer>().enabled, "the carried baggage is hidden");
        // The thrown baggage is found by its name prefix; clones start with the prefab's name.
        Assert.NotNull(Object.FindObjectsOfType<Rigidbody2D>().SingleOrDefault(b => b.name.StartsWith("thrownBaggage")));
        Assert.True(shape.CheckAnimatorState("Fail"));
        Assert.Equal(1, Played("failSE"));
        Assert.Equal(1, Level);
        Assert.Equal(40f, Distance);

        // RESULT lasts about two seconds: it is still RESULT at 1.9 s and BEGIN by 2.1 s.
        EngineHost.StepSeconds(1.9f);
        Assert.Equal(State.RESULT, main.state);
        EngineHost.StepSeconds(0.2f);
        Assert.Equal(State.BEGIN, main.state);
        Assert.True(shape.GetComponentInChildren<SpriteRenderer>().enabled, "the baggage is back");
    }

    [Fact]
    public void LevelAndDistanceDropAfterAHitButNotBelowTheStart()
    {
        EngineHost.Step();
        Run(jump: true);
        // The win lifts the level to 2; the first miss drops it back to 1 and 40, and the second
        // miss stays at that floor.
        World.StepUntil(() => main.state == State.BEGIN, 300);
        Run(jump: false);
        Assert.Equal(1, Level);
        Assert.Equal(40f, Distance);
        World.StepUntil(() => main.state == State.BEGIN, 300);
        Run(jump: false);
        Assert.Equal(1, Level);
        Assert.Equal(40f, Distance);
    }

    [Fact]
    public void OneAirJumpOnlyAndJumpsCountOnlyWhileRunning()
    {
        EngineHost.Step();
        // Space before RUN plays no jump sound.
        EngineHost.PressKey(KeyCode.Space);
        EngineHost.Step(2);
        Assert.Equal(0, Played("jump"));

        World.StepUntil(() => main.state == State.RUN, 300);
        // Three presses in a row give only two jumps, the ground jump and one air jump.
        for (int i = 0; i < 3; i++) { EngineHost.PressKey(KeyCode.Space); EngineHost.Step(2); }
        Assert.Equal(2, Played("jump"));
        Assert.True(shape.transform.localPosition.y > 0, "airborne");
        // Once the shape is back at y = 0, the next press jumps again.
        World.StepUntil(() => shape.transform.localPosition.y == 0, 200);
        EngineHost.PressKey(KeyCode.Space);
        EngineHost.Step();
        Assert.Equal(3, Played("jump"));
    }

    [Fact]
    public void LandingOnAnObstacleStompsItAndBouncesInsteadOfFailing()
    {
        World.StepUntil(() => main.state == State.RUN, 300);
        var first = Obstacles().OrderBy(o => o.transform.position.x).First();
        // A single short jump from under 2 units away comes down on the obstacle.
        Assert.True(World.StepUntil(() => first.transform.position.x - shape.transform.position.x < 2f, 600));
        EngineHost.PressKey(KeyCode.Space);
        Assert.True(World.StepUntil(() => first.isFoot, 60), "the short jump comes down on the obstacle");
        EngineHost.Step();
        Assert.Equal(State.RUN, main.state);
        // The second jump sound comes from the bounce off the stomped obstacle, which shows its
        // hit look.
        Assert.Equal(2, Played("jump"));
        Assert.Equal(1, first.GetComponent<ActiveObjectSelector>().curObjIndex);
        Assert.True(shape.transform.localPosition.y > 1, "bounced up again");
    }
}
