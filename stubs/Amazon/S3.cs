// Stand-in for the AWS Mobile SDK for Unity's S3 client: objects are the files S3_ROOT/<bucket>/<key>
// (S3_ROOT read at each call, default ./s3). Get answers the bytes, a missing object an exception;
// Post stores the request's stream. The callback runs on a later frame through UnityInitializer.
using System;
using System.IO;
using System.Net;
using Amazon.Runtime;
using Amazon.S3.Model;

namespace Amazon.S3
{
    public interface IAmazonS3
    {
        void GetObjectAsync(string bucketName, string key, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback, AsyncOptions options = null);
        void PostObjectAsync(PostObjectRequest request, AmazonServiceCallback<PostObjectRequest, PostObjectResponse> callback, AsyncOptions options = null);
    }

    public class S3CannedACL
    {
        public static readonly S3CannedACL Private = new S3CannedACL();
    }

    public class AmazonS3Client : IAmazonS3
    {
        /// <summary>
        /// Credentials and region are ignored here, while the real client signs each request with
        /// the credentials and sends it to that region's endpoint.
        /// </summary>
        public AmazonS3Client(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        private static string ObjectPath(string bucket, string key)
        {
            string root = Environment.GetEnvironmentVariable("S3_ROOT");
            if (string.IsNullOrEmpty(root)) root = "./s3";
            if (key.StartsWith("/")) key = key.Substring(1);
            return Path.Combine(root, bucket, key);
        }

        public void GetObjectAsync(string bucketName, string key, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback, AsyncOptions options = null)
        {
            GetObjectRequest request = new GetObjectRequest { BucketName = bucketName, Key = key };
            UnityInitializer.Dispatch(() =>
            {
                GetObjectResponse response = null;
                Exception exception = null;
                try
                {
                    byte[] bytes = File.ReadAllBytes(ObjectPath(bucketName, key));
                    response = new GetObjectResponse { ResponseStream = new MemoryStream(bytes), HttpStatusCode = HttpStatusCode.OK };
                }
                catch (Exception e)
                {
                    // A missing object gives the file system's own exception, such as
                    // FileNotFoundException, where the real client gives an AmazonS3Exception for
                    // the missing key.
                    exception = e;
                }
                callback(new AmazonServiceResult<GetObjectRequest, GetObjectResponse>(request, response, exception));
            });
        }

        public void PostObjectAsync(PostObjectRequest request, AmazonServiceCallback<PostObjectRequest, PostObjectResponse> callback, AsyncOptions options = null)
        {
            UnityInitializer.Dispatch(() =>
            {
                PostObjectResponse response = null;
                Exception exception = null;
                try
                {
                    string path = ObjectPath(request.Bucket, request.Key);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // The request's CannedACL is not applied; the file is written as is, while
                    // real S3 sets that access control on the stored object.
                    using (FileStream file = File.Create(path)) request.InputStream.CopyTo(file);
                    request.InputStream.Dispose();
                    response = new PostObjectResponse { HttpStatusCode = HttpStatusCode.OK };
                }
                catch (Exception e)
                {
                    exception = e;
                }
                callback(new AmazonServiceResult<PostObjectRequest, PostObjectResponse>(request, response, exception));
            });
        }
    }
}

namespace Amazon.S3.Model
{
    public class GetObjectRequest
    {
        public string BucketName { get; set; }
        public string Key { get; set; }
    }

    public class GetObjectResponse : AmazonWebServiceResponse
    {
        public Stream ResponseStream { get; set; }
    }

    public class PostObjectRequest
    {
        public string Bucket { get; set; }
        public string Key { get; set; }
        public Stream InputStream { get; set; }
        public S3CannedACL CannedACL { get; set; }
    }

    public class PostObjectResponse : AmazonWebServiceResponse
    {
    }
}
