/*
 * Plays through the clothes-shop scene with simulated drags and taps: stocking a rack top, pulling
 * the rope to fit it, dragging the customer off, and bursting the outfit with taps. Build makes a
 * stocker, a rope with limitDistance (0, 1), one displayed top at Rack and an undisplayed spare at
 * x 60, a shape, two customer prefabs and two curtains, then steps until SELECT. Tests read the
 * scene state, the stocker's slot, sprite renderers and played sound names. The fixed positions
 * are shared by the helpers and the assertions, and seed 3 makes random choices repeat.
 */
using System;
using UnityEngine;
using Xunit;
using static BakeryTests;
using State = BoutiqueStateManager.SceneState;

/// <summary>G03 Boutique: stock clothes, pull the rope, the customer wears them; drag the customer off for the next.</summary>
public class BoutiqueTests : IDisposable
{
    /// <summary>
    /// Customers are eased to Stand, the displayed top starts at Rack, the stocker sits at StockAt
    /// and the rope at RopeAt; Parked items are expected near (50, 0, 0).
    /// </summary>
    static readonly Vector3 Stand = new Vector3(0, -0.5f, 0), Rack = new Vector3(5, 2, 0), StockAt = new Vector3(5, -3, 0), RopeAt = new Vector3(-5, 3, 0);

    BoutiqueStateManager sm;
    BoutiqueItemStocker stocker;
    TSBoutiqueDisplayItem item, spare;
    Transform rope;

