// Stand-in for the AWS Mobile SDK for Unity's Amazon.Runtime and Amazon.CognitoIdentity types:
// credentials (a plain stand-in, no sign-in), the callback delegate and its result, responses, options.
using System;
using System.Net;

namespace Amazon.Runtime
{
    public abstract class AWSCredentials
    {
    }

    public class AsyncOptions
    {
    }

    public class AmazonWebServiceResponse
    {
        public HttpStatusCode HttpStatusCode { get; set; }
    }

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

    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);
}

namespace Amazon.CognitoIdentity
{
    public class CognitoAWSCredentials : Amazon.Runtime.AWSCredentials
    {
        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
        }
    }
}
