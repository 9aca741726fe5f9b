/*
 * Exercises the shop screen and asset bundle updates on services built per test. BuildServices
 * creates the scene loader with a three-scene table, the AWS and analytics managers, the purchase
 * manager, audio and a dialog resource, and BuildShop adds two item panels and the purchase state
 * manager on top. Files supply every source: S3Object writes into the bucket folder under tmp,
 * Persistent into the loader's persistent folder, and streamingBasePath into streaming assets.
 * Purchases go unpaid, so owned goods come from StoreInventory.SetBalance. Frames are driven with
 * EngineHost.Step and World.StepUntil, and outcomes are read from panels, dialogs, analytics hits
 * and files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J05 Shop (and IAPTest) over the unpaid billing stand-in; J04 bundle update and bundle scene loads.</summary>
public class ShopTests : IDisposable
{
    /// <summary>
    /// One folder per test holds the persistent data and, under s3, the bucket root.
    /// </summary>
    readonly string tmp = Path.Combine(Path.GetTempPath(), "shop-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Both variables are captured before the constructor overwrites them, so Dispose can restore
    /// each one.
    /// </summary>
    readonly string oldData = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA"), oldS3 = Environment.GetEnvironmentVariable("AWS_S3_STANDIN_ROOT");
    /// <summary>
    /// Names of scenes whose build callback ran, in order.
    /// </summary>
    readonly List<string> built = new List<string>();
    /// <summary>
    /// Kept so a test can change the table after the services start or pass one of its entries to
    /// an update request.
    /// </summary>
    SceneInfoObject info;
    /// <summary>
    /// Filled by BuildShop in the same order the panels go into the pair list.
    /// </summary>
    PurchaseItemPanel[] panels = new PurchaseItemPanel[2];
    GameObject processing;

    public ShopTests()
    {
        World.Reset();
        Environment.SetEnvironmentVariable("UNITY_STANDIN_DATA", tmp);
        Environment.SetEnvironmentVariable("AWS_S3_STANDIN_ROOT", Path.Combine(tmp, "s3"));
        // The Forest scene is registered with a callback that records its name in built; the load
        // test expects exactly one entry.
        EngineHost.RegisterScene("Forest", () => built.Add("Forest"), true);
    }

    public void Dispose()
    {
        World.Reset();
        Environment.SetEnvironmentVariable("UNITY_STANDIN_DATA", oldData);
        Environment.SetEnvironmentVariable("AWS_S3_STANDIN_ROOT", oldS3);
        if (Directory.Exists(tmp)) Directory.Delete(tmp, true);
    }

    static string Persistent(string name) { return Path.Combine(AssetBundleSceneLoader.persistentBasePath, name); }
    static void Write(string path, string text) { Directory.CreateDirectory(Path.GetDirectoryName(path)); File.WriteAllText(path, text); }
    /// <summary>
    /// Bucket content-bucket with key AssetBundle/Android/name, under the s3 root set in the
    /// constructor.
    /// </summary>
    string S3Object(string name) { return Path.Combine(tmp, "s3", "content-bucket", "AssetBundle", "Android", name); }
    /// <summary>
    /// Looked up on each use, so it finds whichever dialog exists now, or null before one has been
    /// made.
    /// </summary>
    static DialogWindow Dialog { get { return UnityEngine.Object.FindObjectOfType<DialogWindow>(); } }
    static string DialogText(string field) { return Dialog.Get<Text>(field).text; }
    /// <summary>
    /// The analytics hits recorded so far, reached through the manager's private googleAnalytics
    /// field.
    /// </summary>
    static IList<string> Hits { get { return AnalyticsManager.Instance.Get<GoogleAnalyticsV4>("googleAnalytics").Hits; } }

    /// <summary>
    /// Creates the object inactive and then activates it, so it wakes already under its parent with
    /// all its components.
    /// </summary>
    static GameObject Child(string name, Transform parent, params Type[] types)
    {
        var go = World.Inactive(name, parent, types);
        go.SetActive(true);
        return go;
    }

    /// <summary>The engine content Resources "Menu/DialogWindow": a dialog with its texts, buttons and indicator.</summary>
    static void RegisterDialogPrefab()
    {
        // Built under an inactive root so none of the parts wake while the template is assembled.
        var go = World.Inactive("DialogWindow", null, typeof(DialogWindow));
        var root = Child("root", go.transform).transform;
        var yesno = Child("yesno", root);
        var ok = Child("ok", root);
        Func<string, Transform, Text> text = (n, p) => Child(n, p, typeof(Text)).GetComponent<Text>();
        // The fields wired here are the ones the tests read; yesnoBtnObject and okBtnObject are
        // separate groups under root, and okButtonText sits inside the ok group.
        go.GetComponent<DialogWindow>().Set("rootObject", root.gameObject).Set("titleText", text("title", root))
            .Set("messageText", text("message", root)).Set("lowMessageText", text("lowMessage", root))
            .Set("yesButtonText", text("yes", yesno.transform)).Set("noButtonText", text("no", yesno.transform))
            .Set("okButtonText", text("okLabel", ok.transform)).Set("yesnoBtnObject", yesno).Set("okBtnObject", ok)
            .Set("indicatorImage", Child("indicator", root, typeof(Image)).GetComponent<Image>());
        // Registered under the resource path Menu/DialogWindow, so a request for that path yields
        // this object.
        EngineHost.RegisterResource("Menu/DialogWindow", go);
    }

    /// <summary>The persistent objects: loader with its bundle table, store, S3, analytics, audio and the dialog prefab.</summary>
    void BuildServices(bool included, int s3Timeout = 2)
    {
        // A new table for each test, kept in info.
        info = ScriptableObject.CreateInstance<SceneInfoObject>();
        info.useAssetBundle = true;
        info.isAssetBundleIncluded = included;
        // Top is a plain scene, while Forest and Sea are bundle scenes in two content packs;
        // Forest has no version set and its bundle is expected as forest-android-1.0.0, and Sea's
        // as sea-android-2.0.0.
        info.sceneInfoList.Add(new SceneInfo { path = "Scenes/Top.unity" });
        info.sceneInfoList.Add(new SceneInfo { path = "Assets/Scenes/Forest.unity", isAssetBundle = true, contentPackType = SceneInfo.ContentPackType.Pack_1 });
        info.sceneInfoList.Add(new SceneInfo { path = "Assets/Scenes/Sea.unity", isAssetBundle = true, contentPackType = SceneInfo.ContentPackType.Pack_2, assetBundleVersion = "2.0.0" });
        // SceneLoader and AssetBundleSceneLoader share one object: the table goes to the first,
        // and the bucket and timeout go to the second.
        var loader = World.Inactive("SceneLoader", null, typeof(SceneLoader), typeof(AssetBundleSceneLoader));
        loader.GetComponent<SceneLoader>().Set("sceneInfoObj", info);
        loader.GetComponent<AssetBundleSceneLoader>().Set("s3BucketName", "content-bucket").Set("s3Timeout", s3Timeout);
        var aws = World.Inactive("AWSManager", null, typeof(AWSHelper.AWSManager));
        aws.GetComponent<AWSHelper.AWSManager>().IdentityPoolId = "ap-northeast-1:guest-pool";
        var analytics = World.Inactive("AnalyticsManager", null, typeof(AnalyticsManager));
        // The analytics settings come from a prefab holding the GoogleAnalyticsV4 component whose
        // hits the tests read.
        analytics.GetComponent<AnalyticsManager>().analyticsSettingPrefab = EngineHost.MakePrefab(World.Inactive("GAv4", null, typeof(GoogleAnalyticsV4)));
        World.Make("IAPManager", Vector3.zero, typeof(IAPManager));
        World.Audio();
        // The dialog resource is registered before the managers are activated below.
        RegisterDialogPrefab();
        // These three are activated together at the end, once everything they look for exists.
        foreach (var go in new[] { loader, aws, analytics }) go.SetActive(true);
    }

    PurchaseStateManager BuildShop()
    {
        // Bundles are not included here, so any bundle update goes to S3.
        BuildServices(false);
        processing = Child("processing", null, typeof(RectTransform));
        // The pair type is a private nested type, so it is found and built through reflection; the
        // list holds two of them.
        var pairType = typeof(PurchaseStateManager).GetNestedType("ItemIdAndPanel", BindingFlags.NonPublic);
        var pairs = Array.CreateInstance(pairType, 2);
        for (int i = 0; i < 2; i++)
        {
            var go = World.Inactive("panel" + i, null, typeof(PurchaseItemPanel));
            panels[i] = go.GetComponent<PurchaseItemPanel>().Set("priceText", Child("price", go.transform, typeof(Text)).GetComponent<Text>())
                .Set("purchaseButton", Child("buy", go.transform, typeof(Button)).GetComponent<Button>())
                .Set("purchasedImage", Child("bought", go.transform, typeof(Image)).GetComponent<Image>());
            go.SetActive(true);
            // Only itemPanel is set on each pair; the first test checks which item id each panel
            // ends up with.
            pairs.SetValue(Activator.CreateInstance(pairType, true).Set("itemPanel", panels[i]), i);
        }
        var shop = World.Inactive("PurchaseStateManager", null, typeof(PurchaseStateManager));
        shop.GetComponent<PurchaseStateManager>().Set("processingPanel", processing.GetComponent<RectTransform>()).Set("itemIdAndPanelList", pairs);
        shop.SetActive(true);
        return shop.GetComponent<PurchaseStateManager>();
    }

    static bool Bought(PurchaseItemPanel p)
    {
        // A panel counts as bought only when the purchased image is shown and the buy button is
        // hidden.
        return p.Get<Image>("purchasedImage").gameObject.activeSelf && !p.Get<Button>("purchaseButton").gameObject.activeSelf;
    }

    [Fact]
    public void ShopShowsPricesAndStatesAndAnUnpaidPurchaseEndsInTheErrorDialog()
    {
        var shop = BuildShop();
        // One frame starts the store initialisation, and the processing panel shows while it runs.
        EngineHost.Step();
        Assert.True(processing.activeSelf, "the store initialises");
        Assert.True(World.StepUntil(() => !shop.IsBusy, 10));
        Assert.False(processing.activeSelf);
        // Panel order matches item order: pack1, then pack2.
        Assert.Equal(new[] { "workwork_pack1", "workwork_pack2" }, panels.Select(p => p.ItemId));
        // Prices read ¥0, and nothing is owned yet.
        Assert.All(panels, p => { Assert.Equal("¥0", p.Price); Assert.False(Bought(p)); });

        panels[0].OnPurchaseButtonClick();
        // The shop only becomes busy after one frame, and the processing panel appears a frame
        // after that.
        EngineHost.Step();
        Assert.True(shop.IsBusy && IAPManager.Instance.IsProcessing);
        EngineHost.Step();
        Assert.True(processing.activeSelf);
        Assert.True(World.StepUntil(() => !shop.IsBusy, 10));
        // An unpaid purchase ends not bought, with an OK dialog, the failure title and an
        // analytics event naming the item.
        Assert.False(Bought(panels[0]));
        Assert.True(Dialog.Showing && Dialog.currentType == DialogWindow.DialogType.OK);
        Assert.Equal("しっぱいしました", DialogText("titleText"));
        Assert.Contains("LogEvent(Purchase, OnPurchaseFinished, workwork_pack1, 1)", Hits);
        // Passing true presses the dialog's confirm button, which closes it.
        Dialog.OnButtonClick(true);
        Assert.False(Dialog.Showing);

        shop.OnRestoreButtonClick();
        Assert.True(World.StepUntil(() => Hits.Contains("LogEvent(Purchase, OnRestoreFinished, Success, 0)"), 10));
        // Three extra frames would give a late dialog time to appear; with nothing owned, none
        // should.
        EngineHost.Step(3);
        Assert.False(Dialog.Showing, "nothing bought: no error, nothing to download");
        Assert.All(panels, p => Assert.False(Bought(p)));
    }

    [Fact]
    public void ARestoredGoodShowsBoughtItsBundleIsFetchedFromS3AndItsSceneLoads()
    {
        var shop = BuildShop();
        // The bucket object for Forest 1.0.0, whose contents must end up in the persistent file.
        Write(S3Object("forest-android-1.0.0"), "Assets/Scenes/Forest.unity\n");
        // An older Forest bundle that the update must delete.
        Write(Persistent("forest-android-0.9.0"), "old");
        // A bundle for another scene, which must survive.
        Write(Persistent("sea-android-2.0.0"), "Sea");
        Assert.True(World.StepUntil(() => !shop.IsBusy, 10));

        // Owning pack1 is what makes the restore mark panel 0 as bought and start the Forest
        // update.
        StoreInventory.SetBalance("workwork_pack1", 1);
        shop.OnRestoreButtonClick();
        Assert.True(World.StepUntil(() => Bought(panels[0]), 10));
        Assert.False(Bought(panels[1]));
        // The indicator dialog appears within three frames while the bundle downloads, and closes
        // within thirty once it is done.
        Assert.True(World.StepUntil(() => Dialog != null && Dialog.Showing, 3));
        Assert.Equal(DialogWindow.DialogType.Indicator, Dialog.currentType);
        Assert.True(World.StepUntil(() => !Dialog.Showing, 30));
        // The downloaded file matches the bucket object byte for byte.
        Assert.Equal("Assets/Scenes/Forest.unity\n", File.ReadAllText(Persistent("forest-android-1.0.0")));
        Assert.False(File.Exists(Persistent("forest-android-0.9.0")), "the older version is removed");
        Assert.True(File.Exists(Persistent("sea-android-2.0.0")), "other scenes' bundles stay");

        // With the bundle in place, the load request is accepted and the registered Forest scene
        // is built exactly once.
        Assert.Equal(SceneLoader.RequestResult.Success, SceneLoader.Instance.LoadLevelAsync("Forest"));
        Assert.True(World.StepUntil(() => SceneLoader.Instance.currentLevel.name == "Forest", 10));
        Assert.Equal(new[] { "Forest" }, built);
    }

    [Fact]
    public void IncludedBundleIsCopiedUnderTheIndicatorAndAFailedCopyOffersARetry()
    {
        // Included bundles are copied from streaming assets instead of being fetched from S3.
        BuildServices(true);
        StoreInventory.SetBalance("workwork_pack1", 1);
        EngineHost.Step();
        int finished = 0;
        // The update starts at once: the indicator dialog is up before any frame runs.
        AssetBundleSceneLoader.Instance.ExecuteAssetBundleUpdate(() => finished++);
        Assert.Equal(DialogWindow.DialogType.Indicator, Dialog.currentType);
        Assert.True(World.StepUntil(() => Dialog.currentType == DialogWindow.DialogType.OK, 5), "no file in streaming assets");
        // The failure shows the update-failure title with a retry label on the OK button, and
        // onFinish has not run.
        Assert.Equal("こうしんしっぱい", DialogText("titleText"));
        Assert.Equal("もういちど", DialogText("okButtonText"));
        Assert.Equal(0, finished);

        // The missing file is put into streaming assets before confirming the retry.
        Write(Path.Combine(AssetBundleSceneLoader.streamingBasePath, "forest-android-1.0.0"), "Forest");
        Dialog.OnButtonClick(true);
        EngineHost.Step();
        Assert.Equal(DialogWindow.DialogType.Indicator, Dialog.currentType);
        Assert.True(World.StepUntil(() => finished > 0, 5));
        Assert.False(Dialog.Showing);
        Assert.Equal("Forest", File.ReadAllText(Persistent("forest-android-1.0.0")));
        EngineHost.Step(3);
        // Three more frames leave finished at 1, so onFinish runs once for the successful update
        // and not once per attempt.
        Assert.Equal(1, finished);
    }

    [Fact]
    public void NoConnectionAndAMissingObjectEndInTheFailureDialogUntilARetrySucceeds()
    {
        // A one-second S3 limit keeps the failure cases short.
        BuildServices(false, 1);
        StoreInventory.SetBalance("workwork_pack1", 1);
        EngineHost.Step();
        EngineHost.InternetReachability = NetworkReachability.NotReachable;
        int finished = 0;
        AssetBundleSceneLoader.Instance.ExecuteAssetBundleUpdate(() => finished++);
        // With no network, the failure dialog is up after a single frame.
        EngineHost.Step();
        Assert.Equal("こうしんしっぱい", DialogText("titleText"));

        EngineHost.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Dialog.OnButtonClick(true);
        EngineHost.Step();
        Assert.Equal(DialogWindow.DialogType.Indicator, Dialog.currentType);
        // The object is still absent, and the failure dialog must return within five frames.
        Assert.True(World.StepUntil(() => Dialog.currentType == DialogWindow.DialogType.OK, 5), "a missing object fails before the limit");
        Assert.False(File.Exists(Persistent("forest-android-1.0.0")));

        // Once the object exists, the next retry succeeds and onFinish runs.
        Write(S3Object("forest-android-1.0.0"), "Forest");
        Dialog.OnButtonClick(true);
        Assert.True(World.StepUntil(() => finished > 0, 10));
        Assert.False(Dialog.Showing);

        EngineHost.InternetReachability = NetworkReachability.NotReachable;
        // A request for Sea alone with its own onFinish, made while the network is down again.
        var once = new AssetBundleSceneLoader.ExecuteRequest { assetBundleInfos = new[] { info.sceneInfoList[2] }, onFinish = () => finished++ };
        AssetBundleSceneLoader.Instance.ExecuteAssetBundleUpdate(once);
        EngineHost.Step();
        // This failure offers a plain OK instead of the retry label, and pressing it still runs
        // onFinish, which brings finished to 2.
        Assert.Equal("OK", DialogText("okButtonText"));
        Dialog.OnButtonClick(true);
        Assert.Equal(2, finished);
    }

    [Fact]
    public void OnlyBoughtBundleScenesWithoutTheirVersionFileNeedAnUpdate()
    {
        BuildServices(false);
        var loader = AssetBundleSceneLoader.Instance;
        // Calls the private method through reflection and reduces its result to level names, so
        // Assets/Scenes/Forest.unity becomes Forest.
        Func<string[]> need = () => ((SceneInfo[])loader.Call("FindScenesNeedUpdateAssetBundle")).Select(i => i.levelName).ToArray();
        // With nothing owned, nothing needs an update.
        Assert.Empty(need());
        StoreInventory.SetBalance("workwork_pack1", 1);
        StoreInventory.SetBalance("workwork_pack2", 1);
        // A Sea bundle of the wrong version does not count, because Sea's entry asks for 2.0.0.
        Write(Persistent("sea-android-1.0.0"), "Sea");
        Assert.Equal(new[] { "Forest", "Sea" }, need());
        Write(Persistent("sea-android-2.0.0"), "Sea");
        Assert.Equal(new[] { "Forest" }, need());
        // With bundles turned off in the table, no scene needs an update, whatever is owned.
        info.useAssetBundle = false;
        Assert.Empty(need());
    }

    [Fact]
    public void IAPTestLogsAnUnpaidPurchaseAndSkipsAnOwnedPack()
    {
        World.Make("IAPManager", Vector3.zero, typeof(IAPManager));
        var test = World.Make("IAPTest", Vector3.zero, typeof(IAPTest)).GetComponent<IAPTest>();
        // Three frames let the store initialise before the first purchase.
        EngineHost.Step(3);
        test.OnButtonPurchase();
        Assert.True(IAPManager.Instance.IsProcessing);
        // The unpaid purchase is logged as cancelled, and the item count logged is zero.
        Assert.True(World.StepUntil(() => EngineHost.Log.Contains("workwork_pack1 is cancelled"), 5));
        Assert.Contains("NumItem:0", EngineHost.Log);
        test.OnButtonRestore();
        Assert.True(World.StepUntil(() => EngineHost.Log.Contains("restore is success"), 5));

        // Once pack1 is owned, the purchase is refused without a frame: it is logged as already
        // purchased and no processing starts.
        StoreInventory.SetBalance("workwork_pack1", 1);
        test.OnButtonPurchase();
        Assert.Contains("workwork_pack1 is already purchased", EngineHost.Log);
        Assert.False(IAPManager.Instance.IsProcessing);
    }
}
