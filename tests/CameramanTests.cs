/*
 * Exercises the photo scene: mobs appear at fixed slots, tapping or swiping makes them smile, and
 * tapping the shape takes a picture. With a single unsmiling mob the shot fails. The constructor
 * builds everything and activates the shape and CameramanMain last, so each test only waits and
 * acts. Eight root lists hold one to eight SpriteRenderers at Slot positions, and round n is
 * expected to show n mobs, up to eight. A render camera with an 8 by 4 target texture and a fixed
 * backdrop colour lets AssertShot check the captured picture's size and one pixel.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>G04 Cameraman: make every mob smile, then press the shutter on the shape while they all do.</summary>
public class CameramanTests
{
    readonly CameramanMain main;
    readonly ActiveObjectSelector shapePoses;
    readonly GameObject chanceSign;
    static readonly Vector3 ShapePos = new Vector3(0, -3, 0);
    static readonly Color Backdrop = new Color(0.2f, 0.6f, 0.4f, 1f);

    /// <summary>
    /// One tenth of a second of mono audio at 44100 Hz, which is 4410 samples.
    /// </summary>
    static AudioClip Clip(string name) { return AudioClip.Create(name, 4410, 1, 44100, false); }
    static AudioClip[] Clips(string name) { return new[] { Clip(name) }; }
    /// <summary>
    /// Slots are two units apart starting at x −7, so slot 0 is at −7 and slot 7 at 7, all at y 1.
    /// </summary>
    static Vector3 Slot(int i) { return new Vector3(-7 + 2 * i, 1, 0); }

    /// <summary>
    /// Creates count active children named after the parent plus an index and makes the first one
    /// the default, so shape poses are indexed 0 to 2.
    /// </summary>
    static ActiveObjectSelector Selector(GameObject go, int count)
    {
        var aos = go.AddComponent<ActiveObjectSelector>();
        aos.objArray = Enumerable.Range(0, count).Select(i => World.Inactive(go.name + i, go.transform, typeof(SpriteRenderer))).ToArray();
        foreach (var o in aos.objArray) o.SetActive(true);
        aos.defaultObj = aos.objArray[0];
        return aos;
    }

    public CameramanTests()
    {
        World.Reset();
        Random.InitState(4);
        World.Camera2D();
        World.Audio();

        chanceSign = World.Make("chanceSign", new Vector3(0, 4, 0), typeof(SpriteRenderer));
        var renderCam = World.Make("renderCam", new Vector3(0, 0, -10), typeof(Camera)).GetComponent<Camera>();
        // The 8 by 4 target texture and the backdrop colour are what AssertShot later reads back
        // from the captured texture.
        renderCam.targetTexture = new RenderTexture(8, 4, 24);
        renderCam.backgroundColor = Backdrop;
        var roots = new List<CameramanMain.MobRootList>();
        // k runs from 1 to 8; list k holds k renderers at slots 0 to k−1, the positions the mobs
        // are later asserted at.
        for (int k = 1; k <= 8; k++)
            roots.Add(new CameramanMain.MobRootList
            {
                mobRootList = Enumerable.Range(0, k).Select(i => World.Make("root" + k + "_" + i, Slot(i), typeof(SpriteRenderer)).GetComponent<SpriteRenderer>()).ToList()
            });

        var shape = World.Inactive("shape", null, typeof(CameramanShape));
        shape.transform.position = ShapePos;
        shape.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
        shapePoses = Selector(shape, 3);
        var picture = World.Inactive("picture", null, typeof(Animator), typeof(CameramanPicture));
        var image = World.Inactive("image", picture.transform, typeof(MeshRenderer), typeof(SortingLayer));
        image.SetActive(true);
        picture.GetComponent<CameramanPicture>().Set("pictureImageObject", image);
        shape.GetComponent<CameramanShape>()
            .Set("flashPrefab", EngineHost.MakePrefab(World.Inactive("flash"))).Set("picturePrefab", EngineHost.MakePrefab(picture))
            .Set("successNA", Clips("successNA")).Set("failNA", Clips("failNA")).Set("shutterSE", Clip("shutter")).Set("successSE", Clip("successSE"));

        var mob = World.Inactive("mob", null, typeof(CameramanMob));
        mob.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
        Selector(mob, 3);
        mob.GetComponent<CameramanMob>().Set("laughNA", Clips("laugh"));

        var go = World.Inactive("CameramanMain", null, typeof(CameramanMain));
        main = go.GetComponent<CameramanMain>()
            .Set("mobPrefabs", new List<CameramanMob> { EngineHost.MakePrefab(mob.GetComponent<CameramanMob>()) })
            .Set("mobRootLists", roots).Set("hintNA", Clips("hint")).Set("chanceSign", chanceSign).Set("renderCam", renderCam);
        // Both materials use the unlit texture shader, and the tests read their mainTexture as the
        // captured shot.
        main.failMaterial = new Material(Shader.Find("Unlit/Texture"));
        main.successMaterial = new Material(Shader.Find("Unlit/Texture"));
        shape.SetActive(true);
        go.SetActive(true);
    }

    /// <summary>
    /// Queried afresh on each read, so destroyed and newly spawned mobs are reflected.
    /// </summary>
    CameramanMob[] Mobs { get { return Object.FindObjectsOfType<CameramanMob>(); } }
    int Played(string name) { return EngineHost.PlayedSounds.Count(s => s == name); }
    bool SignShown { get { return chanceSign.GetComponent<SpriteRenderer>().enabled; } }

    void WaitForShooting() { Assert.True(World.StepUntil(() => main.state == CameramanMain.SceneState.SHOOTING, 200)); }

    /// <summary>
    /// Checks the single picture in the scene: its state, that its Animator is in the state named
    /// by trigger, that its image uses the given material, and that the shot is 8 by 4 with the
    /// backdrop colour at pixel (3, 2).
    /// </summary>
    static void AssertShot(Material material, CameramanPicture.PictureState state, string trigger)
    {
        var picture = Object.FindObjectOfType<CameramanPicture>();
        Assert.Equal(state, picture.pictureState);
        Assert.True(picture.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(trigger));
        Assert.Same(material, picture.GetComponentInChildren<MeshRenderer>().sharedMaterial);
        var shot = (Texture2D)material.mainTexture;
        Assert.Equal(new[] { 8, 4 }, new[] { shot.width, shot.height });
        Assert.Equal(Backdrop, shot.GetPixel(3, 2));
    }

    [Fact]
    public void TappedMobSmilesTheShotSucceedsAndTheNextRoundHasTwoMobs()
    {
        WaitForShooting();
        // Exactly one hint voice has played by the first SHOOTING.
        Assert.Equal(1, Played("hint"));
        // The fail material's texture is kept so the test can check that it is destroyed by the
        // next round.
        var failShot = main.failMaterial.mainTexture;
        Assert.NotNull(failShot);
        var mob = Mobs.Single();
        Assert.Equal(Slot(0), mob.transform.position);
        Assert.False(mob.isSmile);

        EngineHost.Tap(Slot(0));
        Assert.True(mob.isSmile);
        Assert.Equal(1, Played("laugh"));
        // Once the only mob smiles, the chance sign is shown.
        Assert.True(SignShown);

        EngineHost.Tap(ShapePos);
        Assert.Equal(CameramanMain.SceneState.RESULT, main.state);
        // A successful shot raises curMobNum from 1 to 2 at once.
        Assert.Equal(2, main.Get<int>("curMobNum"));
        Assert.Equal(1, Played("shutter"));
        Assert.False(SignShown);
        AssertShot(main.successMaterial, CameramanPicture.PictureState.SUCCESS, "success");
        Object.FindObjectOfType<CameramanPicture>().TwincleMake();
        EngineHost.StepSeconds(1.1f);
        // 1.1 s after the shot the shape shows pose 1 and the success effect has played once;
        // after a failed shot the pose is 2 instead.
        Assert.Equal(1, shapePoses.curObjIndex);
        Assert.Equal(1, Played("successSE"));

        // Three more seconds on, the scene is back in SETTING, the old mob and picture are
        // destroyed, and two new mobs stand at slots 0 and 1.
        EngineHost.StepSeconds(3f);
        Assert.Equal(CameramanMain.SceneState.SETTING, main.state);
        Assert.False(mob, "the mobs are cleared");
        Assert.Null(Object.FindObjectOfType<CameramanPicture>());
        Assert.Equal(new[] { Slot(0), Slot(1) }, Mobs.Select(m => m.transform.position).OrderBy(p => p.x));
        Assert.Equal(0, shapePoses.curObjIndex);
        WaitForShooting();
        // The previous round's fail texture compares false by the next SHOOTING.
        Assert.False(failShot, "the last round's shot is freed");
    }

    [Fact]
    public void ShotWithoutASmileFailsAndTheSameRoundGoesOn()
    {
        WaitForShooting();
        Assert.False(Mobs.Single().isSmile);
        EngineHost.Tap(ShapePos);
        Assert.Equal(CameramanMain.SceneState.SHOOTING, main.state);
        Assert.Equal(1, main.Get<int>("curMobNum"));
        AssertShot(main.failMaterial, CameramanPicture.PictureState.FAIL, "fail");
        EngineHost.StepSeconds(1.1f);
        // 1.1 s after a failed shot: pose 2, one fail voice, and no success effect.
        Assert.Equal(new[] { 2, 1, 0 }, new[] { shapePoses.curObjIndex, Played("failNA"), Played("successSE") });
        EngineHost.StepSeconds(2f);
        Assert.Null(Object.FindObjectOfType<CameramanPicture>());
        Assert.Single(Mobs);
    }

    [Fact]
    public void SwipingAcrossTheCrowdSmilesEveryoneAndTheCrowdStopsGrowingAtEight()
    {
        for (int round = 1; round <= 9; round++)
        {
            WaitForShooting();
            Assert.Equal(System.Math.Min(round, 8), Mobs.Length);
            // A 40-frame drag from left of slot 0 to right of slot 7 crosses every slot that up to
            // eight mobs can occupy.
            EngineHost.Drag(Slot(0) + Vector3.left, Slot(7) + Vector3.right, 40);
            Assert.True(Mobs.All(m => m.isSmile), "round " + round);
            EngineHost.Tap(ShapePos);
            Assert.Equal(CameramanMain.SceneState.RESULT, main.state);
            // 4.1 s of stepping covers the result phase, so the next loop can wait for SHOOTING
            // again.
            EngineHost.StepSeconds(4.1f);
        }
        // After nine successful rounds curMobNum stays at 8.
        Assert.Equal(8, main.Get<int>("curMobNum"));
    }
}
