/*
 * Drives the book-ordering scene with simulated pointer input and frame stepping, then checks
 * scene state, played sounds and selector indices. The constructor resets the world and seeds the
 * random generator with 7, so each run starts from the same book shuffle. Dispose fails the test
 * if any logged line starts with "Exception". Build wires up a shelf selector, a tappable shape
 * with pose and face selectors, and a BookStoreMain holding two groups of three and five books.
 * Tests call ToPlay before dragging, and Grab and Hold leave the pointer down, so each must be
 * followed by a Release.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using State = BookStoreMain.SceneState;

/// <summary>G02 BookStore: drag the books into order, next group.</summary>
public class BookStoreTests : IDisposable
{
    BookStoreMain main;
    ActiveObjectSelector pose, face, shelf;

    public BookStoreTests() { World.Reset(); UnityEngine.Random.InitState(7); }
    public void Dispose() { Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Exception")); }

    /// <summary>
    /// Mono clip at 44100 Hz whose sample count is seconds times the rate, so the default half
    /// second gives 22050 samples; assertions identify played clips by this name.
    /// </summary>
    internal static AudioClip Clip(string name, float seconds = 0.5f) { return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false); }

    internal static ActiveObjectSelector Selector(GameObject go, params string[] names)
    {
        var aos = go.AddComponent<ActiveObjectSelector>();
        // Each name becomes one objArray entry in the order given, so a selector index equals the
        // argument position: shelf "3" is index 0 and "5" is index 1.
        aos.objArray = names.Select(n => BakeryTests.Child(go.transform, n, Vector3.zero)).ToArray();
        return aos;
    }

    /// <summary>
    /// Books are named book01 upward, and each gets tgtIndex equal to its 1-based position, so
    /// tgtIndex is the slot the book must end in.
    /// </summary>
    static BookStoreMain.BookGroup Group(string name, int books)
    {
        var root = World.Inactive(name);
        for (int i = 1; i <= books; i++)
        {
            var b = BakeryTests.Child(root.transform, "book0" + i, Vector3.zero, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(TSElement),
                typeof(BookStoreItem), typeof(TSDragableLimitedLocal), typeof(TSPositionSnapLocal), typeof(Rigidbody2D));
            foreach (var part in new[] { "bg", "image", "waku" }) BakeryTests.Child(b.transform, part, Vector3.zero, typeof(SpriteRenderer));
            // A 1 by 3 collider for the pointer to hit, with zero gravity and drag 5 so the body
            // neither falls nor keeps drifting after a drag.
            b.GetComponent<BoxCollider2D>().size = new Vector2(1, 3);
            b.GetComponent<Rigidbody2D>().gravityScale = 0;
            b.GetComponent<Rigidbody2D>().drag = 5;
            b.GetComponent<TSDragableLimitedLocal>().Set("setDefaultOnAwake", false);
            b.GetComponent<BookStoreItem>().tgtIndex = i;
        }
        return new BookStoreMain.BookGroup { bookInterval = 1.5f, bookListRoot = EngineHost.MakePrefab(root) };
    }

    void Build()
    {
        World.Camera2D();
        World.Audio();
        var shelfGo = World.Inactive("shelf");
        // The shelf children are named after the group sizes: "3" is expected while the first
        // group plays and "5" once the second arrives.
        shelf = Selector(shelfGo, "3", "5", "7", "10");
        shelfGo.SetActive(true);

        var shape = World.Inactive("shape", null, typeof(BoxCollider2D), typeof(TSElement), typeof(BookStoreShape), typeof(CallMethodAfterManageSE));
        // The shape sits at (0, 3.5), the same point the speaking test taps.
        shape.transform.position = new Vector3(0, 3.5f, 0);
        pose = Selector(shape, "pose0", "pose1", "pose2", "pose3");
        var faceGo = BakeryTests.Child(shape.transform, "face", Vector3.zero);
        face = Selector(faceGo, "centre", "left", "right");
        shape.GetComponent<BookStoreShape>().Set("normalNA", new[] { Clip("na") }).Set("normalShapeAos", face);
        shape.SetActive(true);

        var go = World.Inactive("BookStoreMain", null, typeof(BookStoreMain));
        main = go.GetComponent<BookStoreMain>();
        // Two groups, three books then five, matching the shelf names and book counts asserted
        // across the two rounds.
        main.Set("bookGroupList", new[] { Group("groupA", 3), Group("groupB", 5) }.ToList())
            .Set("shapeAOS", pose).Set("shelfAOS", shelf)
            .Set("swapSE", Clip("swap")).Set("successSE", Clip("success")).Set("successNA", new[] { Clip("yatta") });
        go.SetActive(true);
    }

    /// <summary>
    /// Queried afresh on each read, so it reflects books created or destroyed since the last call.
    /// </summary>
    static BookStoreItem[] Books { get { return UnityEngine.Object.FindObjectsOfType<BookStoreItem>(); } }
    /// <summary>
    /// Single throws if no book, or more than one, has this target index.
    /// </summary>
    static BookStoreItem Book(int tgt) { return Books.Single(b => b.tgtIndex == tgt); }

    /// <summary>Finger on the book, slid to the slot's x, held while the book follows; returns before the release.</summary>
    void Grab(BookStoreItem book, int slot)
    {
        Vector3 from = book.transform.position;
        // Only x changes: the target is the slot's x from ConvertIndexToPos, while the book's own
        // y and z are kept.
        Hold(from, new Vector3(main.ConvertIndexToPos(slot), from.y, from.z));
    }

    /// <summary>Finger pressed, slid over ten frames, held thirty more while the body follows.</summary>
    internal static void Hold(Vector3 from, Vector3 to)
    {
        EngineHost.PressAt(0, from);
        EngineHost.Step();
        // Ten steps of one tenth each, so at i = 10 the finger sits exactly on the target.
        for (int i = 1; i <= 10; i++) { EngineHost.MoveTo(0, from + (to - from) * (i / 10f)); EngineHost.Step(); }
        // Thirty more frames with the pointer still down give the body time to reach the finger
        // before anything is checked.
        EngineHost.Step(30);
    }

    static void Release() { EngineHost.ReleasePointer(0); EngineHost.Step(); }

    /// <summary>
    /// StepUntil must report success, and 30 more frames pass before the caller acts.
    /// </summary>
    void ToPlay() { Assert.True(World.StepUntil(() => main.state == State.PLAY)); EngineHost.Step(30); }

    [Fact]
    public void BooksDraggedIntoTheirOrderFinishTheShelfAndAnotherGroupFollows()
    {
        Build();
        ToPlay();
        Assert.Equal("3", shelf.curObj.name);
        // This relies on seed 7: book 1 must not start in slot 1, so at least one drag takes
        // place.
        Assert.NotEqual(1, Book(1).curIndex);

        for (int t = 1; t <= 3; t++)
        {
            // Books already in their target slot are skipped, and after each drag the book must
            // report the slot it was moved to.
            if (Book(t).curIndex == t) continue;
            Grab(Book(t), t);
            Assert.Equal(t, Book(t).curIndex);
            Release();
        }
        // After the last release the round is already RESULT, with no extra frames stepped.
        Assert.Equal(State.RESULT, main.state);
        Assert.Contains("swap", EngineHost.PlayedSounds);
        EngineHost.Step();
        // One more frame on, the last two sounds must be the success effect followed by the voice
        // clip.
        Assert.Equal(new[] { "success", "yatta" }, EngineHost.PlayedSounds.Skip(EngineHost.PlayedSounds.Count - 2));
        Assert.Equal(1, pose.curObjIndex);
        Assert.All(Books, b => Assert.False(b.isEnabled));

        // The next group must reach PLAY within 121 frames.
        Assert.True(World.StepUntil(() => main.state == State.PLAY, 121));
        Assert.Equal(5, Books.Length);
        Assert.Equal("5", shelf.curObj.name);
        Assert.Equal(0, pose.curObjIndex);
        // The five new books occupy slots 1 to 5 once each, whatever their order.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Books.Select(b => b.curIndex).OrderBy(i => i));
        Assert.All(Books, b => Assert.True(b.isEnabled));
    }

    [Fact]
    public void ABookLeftInAWrongSlotKeepsTheShelfInPlayAndTheFaceFollowsTheDrag()
    {
        Build();
        ToPlay();
        var first = Book(1);
        // The target is slot 3 unless book 1 already sits there, in which case it is slot 2;
        // either way the book ends up away from its target slot 1.
        int to = first.curIndex == 3 ? 2 : 3;
        Grab(first, to);
        Assert.Equal(to, first.curIndex);
        // While the finger is held, the face shows index 2 ("right") for a move to slot 3 and
        // index 0 ("centre") for slot 2.
        Assert.Equal(to == 3 ? 2 : 0, face.curObjIndex);
        Release();
        Assert.Equal(0, face.curObjIndex);
        // Seventy frames later the scene is still PLAY with no success sound, so a wrong
        // arrangement does not end the round.
        EngineHost.Step(70);
        Assert.Equal(State.PLAY, main.state);
        Assert.DoesNotContain("success", EngineHost.PlayedSounds);
        Assert.Equal(new[] { 1, 2, 3 }, Books.Select(b => b.curIndex).OrderBy(i => i));
    }

    [Fact]
    public void TheShapeSpeaksOnlyInPlayAndTurnsBackAfterItsVoice()
    {
        Build();
        var at = new Vector3(0, 3.5f, 0);
        // A tap before PLAY leaves the state at BEGIN and plays no voice.
        EngineHost.Tap(at);
        Assert.Equal(State.BEGIN, main.state);
        Assert.DoesNotContain("na", EngineHost.PlayedSounds);

        ToPlay();
        EngineHost.Tap(at);
        Assert.Contains("na", EngineHost.PlayedSounds);
        // Pose 3 still holds at 0.3 s and is back to 0 by 0.6 s, bracketing the half-second "na"
        // clip.
        Assert.Equal(3, pose.curObjIndex);
        EngineHost.StepSeconds(0.3f);
        Assert.Equal(3, pose.curObjIndex);
        EngineHost.StepSeconds(0.3f);
        Assert.Equal(0, pose.curObjIndex);
    }
}