    public BoutiqueTests() { World.Reset(); UnityEngine.Random.InitState(3); }
    public void Dispose() { Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Exception")); }

    /// <summary>
    /// Shared physics setup: a collider of the given size plus a Rigidbody2D with no gravity and
    /// drag 5 on both linear and angular motion, left inactive for the caller to finish and
    /// activate.
    /// </summary>
    static GameObject Body(string name, Vector3 pos, Vector2 size, params Type[] comps)
    {
        var go = World.Inactive(name, null, comps);
        go.transform.position = pos;
        go.AddComponent<BoxCollider2D>().size = size;
        var rb = go.AddComponent<Rigidbody2D>();
        rb.gravityScale = 0;
        rb.drag = rb.angularDrag = 5;
        return go;
    }

    static GameObject Customer(string name)
    {
        var c = Body(name, Vector3.zero, new Vector2(2, 4), typeof(TSElement), typeof(BoutiqueCustomer), typeof(TSDragable), typeof(TSPositionSnap), typeof(EaserMove));
        // The chained assignment disables both TSElement and TSPositionSnap on the prefab.
        c.GetComponent<TSElement>().enabled = c.GetComponent<TSPositionSnap>().enabled = false;
        // With moveOnAwake and tgtPos set to Stand, the first test expects the current customer to
        // be exactly at Stand after Build.
        c.GetComponent<EaserMove>().moveOnAwake = true;
        c.GetComponent<EaserMove>().tgtPos = Stand;
        // Five expressions: index 0 "plain" is expected after an empty fitting, and index 4
        // "wearOff" after the burst.
        BookStoreTests.Selector(Child(c.transform, "chara", Vector3.zero), "plain", "smile", "dressed", "dressedSmile", "wearOff");
        // Worn reads this child's SpriteRenderer, which the tests expect to be enabled and tinted
        // with the item's colour once a top is put on.
        Child(c.transform, "tops", Vector3.zero, typeof(SpriteRenderer), typeof(BoutiqueWearedItem));
        var bc = c.GetComponent<BoutiqueCustomer>();
        bc.bombPrefab = EngineHost.MakePrefab(World.Inactive("bomb"));
        bc.bombSE = BookStoreTests.Clip("bomb");
        bc.Set("normalClips", new[] { "Boutique/_NA/normal" }).Set("wearedClips", new[] { "Boutique/_NA/weared" }).Set("wearOffClip", "Boutique/_NA/wearoff");
        return EngineHost.MakePrefab(c);
    }

    static TSBoutiqueDisplayItem Item(Vector3 pos, bool displayed)
    {
        var go = Body("tops", pos, Vector2.one, typeof(SpriteRenderer), typeof(TSElement), typeof(TSBoutiqueDisplayItem), typeof(TSDragableThreshold), typeof(TSPositionSnap));
        Child(go.transform, "colour", Vector3.zero, typeof(SpriteRenderer));
        go.GetComponent<TSPositionSnap>().awakePosition = true;
        go.GetComponent<TSDragableThreshold>().Set("thresholdDistance", 0.3f);
        // Three colours are configured; the fitting test compares the worn colour with
        // item.curColor, not a fixed value, so it does not depend on which colour is current.
        var it = go.GetComponent<TSBoutiqueDisplayItem>().Set("colors", new[] { new Color(1, 0, 0, 1), new Color(0, 0, 1, 1), new Color(0, 1, 0, 1) });
        it.displayPos = TSBoutiqueDisplayItem.DisplayPos.TOPS;
        // Only the rack item starts displayed; the spare is expected to move to Rack and become
        // displayed once the first item leaves the rack.
        it.isDisplayed = displayed;
        go.SetActive(true);
        return it;
    }

    static SequencialObjectController Sequences(string name, params string[] names)
    {
        var go = World.Inactive(name);
        var soc = Soc(go, names);
        go.SetActive(true);
        return soc;
    }

    void Build()
    {
        World.Camera2D();
        World.Audio();
        var st = World.Inactive("stocker", null, typeof(BoxCollider2D), typeof(BoutiqueItemStocker));
        // The stock point below is offset by −1 in z, which puts it at StockAt's own z of 0.
        st.transform.position = StockAt + Vector3.forward; // drawn behind the clothes
        st.GetComponent<BoxCollider2D>().size = new Vector2(4, 2);
        stocker = st.GetComponent<BoutiqueItemStocker>();
        stocker.topsItemArray = new[] { "tops" };
        stocker.topsStockPos = Child(st.transform, "topsPos", -Vector3.forward).transform;
        st.SetActive(true);

        var r = Body("rope", RopeAt, new Vector2(0.6f, 2), typeof(TSElement), typeof(TSDragableLimited), typeof(BoutiqueCurtainRope));
        r.GetComponent<TSDragableLimited>().Set("limitDistance", new Vector2(0, 1));
        r.SetActive(true);
        rope = r.transform;
        item = Item(Rack, true);
        spare = Item(new Vector3(60, 0, 0), false);

        var shape = World.Inactive("shape", null, typeof(BoxCollider2D), typeof(TSElement), typeof(TSBoutiqueShape));
        shape.transform.position = new Vector3(-6, -2, 0);
        Soc(shape, "greet", "glad", "curtain");
        shape.SetActive(true);

        var go = World.Inactive("BoutiqueStateManager", null, typeof(BoutiqueStateManager));
        sm = go.GetComponent<BoutiqueStateManager>();
        sm.customerPrefabArray = new[] { Customer("customerA"), Customer("customerB") };
        sm.curtainL = Sequences("curtainL", "close", "open");
        sm.curtainR = Sequences("curtainR", "close", "open");
        sm.Set("shape", shape.GetComponent<TSBoutiqueShape>());
        go.SetActive(true);
        // Build returns only once SELECT is reached within 200 frames, so every test starts with a
        // customer waiting.
        Assert.True(World.StepUntil(() => sm.state == State.SELECT, 200));
    }

    /// <summary>
    /// Unlike Hold alone, this releases the pointer and steps one frame, so the drop has been
    /// handled when it returns.
    /// </summary>
    static void DragTo(Vector3 from, Vector3 to) { BookStoreTests.Hold(from, to); EngineHost.ReleasePointer(0); EngineHost.Step(); }

    /// <summary>
    /// Drags three units straight down from wherever the rope currently is.
    /// </summary>
    void Pull() { EngineHost.Drag(rope.position, rope.position + Vector3.down * 3); }

    /// <summary>
    /// An item within 0.5 of (50, 0, 0) counts as sent off the stage.
    /// </summary>
    static bool Parked(TSBoutiqueDisplayItem it) { return Vector3.Distance(it.transform.position, new Vector3(50, 0, 0)) < 0.5f; }
    static SpriteRenderer Worn(BoutiqueCustomer c) { return c.transform.Find("tops").GetComponent<SpriteRenderer>(); }

    /// <summary>
    /// The pull must enter FITTING at once and return to SELECT within 200 frames.
    /// </summary>
    void Fit()
    {
        Pull();
        Assert.Equal(State.FITTING, sm.state);
        Assert.True(World.StepUntil(() => sm.state == State.SELECT, 200));
    }

    [Fact]
    public void AStockedTopIsWornBehindTheCurtainAndTheNextCustomerComesIn()
    {
        Build();
        var first = sm.curCustomer;
        Assert.Equal(Stand, first.transform.position);
        Assert.Contains(EngineHost.PlayedSounds, s => s == "Boutique/_NA/irasshaimase" || s == "Boutique/_NA/yokoso");

        // Dragging the rack top onto the stocker fills topsStock, plays the stock sound and brings
        // the spare to Rack.
        DragTo(Rack, StockAt);
        Assert.Same(item, stocker.topsStock);
        Assert.Contains("Boutique/stock", EngineHost.PlayedSounds);
        Assert.True(spare.isDisplayed);
        Assert.Equal(Rack, spare.transform.position);

        Pull();
        Assert.Equal(State.FITTING, sm.state);
        // The worn top appears within 40 frames, while the state is still FITTING and the curtain
        // still shows "close".
        Assert.True(World.StepUntil(() => Worn(first).enabled, 40));
        Assert.Equal(State.FITTING, sm.state);
        Assert.Equal("close", sm.curtainL.curSeqObj.name);
        Assert.Equal(item.curColor, Worn(first).color);
        Assert.False(item.GetComponent<SpriteRenderer>().enabled, "the stocked item is on the customer now");
        Assert.True(World.StepUntil(() => sm.state == State.SELECT, 100));
        Assert.Equal("open", sm.curtainL.curSeqObj.name);
        // On reopening, the "Boutique/jajan" clip must be the last sound played.
        Assert.Equal("Boutique/jajan", EngineHost.PlayedSounds[EngineHost.PlayedSounds.Count - 1]);
        Assert.True(first.hasWeared);

        // Dragging the customer 4.5 units left from Stand switches the scene to CHANGE and sets
        // isExit.
        DragTo(Stand, Stand + Vector3.left * 4.5f);
        Assert.Equal(State.CHANGE, sm.state);
        Assert.True(first.isExit);
        Assert.True(World.StepUntil(() => sm.state == State.SELECT, 200));
        Assert.NotEqual(first.name, sm.curCustomer.name);
        Assert.Equal(Stand, sm.curCustomer.transform.position);
        Assert.Contains("Boutique/_NA/arigato", EngineHost.PlayedSounds);
        // The new customer starts with an empty stock and no worn top.
        Assert.Null(stocker.topsStock);
        Assert.False(Worn(sm.curCustomer).enabled);
        // Three seconds later the old customer compares false, as a destroyed Unity object does.
        EngineHost.StepSeconds(3);
        Assert.False(first, "the old customer is gone");
    }

    [Fact]
    public void ThreeQuickTapsOnADressedCustomerBurstTheOutfit()
    {
        Build();
        var c = sm.curCustomer;
        DragTo(Rack, StockAt);
        Fit();
        // Two quick taps leave the outfit on; the third removes it, empties the stock, parks the
        // item and shows expression 4.
        EngineHost.Tap(Stand);
        EngineHost.Tap(Stand);
        Assert.True(c.hasWeared);
        EngineHost.Tap(Stand);
        Assert.False(c.hasWeared);
        Assert.False(Worn(c).enabled);
        Assert.Null(stocker.topsStock);
        Assert.True(Parked(item));
        Assert.Equal(4, c.GetComponentInChildren<ActiveObjectSelector>().curObjIndex);
        Assert.NotNull(GameObject.Find("bomb(Clone)"));
        Assert.Contains("bomb", EngineHost.PlayedSounds);
        Assert.Contains("Boutique/_NA/wearoff", EngineHost.PlayedSounds);
        Assert.Equal(State.SELECT, sm.state);
    }

    [Fact]
    public void AnEmptyFittingUndressesTheCustomer()
    {
        Build();
        var c = sm.curCustomer;
        DragTo(Rack, StockAt);
        Fit();
        Assert.True(c.hasWeared);
        // A second drag from Rack picks up the spare, which moved there after the first top was
        // stocked.
        DragTo(Rack, StockAt);
        Assert.Same(spare, stocker.topsStock);
        // Dragging the spare four units above StockAt takes it out of the stock and parks it.
        DragTo(spare.transform.position, StockAt + Vector3.up * 4);
        Assert.Null(stocker.topsStock);
        Assert.True(Parked(spare));
        // Fitting with nothing stocked removes the worn top and returns the customer to expression
        // 0.
        Fit();
        Assert.False(c.hasWeared);
        Assert.False(Worn(c).enabled);
        Assert.Equal(0, c.GetComponentInChildren<ActiveObjectSelector>().curObjIndex);
    }

    [Fact]
    public void ATappedRackItemGivesWayToASpare()
    {
        Build();
        // A tap with no drag parks the rack item and brings in the spare without stocking anything
        // or playing the stock sound.
        EngineHost.Tap(Rack);
        Assert.True(Parked(item));
        Assert.False(item.isDisplayed);
        Assert.True(spare.isDisplayed);
        Assert.Equal(Rack, spare.transform.position);
        Assert.Null(stocker.topsStock);
        Assert.DoesNotContain("Boutique/stock", EngineHost.PlayedSounds);
    }
}
