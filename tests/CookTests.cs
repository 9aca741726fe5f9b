/*
 * Builds a Cook scene by hand and checks how a round is graded. The scene holds the result text,
 * an 11-entry counter, the fire, pan, lid and shape, and dish and surprise-dish templates, all
 * wired into CookMain by field name and activated only at the end. Cook waits for SETTING, taps
 * the pan to enter COOKING and lets time pass; a later tap on the lid ends the round. Outcomes are
 * read from the result text, the difficulty field, selector indices and how often each sound name
 * has played. The private constructor lets one test build a second scene with its own difficulty
 * and surprise rate.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>G06 Cook: set the flame, close the lid on the pan, open it when the hidden count reaches zero.</summary>
public class CookTests
{
    readonly CookMain main;
    readonly CookResultText resultText;
    readonly ActiveObjectSelector counter, shapePoses;
    readonly Transform panRoot;
    /// <summary>
    /// These points are used both to place the touchables and as tap targets, so each tap lands
    /// inside the matching 2x2 collider.
    /// </summary>
    static readonly Vector3 FirePos = new Vector3(-4, -3, 0), PanPos = new Vector3(0, -3, 0), LidPos = new Vector3(0, 0, 0);

    /// <summary>
    /// The clip is named after its argument so that Played can count it by name; 4410 mono samples
    /// at 44100 Hz last a tenth of a second.
    /// </summary>
    static AudioClip Clip(string name) { return AudioClip.Create(name, 4410, 1, 44100, false); }
    static AudioClip[] Clips(string name) { return new[] { Clip(name) }; }

    /// <summary>
    /// Adds a selector to go with count children named after go plus an index, for example counter0
    /// to counter10, and makes the first child the default.
    /// </summary>
    static ActiveObjectSelector Selector(GameObject go, int count)
    {
        var aos = go.AddComponent<ActiveObjectSelector>();
        aos.objArray = Enumerable.Range(0, count).Select(i => World.Inactive(go.name + i, go.transform)).ToArray();
        // Each child is set active by itself, while go is still inactive, so nothing shows until
        // the caller activates go.
        foreach (var o in aos.objArray) o.SetActive(true);
        aos.defaultObj = aos.objArray[0];
        return aos;
    }

    /// <summary>
    /// The 2x2 collider centred on pos is what a tap at pos hits; the object stays inactive until
    /// the constructor activates it.
    /// </summary>
    static GameObject Touchable(string name, Vector3 pos, params System.Type[] types)
    {
        var go = World.Inactive(name, null, types);
        go.transform.position = pos;
        go.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
        return go;
    }

    /// <summary>
    /// This is the constructor xUnit uses: difficulty 1 and surprise rate 0.
    /// </summary>
    public CookTests() : this(1, 0f) { }

    CookTests(int difficulty, float surpriseRate)
    {
        World.Reset();
        // With a fixed seed, random picks such as the target seconds are the same on every run.
        Random.InitState(8);
        World.Camera2D();
        World.Audio();

        var text = World.Inactive("resultText", null, typeof(TextMesh), typeof(EaserMove), typeof(CookResultText));
        resultText = text.GetComponent<CookResultText>().Set("twinkleInterval", 0.1f).Set("colors", new List<Color> { Color.white, Color.black });
        var counterGo = World.Inactive("counter");
        counter = Selector(counterGo, 11);
        var fire = Touchable("fire", FirePos, typeof(CookFire));
        Selector(fire, 3);
        fire.GetComponent<CookFire>().Set("flameSE", Clip("flame"));
        var pan = Touchable("pan", PanPos, typeof(CookPan));
        var lid = Touchable("lid", LidPos, typeof(Animator), typeof(CookPanFuta));
        var shape = Touchable("shape", new Vector3(4, 0, 0), typeof(CookShape), typeof(CallMethodAfterManageSE));
        shapePoses = Selector(shape, 4);
        shape.GetComponent<CookShape>().Set("commentNA", Clips("comment"));
        // The dish placed in the pan is found as a child of panRoot, which is how the tests read
        // it.
        panRoot = World.Make("panRoot", PanPos).transform;

        var dish = World.Inactive("dish", null, typeof(CookDish));
        Selector(dish, 3);
        var surprise = World.Inactive("surpriseDish", null, typeof(CookDish));
        Selector(surprise, 3);
        var steam = World.Inactive("steam");

        var go = World.Inactive("CookMain", null, typeof(CookMain));
        // The dish, surprise dish and steam templates stay inactive and are only passed on as
        // prefabs.
        main = go.GetComponent<CookMain>()
            .Set("panRoot", panRoot)
            .Set("dishPrefabList", new List<CookDish> { EngineHost.MakePrefab(dish.GetComponent<CookDish>()) })
            .Set("dishPrefabListSurprise", new List<CookDish> { EngineHost.MakePrefab(surprise.GetComponent<CookDish>()) })
            .Set("surpriseRate", surpriseRate)
            .Set("counterAOE", counter).Set("steamPrefab", EngineHost.MakePrefab(steam)).Set("resultText", resultText)
            .Set("difficulty", difficulty);
        // Each sound field gets a clip with the same name, so for example Played("countSE") counts
        // that field's plays.
        foreach (var se in new[] { "successSE", "failSE", "closeSE", "openSE", "countSE", "appearSE" }) main.Set(se, Clip(se));
        foreach (var na in new[] { "successNA", "failNA", "earlyFailNA", "normalNA", "nextNA" }) main.Set(na, Clips(na));

        // All objects are activated together after wiring, so each component wakes with its fields
        // already set.
        foreach (var o in new[] { text, counterGo, fire, pan, lid, shape, go }) o.SetActive(true);
    }

    string Text { get { return resultText.GetComponent<TextMesh>().text; } }
    int Difficulty { get { return main.Get<int>("difficulty"); } }
    int Played(string name) { return EngineHost.PlayedSounds.Count(s => s == name); }

    /// <summary>Waits for the dish, taps the pan and returns after the given seconds of cooking (the lid not yet tapped).</summary>
    void Cook(float seconds)
    {
        Assert.True(World.StepUntil(() => main.state == CookMain.SceneState.SETTING, 200));
        EngineHost.Step();
        EngineHost.Tap(PanPos);
        Assert.Equal(CookMain.SceneState.COOKING, main.state);
        // Two 60 fps frames come off the wait; for example, Cook(4.95f) steps about 4.917 s after
        // the tap.
        EngineHost.StepSeconds(seconds - 2 / 60f);
    }

    [Fact]
    public void LidOpenedAtZeroGradesTheDishRaisesDifficultyAndTheNextDishComes()
    {
        // At 4.95 s the counter is at index 1, after five countSE ticks, and no grade sound has
        // played yet.
        Cook(4.95f);
        Assert.Equal(new[] { 1, 0, 0 }, new[] { counter.curObjIndex, Played("failSE"), Played("successSE") });
        Assert.Equal(5, Played("countSE"));
        var firstDish = panRoot.GetComponentInChildren<CookDish>();

        // Opening the lid at zero gives a great or nice grade, raises difficulty from 1 to 2, sets
        // shape pose 2 and dish index 1, and puts the lid in the open state.
        EngineHost.Tap(LidPos);
        Assert.Contains(Text, new[] { "great", "nice" });
        Assert.Equal(2, Difficulty);
        Assert.Equal(CookMain.SceneState.RESULT, main.state);
        Assert.Equal(1, Played("successSE"));
        Assert.Equal(2, shapePoses.curObjIndex);
        Assert.Equal(1, firstDish.GetComponent<ActiveObjectSelector>().curObjIndex);
        Assert.True(Object.FindObjectOfType<CookPanFuta>().GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("open"));

        // About 3.2 s later the next SETTING starts: the text is cleared, the cooked dish is
        // destroyed, a new dish sits in the pan and nextNA plays once.
        EngineHost.StepSeconds(3.2f);
        Assert.Equal(CookMain.SceneState.SETTING, main.state);
        Assert.Equal("", Text);
        Assert.False(firstDish, "the cooked dish is cleared");
        Assert.NotNull(panRoot.GetComponentInChildren<CookDish>());
        Assert.Equal(1, Played("nextNA"));
    }

    [Fact]
    public void LidOpenedAfterOneSecondShowsTheTimeLeftAndKeepsDifficultyAtOne()
    {
        // An early tap shows the seconds still left, with a plus sign and one decimal, and plays
        // failSE and earlyFailNA.
        Cook(1.02f);
        EngineHost.Tap(LidPos);
        Assert.Equal("+4.0秒", Text);
        Assert.Equal(1, Difficulty);
        Assert.Equal(CookMain.SceneState.RESULT, main.state);
        Assert.Equal(new[] { 1, 1 }, new[] { Played("failSE"), Played("earlyFailNA") });
        // An early open uses shape pose 3 and leaves the dish at index 0.
        Assert.Equal(3, shapePoses.curObjIndex);
        Assert.Equal(0, panRoot.GetComponentInChildren<CookDish>().GetComponent<ActiveObjectSelector>().curObjIndex);
        Assert.True(World.StepUntil(() => main.state == CookMain.SceneState.SETTING, 200));
    }

    [Fact]
    public void AfterAnEarlyTapAtFiveTheNextCountStillShowsAndTicksFive()
    {
        // Tapping after half a second shows +4.5 and resets the counter to index 0.
        Cook(0.5f);
        EngineHost.Tap(LidPos);
        Assert.Equal("+4.5秒", Text);
        Assert.Equal(0, counter.curObjIndex);

        // In the next round, 0.1 s after the pan tap, the counter already shows entry 5 and
        // countSE has ticked once more, making two in all.
        Cook(0.1f);
        Assert.Equal(5, counter.curObjIndex);
        Assert.True(counter.objArray[5].activeSelf);
        Assert.Equal(2, Played("countSE"));
    }

    [Fact]
    public void TheBigFlameDoublesTheCountAndHigherDifficultyHidesTheLastSecondsWithoutATick()
    {
        // This builds a separate scene with difficulty 3 and surprise rate 1; the rest of the test
        // reads t's fields.
        var t = new CookTests(3, 1f);
        Assert.True(World.StepUntil(() => t.main.state == CookMain.SceneState.SETTING, 200));
        EngineHost.Step();
        Assert.StartsWith("surpriseDish", t.panRoot.GetComponentInChildren<CookDish>().name);
        // Each fire tap plays the flame sound; after two taps the count runs at twice the speed.
        EngineHost.Tap(FirePos);
        EngineHost.Tap(FirePos);
        Assert.Equal(2f, t.main.cookCountSpeedCoef);
        Assert.Equal(2, Played("flame"));

        float target = t.main.Get<float>("curTgtSec");
        Assert.InRange(target, 5f, 7f);
        // Half the target plus 0.6 s at double speed overshoots the target by about 1.2 counted
        // seconds.
        t.Cook(target / 2 + 0.6f);
        Assert.Equal(0, t.counter.curObjIndex);
        // At difficulty 3, entry 0 is hidden, and the ticks for the hidden seconds are skipped;
        // for example, a target of 6.3 gives 5 ticks.
        Assert.False(t.counter.objArray[0].activeSelf, "seconds below difficulty - 1 stay hidden");
        Assert.Equal((int)target - 1, Played("countSE"));

        EngineHost.Tap(LidPos);
        // The overshoot is shown with a minus sign, difficulty drops from 3 to 2, and the dish
        // shows index 2.
        Assert.Equal("-1.2秒", t.Text);
        Assert.Equal(2, t.Difficulty);
        Assert.Equal(1, Played("failNA"));
        Assert.Equal(2, t.panRoot.GetComponentInChildren<CookDish>().GetComponent<ActiveObjectSelector>().curObjIndex);
    }
}
