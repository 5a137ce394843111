/*
 * Holds a serializable record of a user-built level: author, dates, publish state, best score,
 * play counts and per-star rating counts, plus lists of placed items, areas and connectors. Each
 * placed element is a LevelCreationItemData whose position, scale and rotation are kept as
 * separate float fields. Vector3 and Quaternion properties read and write those fields. Items can
 * nest further items through subItems and carry extra saved values. AverageRating and RatingMode
 * recompute summary figures from the five rating counters on every read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Enums;

namespace LevelCreator
{
	[Serializable]
	public class LevelCreationData
	{
		public string levelId;

		public DateTime modifiedDate;

		public string authorId;

		public string authorName;

		public DateTime createDate;

		public bool isPublished;
		public string levelName;

		public int highScore;

		public string highScoreName = string.Empty;

		public int dayOfYear;
		public int week;

		public int creatorVersion;

		public int countR5;
		public int countR4;
		public int countR3;
		public int countR2;
		public int countR1;

		public int plays;
		public int completions;

		public int areaType;

		public int nameComparison;

		public bool synced;


		public List<LevelCreationItemData> items;

		public List<LevelCreationItemData> areas;

		public List<LevelCreationItemData> connectors;

		public float AverageRating
		{

			get
			{
				// This is the weighted mean of the star counts, and it returns 0 when there are no
				// ratings rather than dividing by zero; for example, one 1-star and one 5-star
				// give 6 / 2 = 3.0.
				int totalRatings = countR1 + countR2 + countR3 + countR4 + countR5;

				if (totalRatings == 0)
					return totalRatings;

				int totalScore = countR1 + (countR2 * 2) + (countR3 * 3) + (countR4 * 4) + (countR5 * 5);

				return (float)totalScore / totalRatings;
			}
		}

		public int RatingMode
		{
			get
			{
				int mode = 0;
				int highestCount = 0;

				// Strict comparisons let ties go to the lower star, so three 2-star and three
				// 4-star give 2; all-zero counts give 0.
				if (countR1 > highestCount)
				{
					mode = 1;
					highestCount = countR1;
				}

				if (countR2 > highestCount)
				{
					mode = 2;
					highestCount = countR2;
				}


				if (countR3 > highestCount)
				{
					mode = 3;
					highestCount = countR3;
				}


				if (countR4 > highestCount)
				{
					mode = 4;
					highestCount = countR4;
				}


				if (countR5 > highestCount)
				{
					mode = 5;

				}

				return mode;
			}
		}

		private DateTime _date;

	}

	[Serializable]
	public class LevelCreationItemData
	{


		//. Item data


		public string prefabName;
		public BlobColor color;

		public bool isGroup;

		public bool isClosed;

		public int startingAnchor;

		// Pos
		public float pX;
		public float pY;
		public float pZ;


		// Scale
		public float sX;
		public float sY;
		public float sZ;

		//Rotation
		public float rX;
		public float rY;
		public float rZ;


		public Vector3 Position
		{
			get
			{
				return new Vector3(pX, pY, pZ);
			}
			set
			{
				pX = value.x;
				pY = value.y;
				pZ = value.z;
			}
		}

		public Vector3 Scale
		{
			get
			{
				return new Vector3(sX, sY, sZ);
			}
			set
			{
				sX = value.x;
				sY = value.y;
				sZ = value.z;
			}
		}

		public Quaternion Rotation
		{
			get
			{
				return Quaternion.Euler(new Vector3(rX, rY, rZ));

			}
			// Stores Unity's eulerAngles, so a set followed by a get can give different but
			// equivalent angles.
			set
			{
				rX = value.eulerAngles.x;
				rY = value.eulerAngles.y;
				rZ = value.eulerAngles.z;
			}
		}

		public List<SavedValue> extraValues = new List<SavedValue>();

		public List<LevelCreationItemData> subItems;


	}
}
