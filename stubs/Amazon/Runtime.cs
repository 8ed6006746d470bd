// Server replacement for AWS for Unity (Amazon.Runtime, Amazon.CognitoIdentity): credentials, the
// request/response bases and the callback shape of the Unity SDK's *Async calls.
using System;
using Amazon.Runtime;

namespace Amazon.Runtime
{
    public abstract class AWSCredentials
    {
    }

    public abstract class AmazonWebServiceRequest
    {
    }

    public class AmazonWebServiceResponse
    {
    }

    public class AsyncOptions
    {
    }

    public class AmazonServiceResult<TRequest, TResponse>
        where TRequest : AmazonWebServiceRequest
        where TResponse : AmazonWebServiceResponse
    {
        public AmazonServiceResult(TRequest request, TResponse response, Exception exception, object state)
        {
            Request = request;
            Response = response;
            Exception = exception;
            State = state;
        }

        public TRequest Request { get; private set; }

        public TResponse Response { get; private set; }

        public Exception Exception { get; private set; }

        public object State { get; private set; }
    }

    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject)
        where TRequest : AmazonWebServiceRequest
        where TResponse : AmazonWebServiceResponse;
}

namespace Amazon.CognitoIdentity
{
    public class CognitoAWSCredentials : AWSCredentials
    {
        /// <summary>
        /// The region is ignored and no identity is fetched, while the SDK's credentials use it to
        /// get temporary credentials from Cognito.
        /// </summary>
        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            IdentityPoolId = identityPoolId;
        }

        public string IdentityPoolId { get; private set; }
    }
}
