/*
 * Exercises the cake-topping game end to end. The constructor builds the whole scene by hand: a
 * zooming root, the change, finish and shape buttons, a price text, two cake prefabs and two
 * topping prefab lists. PatissierMain is activated last, so every reference it needs is already
 * set. The game is then driven only through simulated taps, drags and frame steps, and the tests
 * assert on PatissierMain's state and the objects it spawns. Each test first calls ToTopping, so
 * its taps land once the cake is in place and the zoom has stopped.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>G15 Patissier: top the cake by taps and drags, change toppings, finish, and a new cake comes.</summary>
public class PatissierTests
{
    PatissierMain main;
    PatissierObjectRoot root;
    TextMesh price;
    /// <summary>
    /// Kept so tests can tell which prefab list the current topping came from.
    /// </summary>
    List<PatissierToppingItem> plain, surprise;
    /// <summary>
    /// Tests tap these exact points, so the hit lands on the change and finish buttons' colliders.
    /// </summary>
    static readonly Vector3 ChangeAt = new Vector3(-7, 3, 0), FinishAt = new Vector3(7, 3, 0);

    public PatissierTests()
    {
        // Starts from an empty scene; xUnit makes a fresh instance per test, so each test builds
        // its own copy of everything below.
        World.Reset();
        World.Camera2D();
        GameObject.Find("backdrop").AddComponent<SpriteRenderer>().sortingOrder = -1000; // the background picture
        World.Audio();
        // Seed 15 makes the topping order and the surprise draws repeat from run to run.
        Random.InitState(15);
        // ToTopping waits on this root's mover, and the first test expects its scale back at one
        // after finishing.
        root = World.Make("objRoot", Vector3.zero, typeof(EaserMove), typeof(EaserScale), typeof(PatissierObjectRoot)).GetComponent<PatissierObjectRoot>();
        var change = Button("change", ChangeAt, typeof(SpriteRenderer), typeof(PatissierChangeButton));
        // The finish button gets a narration clip and two pose children; Poses makes the first
        // pose the default.
        var finish = Button("finish", FinishAt, typeof(ActiveObjectSelector), typeof(TSScaleSnap), typeof(PatissierFinishButton));
        finish.GetComponent<PatissierFinishButton>().Set("finishNA", new[] { Clip("finishNA") });
        Poses(finish, 2);
        var shape = Button("shape", new Vector3(-7, -3, 0), typeof(ActiveObjectSelector), typeof(CallMethodAfterManageSE), typeof(PatissierShape));
        shape.GetComponent<PatissierShape>().Set("hintNA", new[] { Clip("hintNA") });
        Poses(shape, 3);
        // The buttons are configured while inactive and switched on together only here.
        foreach (var b in new[] { change, finish, shape }) b.SetActive(true);
        price = World.Make("price", new Vector3(0, 4, 0), typeof(TextMesh), typeof(PatissierPriceViewer)).GetComponent<TextMesh>();

        // Each cake gets a 6 by 4 collider, so taps along y -2.5 between x -1 and 1 fall inside it
        // once the cake sits at (0, -2.5).
        var cakes = new[] { "cakeA", "cakeB" }.Select(n =>
        {
            var c = World.Inactive(n, null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(PatissierCake));
            c.GetComponent<SpriteRenderer>().sortingOrder = -1; // drawn behind the toppings
            c.GetComponent<BoxCollider2D>().size = new Vector2(6, 4);
            // Set returns the component, so the calls chain; the toppings child is created
            // inactive and activated on the next line.
            c.GetComponent<PatissierCake>().Set("_toppingRoot", World.Inactive("toppings", c.transform).transform).Set("toppingSE", Clip("topping"));
            c.transform.Find("toppings").gameObject.SetActive(true);
            return EngineHost.MakePrefab(c.GetComponent<PatissierCake>());
        }).ToList();
        // Prices are 100, 50 and 30 for the plain toppings and 7 and 3 for the surprise ones.
        plain = new List<PatissierToppingItem> { Topping("strawberry", 100), Topping("choco", 50), Topping("cherry", 30) };
        surprise = new List<PatissierToppingItem> { Topping("frog", 7), Topping("shoe", 3) };

        var go = World.Inactive("PatissierMain", null, typeof(PatissierMain));
        // ToList gives the main component its own list, so the test's plain list stays as built
        // for the comparisons in the change-button test.
        main = go.GetComponent<PatissierMain>().Set("cakePrefabs", cakes).Set("_toppingItemPrefabList", plain.ToList())
            .Set("_toppingItemPrefabListSurprise", surprise).Set("finishSE", new[] { Clip("finish") });
        go.SetActive(true);
    }

    /// <summary>
    /// Loads from the "Patissier/" folder; the sound assertions compare against these same path
    /// strings.
    /// </summary>
    static AudioClip Clip(string name) { return Resources.Load<AudioClip>("Patissier/" + name); }

    /// <summary>
    /// Every button gets a BoxCollider2D first so taps at its position hit it, and it is returned
    /// inactive so the caller can configure it.
    /// </summary>
    static GameObject Button(string name, Vector3 at, params System.Type[] types)
    {
        var b = World.Inactive(name, null, new[] { typeof(BoxCollider2D) }.Concat(types).ToArray());
        b.transform.position = at;
        return b;
    }

    /// <summary>
    /// For example, Poses(shape, 3) adds children pose0 to pose2 and makes pose0 the default.
    /// </summary>
    static void Poses(GameObject go, int n)
    {
        go.GetComponent<ActiveObjectSelector>().objArray = Enumerable.Range(0, n).Select(i => World.Inactive("pose" + i, go.transform, typeof(SpriteRenderer))).ToArray();
        go.GetComponent<ActiveObjectSelector>().defaultObj = go.GetComponent<ActiveObjectSelector>().objArray[0];
    }

    /// <summary>
    /// The image child sits 0.3 above the pivot, and the sorting list starts empty.
    /// </summary>
    static PatissierToppingItem Topping(string name, int yen)
    {
        var t = World.Inactive(name, null, typeof(PolygonCollider2D), typeof(Animator), typeof(TSScaleSnap), typeof(PatissierToppingItem));
        var image = World.Inactive("image", t.transform, typeof(SpriteRenderer));
        image.transform.localPosition = new Vector3(0, 0.3f, 0);
        image.SetActive(true);
        return EngineHost.MakePrefab(t.GetComponent<PatissierToppingItem>().Set("_price", yen)
            .Set("_spSortingList", new List<SpriteRenderer>()).Set("_spPaletteImage", image.GetComponent<SpriteRenderer>()));
    }

    /// <summary>
    /// The drag test expects exactly the 200 kept items here; the first test expects none once the
    /// cake is cleared.
    /// </summary>
    PatissierToppingItem[] Toppings { get { return Object.FindObjectsOfType<PatissierToppingItem>(); } }

    /// <summary>
    /// Allows up to 120 frames to reach TOPPING, then 90 more for the root's move to stop.
    /// </summary>
    void ToTopping()
    {
        Assert.True(World.StepUntil(() => main.state == PatissierMain.SceneState.TOPPING, 120));
        Assert.True(World.StepUntil(() => !root.eMove.isMoving, 90), "zoomed in on the cake");
    }

    [Fact]
    public void ThreeTapsTopTheCakeFinishGivesTheResultAndANewCakeFollows()
    {
        ToTopping();
        var cake = main.curCake;
        Assert.Equal(new Vector3(0, -2.5f, 0), cake.transform.position);
        int yen = main.curToppingItem.price;
        // Each tap adds one topping at the current price; with the 50 topping the total would read
        // 150.
        foreach (var x in new[] { -1f, 0f, 1f }) EngineHost.Tap(new Vector3(x, -2.5f, 0));
        Assert.Equal(3, cake.toppingRoot.childCount);
        Assert.Equal(3 * yen, main.totalPrice);
        // The price text only shows the new total after a frame has run.
        EngineHost.Step();
        Assert.Equal((3 * yen).ToString(), price.text);
        Assert.Equal(3, EngineHost.PlayedSounds.Count(s => s == "Patissier/topping"));

        EngineHost.Tap(FinishAt);
        Assert.Equal(PatissierMain.SceneState.RESULT, main.state);
        Assert.Contains("Patissier/finish", EngineHost.PlayedSounds);
        // 1.1 s is enough for the zoom-out to return the root to unit scale.
        EngineHost.StepSeconds(1.1f);
        Assert.Equal(Vector3.one, root.transform.localScale);
        var top = cake.toppingRoot.GetChild(0);
        EngineHost.Tap(top.position);
        Assert.True(top.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("anim"), "a topping answers a tap in RESULT");

        // One extra step lets the cleared cake's destruction take effect, so the cake reference
        // then compares as false.
        Assert.True(World.StepUntil(() => main.state == PatissierMain.SceneState.SETTING, 150));
        EngineHost.Step();
        Assert.False(cake, "the finished cake is cleared");
        Assert.Empty(Toppings);
        Assert.Equal("0", price.text);
        ToTopping();
        Assert.True(main.curCake);
        EngineHost.Tap(new Vector3(0, -2.5f, 0));
        Assert.Equal(main.curToppingItem.price, main.totalPrice);
        // Fails if any exception was logged anywhere in the full topping, finish and new-cake
        // cycle.
        Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void TheChangeButtonStepsThroughTheToppingsAndSometimesOffersASurprise()
    {
        ToTopping();
        var first = main.curToppingItem;
        var seen = new List<PatissierToppingItem>();
        // Taps change up to 100 times and stops as soon as the current topping belongs to the
        // surprise list.
        for (int i = 0; i < 100 && !surprise.Contains(main.curToppingItem); i++)
        {
            EngineHost.Tap(ChangeAt);
            seen.Add(main.curToppingItem);
        }
        Assert.Contains(main.curToppingItem, surprise);
        Assert.True(seen.Count > 3, "surprises are rare");
        // The first tap already moves away from the starting topping.
        Assert.NotEqual(first, seen[0]);
        // The first three picks are all different, so the button walks through every plain
        // topping.
        Assert.Equal(plain.Count, seen.Take(plain.Count).Distinct().Count());

        EngineHost.Tap(new Vector3(0, -2.5f, 0));
        // Placed copies carry Unity's "(Clone)" suffix on the prefab's name.
        Assert.Equal(main.curToppingItem.name + "(Clone)", main.curCake.toppingRoot.GetChild(0).name);
        Assert.Equal(main.curToppingItem.price, main.totalPrice);
    }

    [Fact]
    public void ToppingsHigherUpAreSmallerAndDrawnBehind()
    {
        ToTopping();
        // y -1.5 lies higher on the cake than -3.5, so the first child is the higher topping.
        EngineHost.Tap(new Vector3(0, -1.5f, 0));
        EngineHost.Tap(new Vector3(0, -3.5f, 0));
        // 60 frames let TSScaleSnap settle each item at its target scale.
        EngineHost.Step(60);
        var items = main.curCake.toppingRoot.Cast<Transform>().ToArray();
        Assert.True(items[0].localScale.x < items[1].localScale.x);
        Assert.Equal(items[1].GetComponent<TSScaleSnap>().tgtScale, items[1].localScale.x);
        Assert.True(items[0].GetComponentInChildren<SpriteRenderer>().sortingOrder < items[1].GetComponentInChildren<SpriteRenderer>().sortingOrder);
    }

    [Fact]
    public void ADragLaysToppingsAlongTheWayAndKeepsTheLatest200()
    {
        ToTopping();
        int yen = main.curToppingItem.price;
        // Press at x -1.5; odd moves go to x 0 and even ones back to -1.5, one step each, 201
        // moves in all.
        EngineHost.PressAt(0, new Vector3(-1.5f, -2.5f, 0));
        EngineHost.Step();
        for (int i = 1; i <= 201; i++) { EngineHost.MoveTo(0, new Vector3(i % 2 == 0 ? -1.5f : 0, -2.5f, 0)); EngineHost.Step(); }
        EngineHost.ReleasePointer(0);
        EngineHost.Step(2);
        // The total counts 202 prices: one for the press point and one for each of the 201 moves.
        Assert.Equal(202 * yen, main.totalPrice);
        // Only 200 remain as children and in the scene, so the oldest two are removed while their
        // prices stay in the total.
        Assert.Equal(200, main.curCake.toppingRoot.childCount);
        Assert.Equal(200, Toppings.Length);
    }
}
