/*
 * Downloads one object from an S3 bucket to a local file and reports the outcome through a
 * callback and the Result property. DownloadAndSave checks connectivity, then runs a coroutine on
 * the AWSManager instance that starts the request, waits frame by frame for the response, and
 * copies the stream to disk. Cancel sets a flag both loops check each frame and disposes the
 * client. The client is created lazily from the Cognito credentials with this helper's timeout.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Amazon;
using Amazon.S3;
using Amazon.Runtime;
using Amazon.CognitoIdentity;
using Amazon.S3.Model;
using UnityEngine;
using System.Collections;

namespace AWSHelper {
    /// <summary>
    /// S3 APIラッパー
    /// </summary>
    public class S3 {

        /// <summary>
        /// 識別IDプール管理.
        /// </summary>
        Cognito cognito;


        /// <summary>
        /// AWSのアクセスポイント.
        /// </summary>
        EndPoint.Region endpoint;
        /// <summary>
        /// インスタンス化されたクライアント
        /// </summary>
        IAmazonS3 _s3Client;
        /// <summary>
        /// The s3 bucket name.
        /// </summary>
        public string S3BucketName;
        /// <summary>
        /// The response.
        /// </summary>
        GetObjectResponse response;
        /// <summary>
        /// Set when the request has answered, with a response or with an error.
        /// </summary>
        bool received;
        /// <summary>
        /// Download canceled flag
        /// </summary>
		bool cancelled;
        /// <summary>
        /// Gets the set time out .
        /// </summary>
        int timeOut = 180;

        internal S3(Cognito cognito, EndPoint.Region endpoint, string bucketName, int timeOut = 180) {
            S3BucketName = bucketName;
            this.cognito = cognito;
            this.endpoint = endpoint;
            this.timeOut = timeOut;

            // Stays None until a download reports an outcome.
            Result = DownloadAndSaveResult.None;
        }

        /// <summary>
        /// Receives the same value that is stored in Result.
        /// </summary>
        public delegate void DownloadAndSaveCallback(DownloadAndSaveResult result);
        /// <summary>
        /// Dwonload調査結果
        /// </summary>
        public enum DownloadAndSaveResult
        {
            None,
            Success,
            Cancelled,
            FailureNoConnection,
            FailureCanNotSave,    
            FaulureTimeout,       
        }
        /// <summary>
        /// Download of the result.
        /// </summary>
        public DownloadAndSaveResult Result { get; private set; }

        /// <summary>
        /// Download キャンセル
        /// </summary>
        public void Cancel() {
            // Both the wait loop and the copy loop check this flag on their next frame; the next
            // download starts afresh with a new client.
            cancelled = true;
            if (_s3Client != null) {
                _s3Client.Dispose();
                _s3Client = null;
            }
        }

        /// <summary>
        /// S3クライアント
        /// </summary>
        IAmazonS3 Client {
            get {
                // Created on first use, so the Cognito credentials object is built only when the
                // first download starts.
                if (this._s3Client == null) {
                    var region = EndPoint.GetRegionEndpoint(this.endpoint);
                    var credentials = this.cognito.Credentials;
                    var s3config = new AmazonS3Config();
                    s3config.RegionEndpoint = region;
                    s3config.Timeout = new System.TimeSpan(0, 0, timeOut);
                    s3config.ReadWriteTimeout = new System.TimeSpan(0, 0, timeOut);
                    this._s3Client = new AmazonS3Client(credentials, s3config);

                }
                return this._s3Client;
            }
        }

        /// <summary>
        /// オブジェクトをダウンロードして保存
        /// </summary>
        /// <param name="objetName">Objet name.</param>
        /// <param name="savePath">Save path.</param>
		public void DownloadAndSave(string objetName, string savePath, DownloadAndSaveCallback callback)
        {
            // When offline the callback runs synchronously, before this method returns; otherwise
            // it runs later from the coroutine.
            if (Application.internetReachability != NetworkReachability.NotReachable) {
                AWSManager.Instance.StartCoroutine(this.DownloadAndSaveInternal(objetName, savePath, callback));
            }
            else {
				Result = DownloadAndSaveResult.FailureNoConnection;
				callback (Result);
            }
        }

        /// <summary>
        /// ダウンロードする
        /// </summary>
        /// <returns>The and save.</returns>
        /// <param name="objetName">Objet name.</param>
        /// <param name="savePath">Save path.</param>
		IEnumerator DownloadAndSaveInternal(string objetName, string savePath, DownloadAndSaveCallback callback)
        {
			Debug.Log("srcpath:" + objetName);
			Debug.Log("destpath:" + savePath);
			
			// Cleared so the wait loop below ends only on this request's answer.
			response = null;
			received = false;
			cancelled = false;
            Client.GetObjectAsync(S3BucketName, objetName, (AmazonServiceResult<GetObjectRequest, GetObjectResponse> responseObj) => {
                this.response = responseObj.Response;
                this.received = true;
            });
            // 受信まで待つ
            float totalTime = 0;
            // Time is summed from frame deltas in seconds, so at 60 frames per second the default
            // 180-second limit is about 10800 frames.
            while (totalTime < timeOut && !received && !cancelled)
            {
                totalTime += Time.deltaTime;
                yield return null;
            }

            // タイムアウト
            if (totalTime >= timeOut && !received) {
				// Timeout is checked before cancellation, so a cancel arriving after the limit is
				// reported as a timeout.
				Result = DownloadAndSaveResult.FaulureTimeout;
				callback (Result);
                yield break;
            }
            // キャンセル
			if (cancelled) {
				Result = DownloadAndSaveResult.Cancelled;
				callback (Result);
                yield break;
            }
            // A failed request (no connection, access denied, missing object) answers without a
            // response.
            if (this.response == null) {
				Result = DownloadAndSaveResult.FailureNoConnection;
				callback (Result);
                yield break;
            }
            // 保存処理
            FileStream fs = null;
            try {
                // FileMode.Create replaces any existing file; if the file cannot be opened,
                // FailureCanNotSave is reported.
                fs = new FileStream(savePath, FileMode.Create, FileAccess.Write);
            }
            catch {
                this.response.ResponseStream.Dispose();
				Result = DownloadAndSaveResult.FailureCanNotSave;
				callback (Result);
                yield break;
            }
            // 102400 bytes is 100 KiB read per call.
            var readData = new byte[102400];
            float sliceStart = Time.time;
            bool failed = false;
            while (!cancelled)
            {
                int readSize;
                try {
                    // Reads synchronously from the response stream, returning at most the buffer
                    // size per call.
                    readSize = this.response.ResponseStream.Read(readData, 0, readData.Length);
                    // Read returns 0 only at the end of the stream, which ends the copy.
                    if (readSize == 0) {
                        break;
                    }
                    fs.Write(readData, 0, readSize);
                }
                catch {
                    failed = true;
                    break;
                }

                // 読み込みが速すぎると処理が落ちるので１フレーム当たりの時間で処理を区切る
                if (Time.time - sliceStart > 0.016f) {
                    sliceStart = Time.time;
                    yield return null;
                }
            }

            this.response.ResponseStream.Dispose();
            if (cancelled || failed) {
                // On cancellation or a failed read or write the partial file is closed and deleted
                // before the callback.
                fs.Dispose();
                // 跡片付け
                FileInfo fi = new FileInfo(savePath);
                fi.Delete();
                Result = cancelled ? DownloadAndSaveResult.Cancelled : DownloadAndSaveResult.FailureCanNotSave;
                callback(Result);
            }
            else {
                fs.Close();
                // Success is reported only after the stream has been read to its end.
                Result = DownloadAndSaveResult.Success;
                callback(Result);
            }

            readData = null;

            yield break;
        }
    }
}
