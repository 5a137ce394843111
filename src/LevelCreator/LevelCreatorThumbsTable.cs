/*
 * Maps a level id to its thumbnail string in the DynamoDB levelThumbs table, keyed by levelId.
 */
using Amazon.DynamoDBv2.DataModel;


namespace LevelCreator
{
	[DynamoDBTable("levelThumbs")]
	public class LevelCreatorThumbsTable
	{
		//hash key
		[DynamoDBHashKey]									//Hash key
		public string levelId{ get; set; }



		//Properties

		[DynamoDBProperty()]
		public string Thumb { get; set; }

	}
}
