/*
 * Maps a level id and an integer modified date onto items of the DynamoDB levelData table.
 */
using Amazon.DynamoDBv2.DataModel;


namespace LevelCreator
{
	[DynamoDBTable("levelData")]
	public class LC
	{
		//hash key
		[DynamoDBHashKey]									//Hash key
		public string LevelId{ get; set; }



		//Properties

		[DynamoDBProperty()]
		public int ModifiedDate { get; set; }

	}
}
