// Stand-in for the AWS SDK for Unity's Cognito Identity and STS clients (namespaces
// Amazon.CognitoIdentity, Amazon.SecurityToken): guest credentials of an identity pool. No network:
// the credentials only name the pool; the S3 stand-in needs no signing.
using Amazon.Runtime;

namespace Amazon.CognitoIdentity
{
    public interface IAmazonCognitoIdentity { }

    public class AmazonCognitoIdentityConfig : ClientConfig { }

    public class AmazonCognitoIdentityClient : IAmazonCognitoIdentity
    {
        public AmazonCognitoIdentityClient(AWSCredentials credentials, AmazonCognitoIdentityConfig config) { }
    }

    /// <summary>Credentials of a Cognito identity pool, fetched through the given clients.</summary>
    public class CognitoAWSCredentials : AWSCredentials
    {
        public string IdentityPoolId { get; private set; }

        public CognitoAWSCredentials(string accountId, string identityPoolId, string unAuthRoleArn, string authRoleArn,
            IAmazonCognitoIdentity cibClient, Amazon.SecurityToken.IAmazonSecurityTokenService stsClient)
        {
            IdentityPoolId = identityPoolId;
        }
    }
}

namespace Amazon.SecurityToken
{
    public interface IAmazonSecurityTokenService { }

    public class AmazonSecurityTokenServiceConfig : ClientConfig { }

    public class AmazonSecurityTokenServiceClient : IAmazonSecurityTokenService
    {
        public AmazonSecurityTokenServiceClient(AWSCredentials credentials, AmazonSecurityTokenServiceConfig config) { }
    }
}
