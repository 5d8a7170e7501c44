/*
 * Singleton Unity manager around an Amazon S3 client. Awake keeps the first instance. Start runs
 * BeginInitialization, ReadyToComplete and CompleteInitialization back to back.
 * BeginInitialization attaches the SDK's Unity initializer, builds Cognito credentials from the
 * pool id and region, and then creates the client. GetObjectAsync and PostObject forward requests
 * to that client with caller callbacks. The Validate helpers reduce a callback result to a bool
 * and log the reason on failure.
 */
using UnityEngine;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.Runtime;
using Amazon.CognitoIdentity;

/**
 * S3Manager initiates the connection to the AWS S3 bucket and handles basic transactions such as get and post.
 */
public class S3Manager : BaseManager
{
    IAmazonS3 _s3Client;
    AWSCredentials _credentials;

    static S3Manager _instance = null;

    string IdentityPoolId = "us-east-1:00000000-0000-0000-0000-000000000000";
    string CognitoIdentityRegion = RegionEndpoint.USEast1.SystemName;
    string S3Region = RegionEndpoint.USEast1.SystemName;

    protected S3Manager() { }

    /// <summary>
    /// Turns the stored system name into a RegionEndpoint on every access.
    /// </summary>
    private RegionEndpoint _CognitoIdentityRegion
    {
        get { return RegionEndpoint.GetBySystemName(CognitoIdentityRegion); }
    }
    private RegionEndpoint _S3Region
    {
         get { return RegionEndpoint.GetBySystemName(S3Region); }
    }

    /// <summary>
    /// Returns null until some S3Manager's Awake has run.
    /// </summary>
    public static S3Manager GetInstance() { return _instance; }

    /// <summary>
    /// Singleton guard: a second S3Manager destroys its own GameObject and leaves the instance as it
    /// was.
    /// </summary>
    protected void Awake()
	{
        if ( _instance != null && _instance != this ) { Destroy( this.gameObject ); return; }
        _instance = this;
    }

    public override void BeginInitialization()
    {
        base.BeginInitialization();

        // Attaches the SDK's Unity initializer before any credentials or client are built.
        Amazon.UnityInitializer.AttachToGameObject(this.gameObject);

        _credentials = new CognitoAWSCredentials( IdentityPoolId, _CognitoIdentityRegion );
        if ( _credentials == null ) Debug.LogError("S3 credentials are null!");

        _s3Client = new AmazonS3Client( _credentials, _S3Region );
        if ( _s3Client == null ) Debug.LogError("S3 client is null!");
    }

    public override void CompleteInitialization()
    {
        base.CompleteInitialization();
    }

	void Start()
	{
        // No frame passes between these steps, so initialization completes during Start.
        BeginInitialization();
        ReadyToComplete();
        CompleteInitialization();
	}

    public void GetObjectAsync(string bucket, string key, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback, AsyncOptions options = null)
    {
        // Needs _s3Client, so call it only after BeginInitialization; the result arrives later
        // through callback.
        _s3Client.GetObjectAsync( bucket, key, callback, options );
    }
    public void PostObject(string bucket, string outPath, string inPath, AmazonServiceCallback<PostObjectRequest, PostObjectResponse> callback, AsyncOptions options = null)
    {
        // Opens the local file read-only with shared read access; the stream is left open here and
        // handed to the request as its body, stored under outPath with a private ACL.
        System.IO.FileStream fileStream = new System.IO.FileStream( inPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read );
        PostObjectRequest request = new PostObjectRequest()
                                    {
                                        Bucket = bucket,
                                        Key = outPath,
                                        InputStream = fileStream,
                                        CannedACL = S3CannedACL.Private,
                                    };
        _s3Client.PostObjectAsync( request, callback, options );
    }

    /// <summary>
    /// True only when there is no exception and the response carries a stream; each failure is
    /// logged with the caller's prefix.
    /// </summary>
    public bool ValidateGetResponse(AmazonServiceResult<GetObjectRequest, GetObjectResponse> responseObject, string prefix)
    {
        GetObjectResponse response = responseObject.Response;

        if ( responseObject.Exception == null )
        {
            if ( response.ResponseStream != null )
            {
                return true;
            }
            else
            {
                DebugLog(prefix + " ResponseStream is null");
            }
        }
        else
        {
            DebugLog(prefix + " exception " + responseObject.Exception.Message);
        }
        return false;
    }
    /// <summary>
    /// For a post, success means only that no exception was reported.
    /// </summary>
    public bool ValidatePostResponse(AmazonServiceResult<PostObjectRequest, PostObjectResponse> responseObject, string prefix)
    {
        if ( responseObject.Exception == null )
        {
            return true;
        }
        else
        {
            DebugLog(prefix + " exception " + responseObject.Exception.Message);
        }
        return false;
    }

    private void DebugLog(string message)
    {
        Debug.Log(message);
    }
}
