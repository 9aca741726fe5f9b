/*
 * xUnit tests that boot the player's scenes under EngineHost and World and drive them as a user
 * would. Tap finds a named UI rect and presses and releases a pointer at its centre in separate
 * frames, and Back does the same with the Escape key. The static Menu, Page, Analytics and Daily
 * properties read the live scene each time they are used. The constructor resets the world, two
 * static fields that World.Reset leaves behind and the saved review info, then registers the boot
 * scenes, so each test starts from a fresh launch. Most tests call Boot first; the
 * version-comparison and back-button tests build what they need without it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The app around the minigames (J01-J03, J08-J11), booted from the player's scenes.</summary>
public class AppTests
{
    /// <summary>
    /// Every scene in packs 1 and 2, in pack order; J03 expects each of them except today's Daily
    /// to have a disabled button, and Daily picks from this array.
    /// </summary>
    static readonly string[] Locked = BootScene.Packs[1].Concat(BootScene.Packs[2]).ToArray();

    public AppTests()
    {
        World.Reset();
        // statics that outlive a world
        typeof(SceneSelectMain).GetField("selectingPage", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
        typeof(AndroidBackButton).GetField("handledFrame", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, -1);
        // Cleared once per test, not on each World.Reset, so J09's six launches in one test keep
        // adding to the same saved use count.
        SaveDataManager.Instance.ReviewInfo = null;
        BootScene.Register();
    }

    /// <summary>
    /// The tests look up menu objects straight after this, so they rely on one simulated second
    /// being enough for the boot scene to build the menu.
    /// </summary>
    static void Boot() { EngineHost.LoadScene("Boot"); EngineHost.StepSeconds(1); }

    /// <summary>
    /// Presses at the midpoint of the bottom-left and top-right world corners, which is the rect's
    /// centre; on a root overlay canvas one world unit is a screen pixel, so that point is also the
    /// screen point. Press and release fall in different frames so the event system sees a down and
    /// then an up, which makes a click.
    /// </summary>
    static void Tap(string name)
    {
        var corners = new Vector3[4];
        ((RectTransform)GameObject.Find(name).transform).GetWorldCorners(corners);
        EngineHost.PressPointer(0, (corners[0] + corners[2]) / 2);
        EngineHost.Step();
        EngineHost.ReleasePointer(0);
        EngineHost.Step();
    }

    /// <summary>
    /// Press and release in separate frames, as in Tap, so the key-down is seen once.
    /// </summary>
    static void Back() { EngineHost.PressKey(KeyCode.Escape); EngineHost.Step(); EngineHost.ReleaseKey(KeyCode.Escape); EngineHost.Step(); }
    static SceneSelectMain Menu { get { return Object.FindObjectOfType<SceneSelectMain>(); } }
    /// <summary>
    /// Reads the page from the menu's scroll view; the 0 argument is passed as it stands.
    /// </summary>
    static int Page { get { return Menu.Get<ScrollRectCustom>("scroll").GetCurrentPageIndex(0); } }
    static GoogleAnalyticsV4 Analytics { get { return Object.FindObjectOfType<GoogleAnalyticsV4>(); } }
    /// <summary>
    /// Ticks / 10,000,000 gives seconds and / 86,400 gives whole days since year 1, so the pick
    /// changes once a day and cycles through Locked. For example, with six locked scenes, day
    /// 738,001 gives 738,001 % 6 = 1, the second scene.
    /// </summary>
    static string Daily { get { return Locked[(int)(DateTime.Today.Ticks / 10000000 / 86400 % Locked.Length)]; } }

    [Fact]
    public void J01_MenuLocksUnpaidPacksAndArrowsOrSwipesTurnARememberedPage()
    {
        Boot();
        // Any pack-1 scene except today's Daily, because the Daily one is left enabled even though
        // it is locked.
        var locked = BootScene.Packs[1].First(s => s != Daily);
        var icon = GameObject.Find(locked + "Item").GetComponent<SceneSelectPackItem>().Get<Image>("iconImage");
        Assert.True(GameObject.Find("Bakery").GetComponent<Button>().enabled);
        Assert.False(GameObject.Find(locked).GetComponent<Button>().enabled);
        // A locked item's icon is dimmed to a green value of 0.5.
        Assert.Equal(0.5f, icon.color.g, 3);
        // The left arrow is absent on the first page.
        Assert.Null(GameObject.Find("ArrowL"));

        Tap("ArrowR");
        EngineHost.StepSeconds(2);
        Assert.Equal(1, Page);
        Assert.Same(Menu.Get<Sprite>("pageOn"), Menu.Get<Image[]>("pageIndicators")[1].sprite);
        // The locked button is disabled, so the tap must neither load a scene nor play the load
        // jingle.
        Tap(locked);
        Assert.Equal("Boot", Application.loadedLevelName);
        Assert.DoesNotContain("_Common/jingleA", EngineHost.PlayedSounds);

        // A swipe from x 4 to x -4 moves right to left, so the page turns forward, from 1 to 2;
        // the right arrow is gone on this last page.
        EngineHost.Drag(new Vector3(4, 0), new Vector3(-4, 0));
        EngineHost.StepSeconds(2);
        Assert.Equal(2, Page);
        Assert.Null(GameObject.Find("ArrowR"));
        // Leaving the menu and coming back must restore page 2, which is kept in the static that
        // the constructor resets.
        EngineHost.LoadScene("Bakery");
        EngineHost.LoadScene("Top");
        EngineHost.Step();
        Assert.Equal(2, Page);
    }

    [Fact]
    public void J02_FreeItemLoadsWithTheJingleAndNoLoadStartsWhileItIsUp()
    {
        Boot();
        Tap("Bakery");
        Assert.Equal(1, Analytics.Hits.Count(h => h == "LogScreen(Bakery)"));
        Assert.Contains("_Common/jingleA", EngineHost.PlayedSounds);
        // While the jingle is up, a second load request is refused, whether its flag is true or
        // false.
        Assert.Equal(SceneLoader.RequestResult.AlreadyLoading, CustomSceneLoader.Instance.LoadLevelAsync("Cook", true));

        Assert.True(World.StepUntil(() => SceneLoader.Instance.currentLevel.name == "Bakery", 60));
        Assert.Equal(1, EngineHost.PlayedSounds.Count(s => s == "_Common/jingleB"));
        Assert.True(Object.FindObjectOfType<JingleBehaviour>(), "the jingle closes after the load");
        // Refusals go on after the target scene has loaded, until the jingle has closed 0.6 s
        // later; only then does a new load succeed.
        Assert.Equal(SceneLoader.RequestResult.AlreadyLoading, CustomSceneLoader.Instance.LoadLevelAsync("Cook", false));
        EngineHost.StepSeconds(0.6f);
        Assert.False(Object.FindObjectOfType<JingleBehaviour>());
        Assert.Equal(SceneLoader.RequestResult.Success, CustomSceneLoader.Instance.LoadLevelAsync("Cook", false));
    }

    [Fact]
    public void J03_TodaysLockedItemIsPlayableAndMarked()
    {
        Boot();
        foreach (var scene in Locked)
        {
            Assert.Equal(scene == Daily, GameObject.Find(scene).GetComponent<Button>().enabled);
            Assert.Equal(scene == Daily, GameObject.Find(scene + "Item").GetComponent<SceneSelectPackItem>().Get<Image>("higawariImage").enabled);
        }
        // Scrolls to the page that holds Daily, so that its button is on screen where Tap can hit
        // it.
        Menu.Get<ScrollRectCustom>("scroll").SetPage(BootScene.Packs[1].Contains(Daily) ? 1 : 2, 0);
        EngineHost.Step();
        Tap(Daily);
        Assert.Contains("LogEvent(SceneEvent, OnLoadStart, Daily, 1)", Analytics.Hits);
    }

    [Fact]
    public void J08_BackKeyOpensTheQuitDialogWhichBackOrItsButtonsAnswer()
    {
        Boot();
        Back();
        Assert.True(DialogWindow.Instance.Showing);
        Assert.NotNull(GameObject.Find("Yes"));
        // A second Back press answers the open dialog with no and must not open it again in the
        // same press.
        Back();
        Assert.False(DialogWindow.Instance.Showing, "back answers no and does not reopen the dialog");
        Back();
        Tap("No");
        Assert.False(DialogWindow.Instance.Showing);
        Assert.False(EngineHost.QuitRequested);
        Back();
        Tap("Yes");
        Assert.True(EngineHost.QuitRequested);

        bool? answer = null;
        // The OK callback opens a yes/no dialog, so closing the first dialog must not hide the one
        // opened inside its callback.
        DialogWindow.Show("", "", DialogWindow.DefaultOkButtonLabels, DialogWindow.DialogType.OK,
            _ => DialogWindow.Show("", "", DialogWindow.DefaultYesNoButtonLabels, DialogWindow.DialogType.YesNo, yes => answer = yes));
        EngineHost.Step();
        Tap("OK");
        Assert.True(DialogWindow.Instance.Showing, "a dialog opened from a button's callback stays up");
        Tap("Yes");
        Assert.True(answer);

        DialogWindow.Show("", "", null, DialogWindow.DialogType.Indicator, null);
        EngineHost.StepSeconds(0.5f);
        Assert.Equal(270f, GameObject.Find("Indicator").transform.eulerAngles.z, 0);
    }

    [Fact]
    public void J09_ReviewPromptMayShowFromTheFifthLaunchAndYesRates()
    {
        // Each pass simulates one app launch; World.Reset does not clear the saved review info, so
        // the use count climbs from 1 to 6.
        for (int launch = 1; launch <= 6; launch++)
        {
            World.Reset();
            BootScene.Register();
            UnityEngine.Random.InitState(launch < 6 ? 1 : 2); // seed 1: the chance says no; seed 2: yes
            Boot();
            Assert.Equal(launch == 6, GameObject.Find("ReviewCanvas") != null);
        }
        Assert.Equal(6, SaveDataManager.Instance.ReviewInfo.useCount);
        // The count of 6 above shows one launch was counted per Boot.
        Tap("ReviewYes");
        Assert.Null(GameObject.Find("ReviewCanvas"));
        Assert.True(SaveDataManager.Instance.ReviewInfo.ratedCurrentVersion);
        Assert.Equal(new[] { "market://details?id=com.example.workwork" }, EngineHost.OpenedUrls);
        Assert.Contains("LogScreen(ToTouchCardStorePage)", Analytics.Hits);
    }

    [Fact]
    public void J10_HitsAreDispatchedUnlessAskedNotAndADuplicateGoes()
    {
        Boot();
        int dispatches = Analytics.Dispatches;
        AnalyticsManager.Instance.LogEvent("c", "a", "l", 3);
        Assert.Equal("LogEvent(c, a, l, 3)", Analytics.Hits.Last());
        Assert.Equal(dispatches + 1, Analytics.Dispatches);
        AnalyticsManager.Instance.LogScreen("s", false);
        Assert.Equal(dispatches + 1, Analytics.Dispatches);
        var second = World.Make("second", Vector3.zero, typeof(AnalyticsManager)).GetComponent<AnalyticsManager>();
        EngineHost.Step();
        // A second AnalyticsManager is destroyed within a step, so it compares false as a
        // destroyed engine object, and only one tracker object remains.
        Assert.False(second);
        Assert.Single(Object.FindObjectsOfType<GoogleAnalyticsV4>());
    }

    [Fact]
    public void J11_InfoVersionAndLinkAnimePlaysOnlineFailsOffline()
    {
        Boot();
        Tap("Info");
        EngineHost.StepSeconds(1);
        Assert.Equal("ver.1.0.0", GameObject.Find("Version").GetComponent<Text>().text);
        Assert.Equal(0.3f, GameObject.Find("Indicator1").GetComponent<Image>().color.a, 3);
        Tap("ArrowR");
        EngineHost.StepSeconds(2);
        Tap("Link");
        Assert.Equal(new[] { "https://example.com/workwork" }, EngineHost.OpenedUrls);

        Tap("Back");
        EngineHost.StepSeconds(1);
        Tap("Anime");
        EngineHost.StepSeconds(1);
        Tap("Movie0");
        Assert.Equal(new[] { "https://example.com/movie/anime1.mp4" }, EngineHost.PlayedMovies);
        EngineHost.InternetReachability = NetworkReachability.NotReachable;
        Tap("Movie1");
        Assert.True(DialogWindow.Instance.Showing);
        Assert.Single(EngineHost.PlayedMovies);
        Tap("OK");
        Assert.False(DialogWindow.Instance.Showing);
    }

    [Fact]
    public void ReviewNeedsCountDaysReminderChanceAndCountsPerMinorVersion()
    {
        Boot();
        var review = ReviewDialog.Instance.Set("needDay", 3);
        var info = SaveDataManager.Instance.ReviewInfo;
        // Calls NeedShowDialog 20 times and counts the yes answers. A count between 1 and 19 means
        // the random chance decided, while 0 means a rule blocked every call.
        Func<int> shows = () => Enumerable.Range(0, 20).Count(i => (bool)review.Call("NeedShowDialog"));
        info.useCount = 5;
        info.firstUseDate = DateTime.Today.AddDays(-2).ToOADate();
        // First use 2 days ago is under needDay 3, so it never shows; at 3 days it may. A use
        // count of 4 is one short of the 5 needed.
        Assert.Equal(0, shows());
        info.firstUseDate = DateTime.Today.AddDays(-3).ToOADate();
        Assert.InRange(shows(), 1, 19);
        info.useCount = 4;
        Assert.Equal(0, shows());
        info.useCount = 5;
        // Later starts a reminder that blocks the prompt, until a reminder start a day back lets
        // it show again; Never blocks it for good.
        review.OnLaterButtonClick();
        Assert.Equal(0, shows());
        info.reminderStartDate = DateTime.Today.AddDays(-1).ToOADate();
        Assert.InRange(shows(), 1, 19);
        review.OnNeverButtonClick();
        Assert.Equal(0, shows());

        // The stored 1.0.7 matches the running version at the minor level, so a launch adds one (5
        // to 6). The stored 1.1.0 does not match, so the count starts over at 1.
        info.version = "1.0.7";
        ReviewDialog.AppLaunched();
        Assert.Equal(6, SaveDataManager.Instance.ReviewInfo.useCount);
        info.version = "1.1.0";
        ReviewDialog.AppLaunched();
        Assert.Equal(1, SaveDataManager.Instance.ReviewInfo.useCount);
    }

    [Fact]
    public void VersionsCompareToTheLevelWithMissingPartsAsZero()
    {
        Assert.True(VersionStringComparer.Equals("1.2.3", "1.2.0", VersionStringComparer.Level.Minor));
        Assert.False(VersionStringComparer.Equals("1.2.3", "1.2.0", VersionStringComparer.Level.Patch));
        Assert.True(VersionStringComparer.Equals("1.2", "1.3", VersionStringComparer.Level.Major));
        Assert.True(VersionStringComparer.Equals("1.2", "1.2.0", VersionStringComparer.Level.Patch));
        Assert.False(VersionStringComparer.Equals("1.2", null, VersionStringComparer.Level.Major));
    }

    [Fact]
    public void OnlyTheNewestActiveBackButtonHandlesThePress()
    {
        var calls = new List<int>();
        var buttons = Enumerable.Range(0, 3).Select(i =>
        {
            var e = new UnityEvent();
            e.AddListener(() => calls.Add(i));
            // Each button is created inactive and gets its event before being activated, so it is
            // active with its listener in place, in the order 0, 1, 2.
            var go = World.Inactive("back" + i, null, typeof(AndroidBackButton));
            go.GetComponent<AndroidBackButton>().Set("onBackButton", e);
            go.SetActive(true);
            return go;
        }).ToArray();
        // The newest active button, 2, takes the first press; once 2 is inactive, 1 takes the next
        // one, so calls is 2 then 1.
        Back();
        buttons[2].SetActive(false);
        Back();
        Assert.Equal(new[] { 2, 1 }, calls);
        Assert.Same(buttons[1].GetComponent<AndroidBackButton>(), AndroidBackButton.Instance);

        foreach (var b in buttons) b.SetActive(false);
        Assert.Null(AndroidBackButton.Instance);
        // OtherStack has its own stack, apart from the back buttons', and its newest member
        // becomes Instance.
        World.Make("stack0", Vector3.zero, typeof(OtherStack));
        var newest = World.Make("stack1", Vector3.zero, typeof(OtherStack)).GetComponent<OtherStack>();
        Assert.Same(newest, OtherStack.Instance);
    }

    /// <summary>A priority stack of another type than the back button's.</summary>
    class OtherStack : PriorityStackMonoBehaviour<OtherStack> { }
}
