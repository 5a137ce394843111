// Stand-in for the AWS Mobile SDK for Unity: Cognito identity and Cognito Sync. An identity id is
// derived from the logins added, and kept as the SDK caches it; a dataset is a key/value store
// kept in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using UnityEngine;

namespace Amazon.CognitoIdentity
{
	public class AmazonCognitoIdentityResult<TResponse>
	{
		public TResponse Response { get; internal set; }
		public Exception Exception { get; internal set; }
	}

	public delegate void AmazonCognitoIdentityCallback<TResponse>(AmazonCognitoIdentityResult<TResponse> result);

	public class CognitoAWSCredentials : AWSCredentials
	{
		private readonly string _identityPoolId;
		private readonly RegionEndpoint _region;
		private readonly SortedDictionary<string, string> _logins = new SortedDictionary<string, string>();

		public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
		{
			_identityPoolId = identityPoolId;
			_region = region;
		}

		private string CacheKey => "CognitoIdentity:" + _identityPoolId;

		public void AddLogin(string providerName, string token) => _logins[providerName] = token;

		public string GetCachedIdentityId()
		{
			string id = PlayerPrefs.GetString(CacheKey, "");
			return id.Length > 0 ? id : null;
		}

		public void GetIdentityIdAsync(AmazonCognitoIdentityCallback<string> callback, AsyncOptions options = null)
		{
			var result = new AmazonCognitoIdentityResult<string>();
			Storage.Answer(() =>
			{
				string source = _logins.Count > 0
					? string.Join(";", _logins.Select(l => l.Key + "=" + l.Value))
					: SystemInfo.deviceUniqueIdentifier;
				byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(_identityPoolId + "|" + source));
				result.Response = _region.SystemName + ":" + new Guid(hash);
				PlayerPrefs.SetString(CacheKey, result.Response);
			}, () => callback?.Invoke(result));
		}
	}
}

namespace Amazon.CognitoSync
{
	public class AmazonCognitoSyncConfig : ClientConfig { }
}

namespace Amazon.CognitoSync.SyncManager
{
	public class CognitoSyncManager
	{
		private readonly CognitoAWSCredentials _credentials;

		public CognitoSyncManager(CognitoAWSCredentials credentials, AmazonCognitoSyncConfig config) { _credentials = credentials; }

		public Dataset OpenOrCreateDataset(string datasetName) =>
			new Dataset(Path.Combine(Storage.Folder("cognito", Storage.FileName(_credentials.GetCachedIdentityId() ?? "local")), Storage.FileName(datasetName) + ".json"));
	}

	public class Dataset
	{
		private readonly string _path;
		private readonly Dictionary<string, string> _records;

		internal Dataset(string path)
		{
			_path = path;
			_records = Storage.Read<Dictionary<string, string>>(path);
		}

		public string Get(string key) => _records.TryGetValue(key, out string value) ? value : null;

		public void Put(string key, string value)
		{
			_records[key] = value;
			Storage.Write(_path, _records);
		}

		public void SynchronizeAsync(AsyncOptions options = null) => Storage.Write(_path, _records);
	}
}
