/*
 * Runs the AWSHelper S3 download end to end against a bucket kept as plain folders under a
 * temporary directory, which AWS_S3_STANDIN_ROOT points the client at. Put writes an object file
 * and Download asks the manager for a client and starts DownloadAndSave. Every callback value
 * lands in results, so each test checks both the outcome and how many times it was reported. The
 * constructor sets the variable and the identity pool before the manager is activated, and Dispose
 * puts the variable back and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AWSHelper;
using Amazon.S3.Model;
using UnityEngine;
using Xunit;
using Result = AWSHelper.S3.DownloadAndSaveResult;

/// <summary>J13 S3 download helper (and S3Test) over the S3 stand-in's local bucket folder.</summary>
public class S3Tests : IDisposable
{
    /// <summary>
    /// A GUID-named folder per test instance keeps one test's objects from showing up in another.
    /// </summary>
    readonly string tmp = Path.Combine(Path.GetTempPath(), "s3-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Read by the field initializer, before the constructor overwrites the variable, so Dispose
    /// can restore the earlier value, null if it was unset.
    /// </summary>
    readonly string oldS3 = Environment.GetEnvironmentVariable("AWS_S3_STANDIN_ROOT");
    /// <summary>
    /// Holds every DownloadAndSave callback in order; tests compare the whole array, so a duplicate
    /// report would show.
    /// </summary>
    readonly List<Result> results = new List<Result>();
    const string Key = "AssetBundle/Android/forest-android-1.0.0";

    public S3Tests()
    {
        World.Reset();
        Environment.SetEnvironmentVariable("AWS_S3_STANDIN_ROOT", tmp);
        var go = World.Inactive("AWSManager", null, typeof(AWSManager));
        // The pool id is set while the object is still inactive, so it is already in place when
        // activation runs the manager's start-up.
        go.GetComponent<AWSManager>().IdentityPoolId = "ap-northeast-1:guest-pool";
        go.SetActive(true);
    }

    public void Dispose()
    {
        World.Reset();
        Environment.SetEnvironmentVariable("AWS_S3_STANDIN_ROOT", oldS3);
        if (Directory.Exists(tmp)) Directory.Delete(tmp, true);
    }

    byte[] Put(string bucket, string key, int size)
    {
        var data = new byte[size];
        // A fixed seed gives the same bytes for the same size on every call, and random content
        // catches a truncated or reordered copy that zeros would not.
        new System.Random(5).NextBytes(data);
        // Objects live at tmp/bucket/key, so the slashes in the key become nested folders, which
        // the next line creates.
        var path = Path.Combine(tmp, bucket, key);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, data);
        return data;
    }

    S3 Download(string key, string savePath, int timeout = 180)
    {
        // The default limit of 180 keeps the success cases clear of timing; the failure test
        // passes 1 and 0.
        var s3 = AWSManager.Instance.createS3("content-bucket", timeout);
        s3.DownloadAndSave(key, savePath, results.Add);
        return s3;
    }

    [Fact]
    public void DownloadCopiesTheObjectToTheFileAndReportsSuccessOnce()
    {
        var data = Put("content-bucket", Key, 350000);
        var path = Path.Combine(tmp, "saved");
        var s3 = Download(Key, path);
        // Nothing has been reported before a frame runs, so the callback is not made inline from
        // DownloadAndSave.
        Assert.Empty(results);
        Assert.True(World.StepUntil(() => results.Count > 0, 10));
        Assert.Equal(data, File.ReadAllBytes(path));
        // After success the response kept in the client's private response field must hold a
        // stream that can no longer be read.
        Assert.False(s3.Get<GetObjectResponse>("response").ResponseStream.CanRead, "the response stream is released");
        // Three extra frames give a second report time to appear; the array must still hold
        // exactly one Success.
        EngineHost.Step(3);
        Assert.Equal(new[] { Result.Success }, results.ToArray());
        Assert.Equal(Result.Success, s3.Result);
    }

    [Fact]
    public void NoConnectionOrAMissingObjectFailAtOnceNoTimeLeftTimesOutAndACancelSavesNothing()
    {
        var path = Path.Combine(tmp, "saved");
        EngineHost.InternetReachability = NetworkReachability.NotReachable;
        Download(Key, path);
        // No frame is stepped: with no network the failure is reported inside the DownloadAndSave
        // call itself.
        Assert.Equal(new[] { Result.FailureNoConnection }, results.ToArray());

        results.Clear();
        EngineHost.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // The object has not been written yet, so with a one-second limit the missing key is
        // expected to come back as FailureNoConnection, not as a timeout.
        Download(Key, path, 1);
        EngineHost.Step(3);
        Assert.Equal(new[] { Result.FailureNoConnection }, results.ToArray());

        results.Clear();
        // A zero limit fails at once with FaulureTimeout, again without a frame.
        Download(Key, path, 0);
        Assert.Equal(new[] { Result.FaulureTimeout }, results.ToArray());

        results.Clear();
        Put("content-bucket", Key, 1000);
        // Cancel is called on the returned client straight after the start; afterwards only
        // Cancelled is reported and no file exists at the save path.
        Download(Key, path).Cancel();
        EngineHost.Step(5);
        Assert.Equal(new[] { Result.Cancelled }, results.ToArray());
        Assert.False(File.Exists(path));
    }

    [Fact]
    public void S3TestButtonFetchesTheTestObjectButCannotSaveToTheMissingDesktopFolder()
    {
        Put("sample-bucket-main", "AssetBundle/iOS/work_bakery-ios-1.0.0", 2000);
        World.Make("S3Test", Vector3.zero, typeof(S3Test)).GetComponent<S3Test>().ButtonPush();
        // The object sits in sample-bucket-main; the log shows it was fetched at 2000 bytes, and
        // the callback still reports FailureCanNotSave.
        Assert.True(World.StepUntil(() => EngineHost.Log.Contains("callback:FailureCanNotSave"), 10));
        Assert.Contains("S3 GetObject sample-bucket-main/AssetBundle/iOS/work_bakery-ios-1.0.0: 2000 bytes", EngineHost.Log);
    }
}
