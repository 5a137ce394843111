using System;
using Amazon.DynamoDBv2.DataModel;


namespace LevelCreator
{
	[DynamoDBTable("lc_levels")]
	public class LevelCreationMetaTable
	{
		//hash key
		[DynamoDBHashKey]									//Hash key
		public string LevelId{ get; set; }

		/// <summary>
		/// ModifiedDate and Plays are the range keys that the global secondary indexes sort on.
		/// </summary>
		[DynamoDBGlobalSecondaryIndexRangeKey()]			//Secondary range key
		public DateTime ModifiedDate { get; set; }
		/// <summary>
		/// DayOfYear and Week allow querying levels by time bucket.
		/// </summary>
		[DynamoDBGlobalSecondaryIndexHashKey()]				//Secondary hash key
		public int DayOfYear { get; set; }
		[DynamoDBGlobalSecondaryIndexHashKey()]				//Secondary hash key
		public int Week { get; set; }
		[DynamoDBGlobalSecondaryIndexHashKey()]				//Secondary hash key
		public string AuthorId{ get; set; }

		//Properties
		[DynamoDBProperty()]
		public string AuthorName{ get; set; }

		[DynamoDBProperty()]
		public DateTime CreateDate { get; set; }

		/// <summary>
		/// A bool cannot be a DynamoDB key attribute type, so how the SDK stores this decides
		/// whether the index works.
		/// </summary>
		[DynamoDBGlobalSecondaryIndexHashKey()]				//Secondary hash key
		public bool IsPublished { get; set; }

		[DynamoDBProperty()]
		public string LevelName { get; set; }

		[DynamoDBProperty()]
		public int CreatorVersion { get; set; }

		[DynamoDBProperty()]
		public int CountR5 { get; set; }

		[DynamoDBProperty()]
		public int CountR4 { get; set; }
		[DynamoDBProperty()]
		public int CountR3 { get; set; }
		[DynamoDBProperty()]
		public int CountR2 { get; set; }
		[DynamoDBProperty()]
		public int CountR1 { get; set; }

		//Crappy way, store the top score in the same table
		[DynamoDBProperty()]
		public int BestScore {get; set;}

		[DynamoDBProperty()]
		public string BestScoreName {get; set;}

		[DynamoDBGlobalSecondaryIndexRangeKey()]			//Secondary range key
		public int Plays { get; set; }

		[DynamoDBProperty()]
		public int Completions { get; set; }

		[DynamoDBProperty()]
		public int Reports { get; set; }
	}
}
