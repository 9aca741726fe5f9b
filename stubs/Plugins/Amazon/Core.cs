// Stand-in for the AWS SDK for Unity core (namespaces Amazon, Amazon.Util, Amazon.Runtime):
// Unity initialisation, logging settings, regions, credentials, client settings and the callback
// types. No network: answers are delivered on the main thread on a later frame by the dispatcher
// that UnityInitializer attaches.
using System;
using System.Collections;
using UnityEngine;
using Amazon.Runtime;
using Amazon.Util;

namespace Amazon
{
    public static class UnityInitializer
    {
        internal static UnityMainThreadDispatcher Dispatcher;

        /// <summary>Attaches the SDK's main-thread dispatcher to the object; it lives as long as the object.</summary>
        public static void AttachToGameObject(GameObject gameObject)
        {
            Dispatcher = gameObject.AddComponent<UnityMainThreadDispatcher>();
        }
    }

    /// <summary>Runs SDK callbacks on the main thread on the next frame.</summary>
    internal class UnityMainThreadDispatcher : MonoBehaviour
    {
        internal static void Post(Action callback)
        {
            if (UnityInitializer.Dispatcher == null)
                throw new InvalidOperationException("UnityInitializer.AttachToGameObject must be called first.");
            UnityInitializer.Dispatcher.StartCoroutine(Later(callback));
        }

        static IEnumerator Later(Action callback)
        {
            yield return null;
            callback();
        }
    }

    public static class AWSConfigs
    {
        public static readonly LoggingConfig LoggingConfig = new LoggingConfig();
    }

    [Flags]
    public enum LoggingOptions { None = 0, UnityLogger = 4 }
    public enum ResponseLoggingOption { Never, OnError, Always }
    public enum LogMetricsFormatOption { Standard, JSON }

    public class RegionEndpoint
    {
        public string SystemName { get; private set; }

        RegionEndpoint(string systemName)
        {
            SystemName = systemName;
        }

        public static RegionEndpoint GetBySystemName(string systemName)
        {
            return new RegionEndpoint(systemName);
        }

        public override string ToString()
        {
            return SystemName;
        }
    }
}

namespace Amazon.Util
{
    public class LoggingConfig
    {
        public LoggingOptions LogTo;
        public bool LogMetrics;
        public ResponseLoggingOption LogResponses;
        public int LogResponsesSizeLimit = 1024;
        public LogMetricsFormatOption LogMetricsFormat;

        /// <summary>Writes a service response to the Unity log as the settings ask.</summary>
        internal void LogResponse(string text, bool failed)
        {
            if ((LogTo & LoggingOptions.UnityLogger) == 0) return;
            if (LogResponses == ResponseLoggingOption.Always || (failed && LogResponses == ResponseLoggingOption.OnError))
            {
                Debug.Log(text.Length > LogResponsesSizeLimit ? text.Substring(0, LogResponsesSizeLimit) : text);
            }
        }
    }
}

namespace Amazon.Runtime
{
    public abstract class AWSCredentials { }

    public class AnonymousAWSCredentials : AWSCredentials { }

    /// <summary>Settings common to the service clients.</summary>
    public abstract class ClientConfig
    {
        public RegionEndpoint RegionEndpoint;
        public TimeSpan? Timeout;
        public TimeSpan? ReadWriteTimeout;
    }

    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);

    public class AmazonServiceResult<TRequest, TResponse>
    {
        public TRequest Request { get; private set; }
        public TResponse Response { get; private set; }
        public Exception Exception { get; private set; }

        public AmazonServiceResult(TRequest request, TResponse response, Exception exception)
        {
            Request = request;
            Response = response;
            Exception = exception;
        }
    }
}
