/*
 * Checks audio, touch, sequencing, easing and painting components, each test starting from
 * World.Reset() and driving frames, seconds, pointers and keys through EngineHost. The audio tests
 * look at which AudioSources on the manager are playing which clip. The touch tests press, move
 * and release pointers over 2D colliders and read back positions, velocities, sorting and callback
 * order. The later tests call the easing functions directly and erase into a painting canvas to
 * check the blank-rate arithmetic.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using unitycoder_MobilePaint;
using Xunit;

/// <summary>J12 Audio and J14 Touch toolkit, then the easing and erasing rules they rest on.</summary>
public class ToolkitTests
{
    public ToolkitTests() { World.Reset(); }

    /// <summary>
    /// The clip has 44100 samples per second at 44100 Hz in mono, so it lasts the given number of
    /// seconds; Clip("voice", 0.5f) holds 22050 samples.
    /// </summary>
    static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false); }

    /// <summary>
    /// Returns the manager's sources playing a clip of that name; counting them shows whether a
    /// sound was doubled or stopped.
    /// </summary>
    static AudioSource[] Playing(AudioManager audio, string clip)
    {
        return audio.GetComponents<AudioSource>().Where(s => s.isPlaying && s.clip != null && s.clip.name == clip).ToArray();
    }

    [Fact]
    public void AudioTestButtonsSelectPlayReplaceSyncAndStopSounds()
    {
        var audio = World.Audio();
        var go = World.Inactive("AudioTest", null, typeof(AudioTest));
        // The button template carries an AudioSource, and the test later expects the selected
        // clip's button to be the one playing.
        var button = World.Inactive("button", go.transform, typeof(Button), typeof(AudioSource));
        button.SetActive(true);
        var test = go.GetComponent<AudioTest>();
        test.clips = new[] { Clip("a", 1), Clip("b", 1) };
        test.audioButton = button;
        test.clipNameText = World.Make("text", Vector3.zero, typeof(Text)).GetComponent<Text>();
        test.loopToggle = World.Make("toggle", Vector3.zero, typeof(Toggle)).GetComponent<Toggle>();
        test.syncSeClips = new[] { Clip("sync1", 4), Clip("sync2", 4) };
        // All references are set while the object is inactive, so they are in place when the
        // component wakes.
        go.SetActive(true);
        EngineHost.Step();

        var buttons = go.GetComponentsInChildren<Button>();
        // Two clips give two buttons under the test object.
        Assert.Equal(2, buttons.Length);
        // Clicking the second button selects clip b, and its name appears in the text.
        buttons[1].onClick.Invoke();
        Assert.Equal("b", test.clipNameText.text);
        test.OnPlayButtonClick();
        Assert.True(buttons[1].GetComponent<AudioSource>().isPlaying);
        test.OnStopButtonClick();
        Assert.False(buttons[1].GetComponent<AudioSource>().isPlaying);

        test.OnSingleSeButtonClick();
        EngineHost.Step();
        // A second single SE a frame later replaces the first, so only one sampleVoice source
        // plays.
        test.OnSingleSeButtonClick();
        Assert.Single(Playing(audio, "sampleVoice"));

        test.OnSyncSE01ButtonClick();
        // Half a second after the first synced SE starts, the second is started; both report the
        // same playback time to two decimals, above 0.4 s, so the second joins at the first one's
        // position.
        EngineHost.StepSeconds(0.5f);
        test.OnSyncSE02ButtonClick();
        var t1 = Playing(audio, "sync1").Single().time;
        var t2 = Playing(audio, "sync2").Single().time;
        Assert.True(t1 > 0.4f);
        Assert.Equal(t1, t2, 2);
        // Stopping sync stops the first synced SE as well.
        test.OnSyncSEStopButtonClick();
        Assert.Empty(Playing(audio, "sync1"));

        test.OnLoopSeButtonClick();
        // Two seconds later, the looping rain clip still plays on a single source.
        EngineHost.StepSeconds(2);
        Assert.Single(Playing(audio, "FireFighter/rain_loop"));
        test.OpLoopSeStopButtonClick();
        Assert.Empty(Playing(audio, "FireFighter/rain_loop"));

        test.OnBgmButtonClick();
        test.OnSeButtonClick();
        // BGM and SE requests are recorded by name in PlayedSounds.
        Assert.Contains("BGM_a", EngineHost.PlayedSounds);
        Assert.Contains("sampleSE", EngineHost.PlayedSounds);
    }

    [Fact]
    public void CallMethodAfterManageSECallsBackOnceTheFrameAfterTheVoiceEnds()
    {
        var audio = World.Audio();
        // Null as the second argument starts a new managed SE, and the returned handle is what the
        // waiter watches.
        var handle = audio.PlayManageSE(Clip("voice", 0.5f), null);
        var waiter = World.Make("shape", Vector3.zero, typeof(CallMethodAfterManageSE)).GetComponent<CallMethodAfterManageSE>();
        int calls = 0;
        waiter.Init(handle, () => calls++);
        // Calling Init twice with the same handle must still produce only one call.
        waiter.Init(handle, () => calls++);
        // 0.4 s falls before the 0.5 s voice ends, so there is no call yet.
        EngineHost.StepSeconds(0.4f);
        Assert.Equal(0, calls);
        Assert.True(World.StepUntil(() => !audio.IsPlayingManageSE(handle), 30));
        // The call comes on the frame after the sound stops, which is why one more frame is
        // stepped.
        EngineHost.Step();
        Assert.Equal(1, calls);

        var replaced = audio.PlayManageSE(Clip("voice2", 1f), null);
        waiter.Init(replaced, () => calls++);
        // Passing the handle replaces its sound; the waiter treats that as the end and calls back
        // after one frame.
        audio.PlayManageSE(Clip("voice3", 1f), replaced);
        EngineHost.Step();
        Assert.Equal(2, calls);
    }

    /// <summary>
    /// Builds a 2D body with a box collider, TSElement and the given touch parts, left inactive so
    /// each test can configure it first; gravity 0 and drag 10 mean it only moves when pushed and
    /// settles quickly.
    /// </summary>
    static Rigidbody2D Body(Vector3 position, params Type[] parts)
    {
        var go = World.Inactive("body", null, typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(TSElement));
        go.transform.position = position;
        foreach (var t in parts) go.AddComponent(t);
        var rb = go.GetComponent<Rigidbody2D>();
        rb.gravityScale = 0;
        rb.drag = 10;
        return rb;
    }

    [Fact]
    public void DraggedBodyFollowsTheFingerAndSnapsBackOnRelease()
    {
        World.Camera2D();
        var rb = Body(Vector3.zero, typeof(TSDragable), typeof(TSPositionSnap));
        rb.GetComponent<TSPositionSnap>().snapAreaRad = 5;
        rb.gameObject.SetActive(true);

        // Grabbing 0.2 right of centre and moving to 3.2 should carry the body about 3 units while
        // keeping that offset; the range 2.8 to 3.2 allows 0.2 either side.
        EngineHost.PressAt(0, new Vector3(0.2f, 0, 0));
        EngineHost.Step();
        EngineHost.MoveTo(0, new Vector3(3.2f, 0, 0));
        EngineHost.Step(10);
        Assert.InRange(rb.transform.position.x, 2.8f, 3.2f);
        EngineHost.ReleasePointer(0);
        // Released 3 units out, inside snap radius 5, the body returns to 0 within three seconds.
        EngineHost.StepSeconds(3);
        Assert.Equal(0f, rb.transform.position.x, 1);
    }

    [Fact]
    public void DragOnAHandleMovesItsTargetWhichReturnsAndStopsOnRelease()
    {
        World.Camera2D();
        var target = Body(new Vector3(3, 0, 0));
        target.gameObject.SetActive(true);
        var handle = World.Inactive("handle", null, typeof(BoxCollider2D), typeof(TSElement), typeof(TSDragableOther));
        // The handle drags the target body, and on release it returns the target to its start and
        // stops it.
        handle.GetComponent<TSDragableOther>().Set("dragTarget", target.GetComponent<TSElement>())
            .Set("releaseToRuturnPos", true).Set("releaseToStop", true);
        handle.SetActive(true);

        // The press lands on the handle at the origin, while the target sits at x 3, away from the
        // finger.
        EngineHost.PressAt(0, Vector3.zero);
        EngineHost.Step();
        EngineHost.MoveTo(0, new Vector3(0, 2, 0));
        EngineHost.Step(5);
        Assert.True(target.transform.position.y > 0.5f);
        // A velocity given just before release must be cleared, and the position must go back to
        // (3, 0, 0).
        target.velocity = new Vector2(0, 5);
        EngineHost.ReleasePointer(0);
        EngineHost.Step();
        Assert.Equal(Vector2.zero, target.velocity);
        Assert.Equal(new Vector3(3, 0, 0), target.transform.position);
    }

    [Fact]
    public void LimitedLocalBodyWithAGivenDefaultPositionStaysThereWhenReleased()
    {
        var rb = Body(new Vector3(2, 0, 0), typeof(TSDragableLimitedLocal));
        // With setDefaultOnAwake off, the default comes from defPos, the same (2, 0) the body
        // starts at, so after three frames it is still there.
        rb.GetComponent<TSDragableLimitedLocal>().Set("setDefaultOnAwake", false)
            .Set("defPos", new Vector2(2, 0)).Set("limitDistance", new Vector2(0.5f, 0.5f));
        rb.gameObject.SetActive(true);
        EngineHost.Step(3);
        Assert.Equal(new Vector3(2, 0, 0), rb.transform.localPosition);
    }

    [Fact]
    public void SortingBeginRaisesTheChildrenWhileTouchedAndRestoresEachOwnOrder()
    {
        World.Camera2D();
        var card = World.Inactive("card", null, typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(TSElement), typeof(TSSortingBegin));
        // While touched, affectChildren puts the child on layer Front at order 50 as well.
        card.GetComponent<TSSortingBegin>().Set("layerName", "Front").Set("orderInLayer", 50).Set("affectChildren", true);
        var child = World.Inactive("child", card.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        child.sortingLayerName = "Back";
        child.sortingOrder = 3;
        child.gameObject.SetActive(true);
        card.SetActive(true);

        EngineHost.PressAt(0, Vector3.zero);
        EngineHost.Step();
        Assert.Equal("Front", child.sortingLayerName);
        Assert.Equal(50, child.sortingOrder);
        EngineHost.ReleasePointer(0);
        EngineHost.Step();
        Assert.Equal("Back", child.sortingLayerName);
        Assert.Equal(3, child.sortingOrder);
        // After release, each renderer gets its own earlier values back: Back and 3 for the child,
        // order 0 for the card.
        Assert.Equal(0, card.GetComponent<SpriteRenderer>().sortingOrder);
    }

    [Fact]
    public void PausedSequenceResumesFromTheSelectedFrame()
    {
        var frames = Enumerable.Range(0, 4).Select(i => World.Make("frame" + i, Vector3.zero, typeof(SpriteRenderer))).ToArray();
        var go = World.Inactive("walker");
        var soc = go.AddComponent<SequencialObjectController>();
        // At 10 fps each frame lasts 0.1 s, across four looping frames.
        soc.seqObjList = new[] { new SequencialObject { name = "walk", objList = frames, loopable = true, fps = 10 } };
        soc.awakeSeq = "walk";
        go.SetActive(true);

        // Pausing with index 2 selects frame 2, and ten frames of pause must not move it on.
        soc.PauseSequence(true, 2);
        EngineHost.Step(10);
        soc.PauseSequence(false);
        // 0.12 s after resuming is one frame past 2, so only frame 3 is enabled.
        EngineHost.StepSeconds(0.12f);
        Assert.Equal(new[] { false, false, false, true }, frames.Select(f => f.GetComponent<SpriteRenderer>().enabled).ToArray());
    }

    [Fact]
    public void RotatedBodyTurnsTheShortWayAcrossTheBackAndScaleSnapsOnEveryAxis()
    {
        World.Camera2D();
        var rb = Body(Vector3.zero, typeof(TSDragableRotate), typeof(TSScaleSnap));
        // With a 4 by 1 collider, a press at x -1.9 lands near the left end.
        rb.GetComponent<BoxCollider2D>().size = new Vector2(4, 1);
        rb.angularDrag = 10;
        rb.gameObject.SetActive(true);

        // Moving from (-1.9, -0.1) to (-1.9, 0.1) takes the finger's angle around the centre from
        // about -177 to about 177 degrees; the short way is about 6 degrees clockwise, not 354 the
        // long way, hence a rotation between -15 and 0.
        EngineHost.PressAt(0, new Vector3(-1.9f, -0.1f, 0));
        EngineHost.Step();
        EngineHost.MoveTo(0, new Vector3(-1.9f, 0.1f, 0));
        EngineHost.StepSeconds(1);
        Assert.InRange(rb.rotation, -15f, 0f);
        EngineHost.ReleasePointer(0);

        // With the scale halved after release, the scale snap must bring every axis back to 1, z
        // included.
        rb.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        EngineHost.StepSeconds(3);
        Assert.Equal(Vector3.one, rb.transform.localScale);
        Assert.Equal(1f, rb.transform.localScale.z);
    }

    [Fact]
    public void TouchMessageEntriesFireOncePerEventInListOrder()
    {
        World.Camera2D();
        var go = World.Inactive("button", null, typeof(BoxCollider2D), typeof(TSElement), typeof(TSMessage));
        var calls = new System.Collections.Generic.List<string>();
        var began = new TSMessage.MessageEvent();
        // Only the began listener records the pointer id, and the tap uses pointer 0.
        began.AddListener(e => calls.Add("began" + e.pointerId));
        var ended = new TSMessage.MessageEvent();
        ended.AddListener(e => calls.Add("end"));
        // The list has the end entry before began, with a null between them; each tap still gives
        // began and then end, and the null entry is passed over.
        go.GetComponent<TSMessage>().dataList = new[]
        {
            new TSMessage.MessageData { eventType = TSEventType.TouchEnd, messageEvent = ended },
            null,
            new TSMessage.MessageData { eventType = TSEventType.TouchBegan, messageEvent = began },
        };
        go.SetActive(true);

        // Two taps give four calls, one per event per tap.
        EngineHost.Tap(Vector3.zero);
        EngineHost.Tap(Vector3.zero);
        Assert.Equal(new[] { "began0", "end", "began0", "end" }, calls);
    }

    [Fact]
    public void CallEventTestEndsTheTouchOfAnElementAFingerStillHoldsAfterItsTime()
    {
        World.Camera2D();
        var element = World.Make("element", Vector3.zero, typeof(BoxCollider2D), typeof(TSElement)).GetComponent<TSElement>();
        // Pointer 2 presses the element before CallEventTest exists, and its 0.5 s time counts
        // from when it is made.
        EngineHost.PressAt(2, Vector3.zero);
        EngineHost.Step();
        Assert.True(element.isGrabbed);
        World.Make("caller", Vector3.zero, typeof(CallEventTest)).GetComponent<CallEventTest>().time = 0.5f;
        EngineHost.StepSeconds(0.4f);
        Assert.True(element.isGrabbed);
        // 0.6 s in total passes the 0.5 s limit, so the touch ends even though the finger is still
        // down.
        EngineHost.StepSeconds(0.2f);
        Assert.False(element.isGrabbed);
    }

    [Fact]
    public void RecursiveCallEventReachesTheTargetAndEachDescendantOnce()
    {
        var calls = new System.Collections.Generic.List<string>();
        Transform parent = null;
        // Builds root, child and grandchild, each parented to the one before and each recording
        // its own name on TouchBegan.
        foreach (var name in new[] { "root", "child", "grandchild" })
        {
            var go = World.Inactive(name, parent, typeof(TSElement), typeof(TSMessage));
            var began = new TSMessage.MessageEvent();
            began.AddListener(e => calls.Add(name));
            go.GetComponent<TSMessage>().dataList = new[] { new TSMessage.MessageData { eventType = TSEventType.TouchBegan, messageEvent = began } };
            go.SetActive(true);
            parent = go.transform;
        }
        // Passing true takes in descendants: each one receives the event once, parent before
        // child.
        TSCallEvent.Execute(GameObject.Find("root"), TSEventType.TouchBegan, true);
        Assert.Equal(new[] { "root", "child", "grandchild" }, calls);
    }

    /// <summary>
    /// Counts pixels whose red channel is below 1, which are the painted ones on this canvas.
    /// </summary>
    static int Painted(Texture2D tex) { return tex.GetPixels().Count(c => c.r < 1); }

    [Fact]
    public void SpaceKeyStampsTheBrushAndCopiesTheMask()
    {
        World.Camera2D();
        var brush = new Texture2D(4, 4);
        // A solid 4 by 4 black brush, so one stamp paints 16 pixels.
        brush.SetPixels(Enumerable.Repeat(Color.black, 16).ToArray());
        var canvas = World.Inactive("canvas", null, typeof(MobilePaintCustom), typeof(MeshCollider));
        canvas.transform.position = new Vector3(0, 0, 5);
        canvas.transform.localScale = new Vector3(4, 4, 1);
        canvas.GetComponent<MobilePaintCustom>().customBrush = brush;
        canvas.SetActive(true);
        var paint = canvas.GetComponent<MobilePaintCustom>();
        var pen = World.Make("pen", Vector3.zero, typeof(BoxCollider2D), typeof(TSElement), typeof(MobilePaintCustomBrush));
        var spawner = World.Make("spawner", Vector3.zero, typeof(InstantiateTest)).GetComponent<InstantiateTest>();
        spawner.mask = World.Make("mask", Vector3.zero);

        // Space stamps the brush once and makes one clone of the mask.
        EngineHost.PressKey(KeyCode.Space);
        EngineHost.Step(3);
        Assert.Equal(16, Painted(paint.tex));
        Assert.Equal(1, UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == "mask(Clone)"));

        EngineHost.ReleaseKey(KeyCode.Space);
        EngineHost.Tap(Vector3.zero);
        // A tap at the origin adds between 1 and 16 new pixels, since a second stamp may overlap
        // the first.
        Assert.InRange(Painted(paint.tex), 17, 32);
        pen.transform.position = new Vector3(3, 3, 0);
        var before = Painted(paint.tex);
        // With the pen moved to (3, 3), a tap there paints nothing.
        EngineHost.Tap(new Vector3(3, 3, 0));
        Assert.Equal(before, Painted(paint.tex));
    }

    [Fact]
    public void EasingCurvesStartAtFromAndEndAtToExceptTheLoops()
    {
        foreach (EaserEase e in Enum.GetValues(typeof(EaserEase)))
        {
            // Every curve starts at the from value, 2, at time 0.
            Assert.Equal(2f, Easer.Ease(e, 2, 6, 0), 3);
            // RacerJump and SinLoop come back to 2 at time 1, and every other curve ends at 6.
            var end = e == EaserEase.RacerJump || e == EaserEase.SinLoop ? 2f : 6f;
            Assert.Equal(end, Easer.Ease(e, 2, 6, 1), 3);
        }
        Assert.True(Easer.Ease(EaserEase.RacerJump, 0, 1, 0.5f) > 0.9f, "the jump is highest half way");
        // Ease2 takes a value in place of a time: 11 is a quarter of the way from 10 to 14, so it
        // must match Ease at 0.25.
        Assert.Equal(Easer.Ease(EaserEase.InSine, 10, 14, 0.25f), Easer.Ease2(EaserEase.InSine, 10, 14, 11), 4);
        // At time 1 each axis reaches its target exactly, including the unchanged y of 2.
        Assert.Equal(new Vector3(6, 2, 6), Easer.EaseVector3(EaserEase.OutCubic, new Vector3(2, 2, 2), new Vector3(6, 2, 6), 1));
    }

    [Fact]
    public void EaserRotateSpinsWholeTurnsAndEaserScaleLandsOnItsTarget()
    {
        var go = World.Make("wheel", Vector3.zero, typeof(EaserRotate), typeof(EaserScale));
        var rotate = go.GetComponent<EaserRotate>();
        // Flat easing over a full 720-degree spin.
        rotate._ease = EaserEase.Flat;
        rotate.EaseRotate(new Vector3(0, 0, 720));
        Assert.True(rotate.isRotating);
        float turned = 0, last = 0;
        while (rotate.isRotating)
        {
            EngineHost.Step();
            // eulerAngles wraps into 0 to 360, so each frame's change is mapped into -180 to 180
            // before summing; from 350 to 10, (10 - 350) % 360 is -340, plus 540 is 200, % 360 is
            // 200, and minus 180 gives 20.
            turned += ((go.transform.eulerAngles.z - last) % 360 + 540) % 360 - 180;
            last = go.transform.eulerAngles.z;
        }
        // Two whole turns must add up to 720 degrees.
        Assert.Equal(720f, turned, 0);

        var scale = go.GetComponent<EaserScale>();
        scale.EaseScale(new Vector3(2, 3, 1));
        Assert.True(scale.isMoving);
        // The scale ease has up to 120 frames to finish exactly on (2, 3, 1).
        Assert.True(World.StepUntil(() => !scale.isMoving, 120));
        Assert.Equal(new Vector3(2, 3, 1), go.transform.localScale);
    }

    [Fact]
    public void PaintCanvasBlankRateCountsEachErasedPixelOnce()
    {
        var base_ = new Texture2D(100, 100);
        base_.SetPixels(Enumerable.Repeat(Color.white, 10000).ToArray());
        var stamp = new Texture2D(10, 10);
        stamp.SetPixels(Enumerable.Repeat(Color.white, 100).ToArray());
        var go = World.Inactive("canvas", null, typeof(PaintCanvas));
        go.GetComponent<PaintCanvas>().baseTexture = base_;
        go.SetActive(true);
        var canvas = go.GetComponent<PaintCanvas>();

        // A 10 by 10 stamp at the centre of a 100 by 100 canvas erases 100 of 10000 pixels, a rate
        // of 0.01.
        canvas.TempleteErase(new Vector2(50, 50), new Vector2(50, 50), 0, stamp);
        Assert.Equal(0.01f, canvas.blankRate, 4);
        // The same stamp turned 45 degrees over the same spot adds only pixels not already erased,
        // so the rate lands between 0.0101 and 0.02.
        canvas.TempleteErase(new Vector2(50, 50), new Vector2(50, 50), 45, stamp);
        Assert.InRange(canvas.blankRate, 0.0101f, 0.02f);
        // Erased pixels have alpha 0; ResetCanvas takes the rate back to 0 and the pixel back to
        // alpha 1.
        Assert.Equal(0f, canvas.tex.GetPixel(50, 50).a);
        canvas.ResetCanvas();
        Assert.Equal(0f, canvas.blankRate);
        Assert.Equal(1f, canvas.tex.GetPixel(50, 50).a);
    }
}
