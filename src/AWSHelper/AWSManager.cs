/*
 * Keeps one scene-wide component that configures the AWS SDK for Unity and hands out S3 helpers.
 * Awake keeps the first instance found and initializes it once; createS3 builds a Cognito
 * credential source from the inspector fields and passes it with the S3 region and bucket to a new
 * S3 helper. S3 downloads run as coroutines on this component, so it must stay alive.
 */
using UnityEngine;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;

using Amazon.Util;
using Amazon.Runtime;
using Amazon.CognitoIdentity;
using Amazon.SecurityToken;
using Amazon.S3.Util;

namespace AWSHelper {
    /// <summary>
    /// AWSのサービスを利用するクラス
    /// </summary>
    public class AWSManager : MonoBehaviour {
        protected static AWSManager instance;

        /// <summary>
        /// Cognito識別プール ID
        /// </summary>
        public string IdentityPoolId;


        /// <summary>
        /// Cognitoへアクセスするリージョン
        /// </summary>
        public EndPoint.Region CognitoRegion;

        /// <summary>
        /// S3へアクセスするリージョン
        /// </summary>
        public EndPoint.Region S3Region;

        /// <summary>
        /// このシングルトンのインスタンスを取得して下さい.
        /// </summary>
        public static AWSManager Instance {
            get {
                if (instance == null) {
                    // Lazily finds the component in the scene; returns null if none exists.
                    instance = (AWSManager)FindObjectOfType(typeof(AWSManager));
                }

                return instance;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize () {
            // Attaches the SDK's Unity runtime to this object; keeping the object across scene
            // loads keeps both it and running downloads alive.
            UnityInitializer.AttachToGameObject(this.gameObject);

            DontDestroyOnLoad(this.gameObject);

            // Set LoggingOptions to only track responses along with the core SDK events.
            var loggingConfig = AWSConfigs.LoggingConfig;
            loggingConfig.LogTo = LoggingOptions.UnityLogger;
            loggingConfig.LogMetrics = true;
            loggingConfig.LogResponses = ResponseLoggingOption.Always;
            loggingConfig.LogResponsesSizeLimit = 4096;

            // Also set the format for metrics logging to JSON output.
            loggingConfig.LogMetricsFormat = LogMetricsFormatOption.JSON;

        }

        // Initialization check.
        protected void Awake () {

            // A second manager removes only its own component, not its GameObject, and skips
            // initialization.
            if (this != Instance) {
                Destroy(this);
                return;
            }
            instance.Initialize();
        }
        
        /// <summary>
        /// Cognitoの識別情報の作成
        /// </summary>
        Cognito createCognito (int timeOut = 180) {
            return new Cognito(CognitoRegion, IdentityPoolId, timeOut);
        }

        /// <summary>
        /// S3のクライアント作成
        /// </summary>
        /// <returns>The s3.</returns>
        /// <param name="bucketName">Bucket name.</param>
        public S3 createS3 (string bucketName, int timeOut = 180) {
            // Each call creates a fresh Cognito, so every S3 helper fetches and caches its own
            // credentials.
            Cognito cognito = createCognito(timeOut);
            return new S3(cognito, S3Region, bucketName, timeOut);
        }
    }
}
