/*
 * Lazily builds guest credentials from a Cognito identity pool, using Cognito and STS clients that
 * share the given region and timeout. S3 reads Credentials when it first creates its client.
 */
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.SecurityToken;

namespace AWSHelper {
    /// <summary>
    /// Cognito APIラッパー
    /// </summary>
    public class Cognito {

        /// <summary>
        /// 識別ID.
        /// </summary>
        string identityPoolId;

        /// <summary>
        /// AWSのアクセスポイント
        /// </summary>
        public EndPoint.Region endpoint;
        /// <summary>
        /// The _credentials.
        /// </summary>
        Amazon.Runtime.AWSCredentials _credentials;
        /// <summary>
        /// Gets the set time out .
        /// </summary>
        public int timeOut = 180;

        internal Cognito (EndPoint.Region endpoint, string identityPoolId, int timeOut = 180) {
            this.identityPoolId = identityPoolId;
            this.endpoint = endpoint;
            this.timeOut = timeOut;
		}
        /// <summary>
        /// Gets the credentials.
        /// </summary>
        /// <value>The credentials.</value>
        public Amazon.Runtime.AWSCredentials Credentials {
            get {
                // Built on first access and reused; region and timeout are read only then, so
                // later changes to those fields are ignored.
                if (_credentials == null) {
                    RegionEndpoint ep = EndPoint.GetRegionEndpoint(this.endpoint);
                    var cognitoConfig = new AmazonCognitoIdentityConfig();
                    cognitoConfig.RegionEndpoint = ep;
                    // TimeSpan(0, 0, n) is n seconds, so the default 180 gives three minutes for
                    // both the connect and read-write limits.
                    cognitoConfig.Timeout = new System.TimeSpan(0, 0, timeOut);
                    cognitoConfig.ReadWriteTimeout = new System.TimeSpan (0, 0, timeOut);
                    var tokenConfig = new AmazonSecurityTokenServiceConfig();
                    tokenConfig.RegionEndpoint = ep;
                    tokenConfig.Timeout = new System.TimeSpan(0, 0, timeOut);
                    tokenConfig.ReadWriteTimeout = new System.TimeSpan(0, 0, timeOut);
                    // The Cognito and STS clients are signed with anonymous credentials because
                    // they are what obtain the real ones; account ID and both role ARNs are passed
                    // as null.
                    _credentials = new CognitoAWSCredentials(null, this.identityPoolId,null, null, new AmazonCognitoIdentityClient(new Amazon.Runtime.AnonymousAWSCredentials(), cognitoConfig), new AmazonSecurityTokenServiceClient(new Amazon.Runtime.AnonymousAWSCredentials(), tokenConfig));
				}
				return _credentials;
			}
		}
	}

}
