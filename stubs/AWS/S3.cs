// Stand-in for the AWS Mobile SDK for Unity: S3. Each bucket is a folder in the data folder and
// each object a file in it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Amazon.Runtime;
using Amazon.S3.Model;

namespace Amazon.S3
{
	public class AmazonS3Config : ClientConfig { }

	public class S3CannedACL
	{
		public static readonly S3CannedACL Private = new S3CannedACL();
	}

	public class AmazonS3Exception : AmazonServiceException
	{
		public AmazonS3Exception(string message) : base(message) { }
	}

	public class AmazonS3Client
	{
		/// <summary>
		/// The credentials and config are ignored here, so nothing is signed or sent; the SDK
		/// client uses them to sign its requests and reach the region or service URL.
		/// </summary>
		public AmazonS3Client(AWSCredentials credentials, AmazonS3Config config) { }

		private static string PathOf(string bucket, string key) => Path.Combine(Storage.Folder("s3", Storage.FileName(bucket)), Storage.FileName(key));

		private static void Run<TRequest, TResponse>(Func<TResponse> work, AmazonServiceCallback<TRequest, TResponse> callback)
		{
			var result = new AmazonServiceResult<TRequest, TResponse>();
			Storage.Answer(() =>
			{
				try { result.Response = work(); }
				catch (Exception e) { result.Exception = e as AmazonServiceException ?? new AmazonS3Exception(e.Message); }
			}, () => callback?.Invoke(result));
		}

		public void GetObjectAsync(string bucketName, string key, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback, AsyncOptions options = null) =>
			Run(() =>
			{
				string path = PathOf(bucketName, key);
				if (!File.Exists(path)) throw new AmazonS3Exception("The specified key does not exist.");
				return new GetObjectResponse { ResponseStream = new MemoryStream(File.ReadAllBytes(path)) };
			}, callback);

		public void PostObjectAsync(PostObjectRequest request, AmazonServiceCallback<PostObjectRequest, PostObjectResponse> callback, AsyncOptions options = null) =>
			Run(() =>
			{
				// CannedACL is not applied here; S3 stores the object with the access setting the
				// request names.
				using (var file = File.Create(PathOf(request.Bucket, request.Key))) request.InputStream.CopyTo(file);
				return new PostObjectResponse { HttpStatusCode = HttpStatusCode.NoContent };
			}, callback);

		public void DeleteObjectsAsync(DeleteObjectsRequest request, AmazonServiceCallback<DeleteObjectsRequest, DeleteObjectsResponse> callback, AsyncOptions options = null) =>
			Run(() =>
			{
				foreach (KeyVersion key in request.Objects)
				{
					File.Delete(PathOf(request.BucketName, key.Key));
				}
				return new DeleteObjectsResponse();
			}, callback);
	}
}

namespace Amazon.S3.Model
{
	public class GetObjectRequest { }

	public class GetObjectResponse : AmazonWebServiceResponse
	{
		public Stream ResponseStream { get; internal set; }
	}

	public class PostObjectRequest
	{
		public string Bucket { get; set; }
		public string Key { get; set; }
		public Stream InputStream { get; set; }
		public S3CannedACL CannedACL { get; set; }
	}

	public class PostObjectResponse : AmazonWebServiceResponse { }

	public class KeyVersion
	{
		public string Key { get; set; }
	}

	public class DeleteObjectsRequest
	{
		public string BucketName { get; set; }
		public List<KeyVersion> Objects { get; set; } = new List<KeyVersion>();
	}

	public class DeleteObjectsResponse : AmazonWebServiceResponse { }
}
