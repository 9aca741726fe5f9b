// Stand-in for the AWS SDK for Unity's S3 client (namespaces Amazon.S3, Amazon.S3.Model,
// Amazon.S3.Util). No network: object <key> of bucket <bucket> is the file <root>/<bucket>/<key>,
// where <root> is the environment variable AWS_S3_STANDIN_ROOT, else the folder "s3" under the
// current directory. The answer comes on the main thread on a later frame.
using System;
using System.IO;
using Amazon.Runtime;
using Amazon.S3.Model;

namespace Amazon.S3
{
    public interface IAmazonS3 : IDisposable
    {
        void GetObjectAsync(string bucketName, string key, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback);
    }

    public class AmazonS3Config : ClientConfig { }

    public class AmazonS3Client : IAmazonS3
    {
        public AmazonS3Client(AWSCredentials credentials, AmazonS3Config config) { }

        public void GetObjectAsync(string bucketName, string key, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback)
        {
            var request = new GetObjectRequest { BucketName = bucketName, Key = key };
            UnityMainThreadDispatcher.Post(() => {
                string root = Environment.GetEnvironmentVariable("AWS_S3_STANDIN_ROOT");
                if (string.IsNullOrEmpty(root)) root = Path.Combine(Directory.GetCurrentDirectory(), "s3");
                string path = Path.Combine(Path.Combine(root, bucketName), key);
                GetObjectResponse response = null;
                Exception error = null;
                if (File.Exists(path))
                    response = new GetObjectResponse { ResponseStream = new MemoryStream(File.ReadAllBytes(path)) };
                else
                    error = new Exception("NoSuchKey: The specified key does not exist: " + bucketName + "/" + key);
                AWSConfigs.LoggingConfig.LogResponse("S3 GetObject " + bucketName + "/" + key + ": "
                    + (response != null ? response.ResponseStream.Length + " bytes" : error.Message), response == null);
                callback(new AmazonServiceResult<GetObjectRequest, GetObjectResponse>(request, response, error));
            });
        }

        /// <summary>The client holds no connection to release.</summary>
        public void Dispose() { }
    }
}

namespace Amazon.S3.Model
{
    public class GetObjectRequest
    {
        public string BucketName;
        public string Key;
    }

    public class GetObjectResponse
    {
        public Stream ResponseStream;
    }
}

namespace Amazon.S3.Util
{
    /// <summary>S3 helpers; the namespace is imported by the game, no member is used.</summary>
    public static class AmazonS3Util { }
}
