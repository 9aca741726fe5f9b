/*
 * Checks the shared base of the game. It covers how SceneLoader handles requests and its delay,
 * the one-instance rule for AudioManager and SceneLoader, and grabbing by TSElement and
 * TSElementSingle. Every test starts from World.Reset. Scenes are registered with EngineHost as
 * callbacks that record each build, so a load is seen through that list and through
 * OnLoadComplete.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The ground every job stands on: the scene loader, singletons and the touch element, as the game joins them.</summary>
public class CoreTests
{
    public CoreTests() { World.Reset(); }

    /// <summary>
    /// Lists each scene as Scenes/&lt;name&gt;.unity in a SceneInfoObject and sets it on the loader
    /// before activation, so the loader wakes with its list.
    /// </summary>
    static SceneLoader MakeSceneLoader(params string[] scenes)
    {
        var info = ScriptableObject.CreateInstance<SceneInfoObject>();
        foreach (var s in scenes) info.sceneInfoList.Add(new SceneInfo { path = "Scenes/" + s + ".unity" });
        var go = World.Inactive("SceneLoader", null, typeof(SceneLoader));
        var loader = go.GetComponent<SceneLoader>().Set("sceneInfoObj", info);
        go.SetActive(true);
        return loader;
    }

    [Fact]
    public void SceneLoaderRefusesASecondRequestAndCompletesAfterTheActivationDelay()
    {
        var built = new List<string>();
        EngineHost.RegisterScene("Boot", () => built.Add("Boot"));
        EngineHost.RegisterScene("SceneA", () => built.Add("SceneA"));
        var loader = MakeSceneLoader("Boot", "SceneA");
        var completed = new List<string>();
        loader.OnLoadComplete.AddListener(l => completed.Add(l.name));
        EngineHost.Step();

        var request = new SceneLoader.LoadRequest { level = new SceneLoader.Level { name = "SceneA" }, duration = 0.5f };
        // The first request is accepted, a second one while it is pending gets AlreadyLoading, and
        // a null request gets InvalidRequest through Instance, which is this loader.
        Assert.Equal(SceneLoader.RequestResult.Success, loader.LoadLevelAsync(request));
        Assert.Equal(SceneLoader.RequestResult.AlreadyLoading, loader.LoadLevelAsync("SceneA"));
        Assert.Equal(SceneLoader.RequestResult.InvalidRequest, SceneLoader.Instance.LoadLevelAsync((SceneLoader.LoadRequest)null));

        // At 0.4 s of a 0.5 s delay no scene has been built yet; completion follows within 60 more
        // frames.
        EngineHost.StepSeconds(0.4f);
        Assert.Empty(built);
        Assert.True(World.StepUntil(() => completed.Count > 0, 60));
        Assert.Equal(new[] { "SceneA" }, built);
        Assert.Equal("SceneA", loader.currentLevel.name);
        // Unity's bool conversion of the loader is still true after the new scene is built.
        Assert.True(loader, "the loader survives the load");
        // Once a load is complete, a new request is accepted again.
        Assert.Equal(SceneLoader.RequestResult.Success, loader.LoadLevelAsync("Boot"));

        Assert.True(World.StepUntil(() => completed.Count > 1, 10));
        // The duration equals one frame's deltaTime: a delay used up in exactly one frame must
        // still complete.
        var oneFrame = new SceneLoader.LoadRequest { level = new SceneLoader.Level { name = "SceneA" }, duration = Time.deltaTime };
        Assert.Equal(SceneLoader.RequestResult.Success, loader.LoadLevelAsync(oneFrame));
        Assert.True(World.StepUntil(() => completed.Count > 2, 10), "a delay that one frame uses up exactly");
    }

    [Fact]
    public void SingletonKeepsTheFirstInstanceAndDestroysASecond()
    {
        var first = World.Audio();
        // A second AudioManager is created; after one frame the first stays as Instance and only
        // the second component is destroyed.
        var second = World.Audio();
        EngineHost.Step();
        Assert.Same(first, AudioManager.Instance);
        Assert.True(first);
        Assert.False(second, "the second component is destroyed");

        var loader = MakeSceneLoader();
        var other = MakeSceneLoader();
        EngineHost.Step();
        Assert.Same(loader, SceneLoader.Instance);
        // For SceneLoader the duplicate's whole GameObject is destroyed, not just the component.
        Assert.False(other.gameObject, "a second loader destroys its object");
    }

    [Fact]
    public void TouchElementIsGrabbedOnPointerDownOverItsColliderAndReleasedOnUp()
    {
        World.Camera2D();
        var go = World.Make("element", new Vector3(2, 1, 0), typeof(BoxCollider2D), typeof(TSElement));
        var element = go.GetComponent<TSElement>();

        // Pointer 3 pressed away from the collider at (2, 1) does not grab the element.
        EngineHost.PressAt(3, new Vector3(-3, -3, 0));
        EngineHost.Step(2);
        Assert.False(element.isGrabbed, "a press elsewhere does not grab it");
        EngineHost.ReleasePointer(3);
        EngineHost.Step(2);

        // A press over the collider grabs the element within one frame and records pointer id 3.
        EngineHost.PressAt(3, new Vector3(2, 1, 0));
        EngineHost.Step();
        Assert.True(element.isGrabbed);
        Assert.Equal(3, element.Pointer.Id);
        EngineHost.ReleasePointer(3);
        EngineHost.Step();
        // Release clears isGrabbed on the next frame; Pointer becomes null one frame later.
        Assert.False(element.isGrabbed);
        EngineHost.Step();
        Assert.Null(element.Pointer);
    }

    [Fact]
    public void SingleGrabElementDisabledWhileHeldLetsAnotherBeGrabbed()
    {
        World.Camera2D();
        var held = World.Make("held", new Vector3(-2, 0, 0), typeof(BoxCollider2D), typeof(TSElementSingle)).GetComponent<TSElementSingle>();
        var other = World.Make("other", new Vector3(2, 0, 0), typeof(BoxCollider2D), typeof(TSElementSingle)).GetComponent<TSElementSingle>();
        // Pointer 0 grabs held; pointer 1 on the other element is ignored while held has it.
        EngineHost.PressAt(0, held.transform.position);
        EngineHost.Step();
        EngineHost.PressAt(1, other.transform.position);
        EngineHost.Step();
        Assert.True(held.isGrabbed);
        Assert.False(other.isGrabbed, "one single-grab element at a time");

        // Disabling held frees the grab, so the next press on the other element takes it.
        held.enabled = false;
        EngineHost.ReleasePointer(1);
        EngineHost.Step();
        EngineHost.PressAt(1, other.transform.position);
        EngineHost.Step();
        Assert.True(other.isGrabbed);
    }
}
