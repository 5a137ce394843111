// Stand-in for the AWS Mobile SDK for Unity (namespaces Amazon and Amazon.Runtime): no AWS
// service can be had here, so its clients do the real work on tables, buckets and datasets kept
// in the data folder (Application.persistentDataPath/aws). As in the SDK, callbacks come back
// on the main thread, in the frame after the call, once UnityInitializer has attached the SDK
// to a GameObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace Amazon
{
	public sealed class RegionEndpoint
	{
		public static readonly RegionEndpoint USWest2 = new RegionEndpoint("us-west-2");

		private RegionEndpoint(string systemName) { SystemName = systemName; }

		public string SystemName { get; }
	}

	public static class UnityInitializer
	{
		public static void AttachToGameObject(GameObject gameObject)
		{
			if (gameObject.GetComponent<Runtime.MainThreadDispatcher>() == null) gameObject.AddComponent<Runtime.MainThreadDispatcher>();
		}
	}
}

namespace Amazon.Runtime
{
	public class AWSCredentials { }

	public class AsyncOptions
	{
	}

	public abstract class ClientConfig
	{
		public string ServiceURL { get; set; }
		public RegionEndpoint RegionEndpoint { get; set; }
		public TimeSpan? Timeout { get; set; }
	}

	public class AmazonWebServiceResponse
	{
		public HttpStatusCode HttpStatusCode { get; set; } = HttpStatusCode.OK;
	}

	public class AmazonServiceException : Exception
	{
		public AmazonServiceException(string message) : base(message) { }
	}

	public class ResponseEventArgs : EventArgs { }

	public class AmazonServiceResult<TRequest, TResponse>
	{
		public TResponse Response { get; internal set; }
		public Exception Exception { get; internal set; }
	}

	public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);

	/// <summary>Runs the SDK's callbacks on the main thread, one frame after the call.</summary>
	internal sealed class MainThreadDispatcher : MonoBehaviour
	{
		private static readonly Queue<Action> _pending = new Queue<Action>();

		internal static void Post(Action callback) => _pending.Enqueue(callback);

		private void Update()
		{
			int count = _pending.Count;
			for (int i = 0; i < count; i++) _pending.Dequeue()();
		}
	}

	/// <summary>Where the stand-in keeps its services' data, and how it reads and writes it.</summary>
	internal static class Storage
	{
		internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions
		{
			DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
			WriteIndented = true
		};

		internal static string Folder(params string[] parts)
		{
			string path = Path.Combine(Application.persistentDataPath, "aws", Path.Combine(parts));
			Directory.CreateDirectory(path);
			return path;
		}

		internal static string FileName(string key) => Uri.EscapeDataString(key);

		internal static T Read<T>(string path) where T : new() =>
			File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), Json) ?? new T() : new T();

		internal static void Write<T>(string path, T value) => File.WriteAllText(path, JsonSerializer.Serialize(value, Json));

		/// <summary>Does the work now and answers on the main thread in a later frame.</summary>
		internal static void Answer(Action work, Action callback)
		{
			work();
			if (callback == null) return;
			if (UnityEngine.Object.FindObjectOfType<MainThreadDispatcher>() != null) MainThreadDispatcher.Post(callback);
			else callback();
		}
	}
}
