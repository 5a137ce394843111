/*
 * Maps `lc_users` DynamoDB rows: `userId` is the hash key, and `username` is a global secondary
 * index hash key.
 */
using Amazon.DynamoDBv2.DataModel;

namespace LevelCreator
{
	[DynamoDBTable("lc_users")]
	public class LCUsername
	{
		[DynamoDBHashKey]
		public string userId { get; set; }
		[DynamoDBGlobalSecondaryIndexHashKey]
		public string username
		{
			get;
			set;
		}
	}
}
