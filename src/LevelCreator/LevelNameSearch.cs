/*
 * Maps a level name to a level id in the DynamoDB lc_search table, with the name as key.
 */
using Amazon.DynamoDBv2.DataModel;


namespace LevelCreator
{
	[DynamoDBTable("lc_search")]
	public class LevelNameSearch
	{
		//hash key
		[DynamoDBHashKey]									//Hash key
		public string LevelName{ get; set; }

		[DynamoDBProperty()]
		public string LevelId { get; set; }

	}
}
