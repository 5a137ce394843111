/*
 * Global settings kept in mutable static fields. They cover debug logging switches, feature
 * toggles, level count and starting index, in-app purchase product names and starting amount, and
 * timing values for input, HUD, task checks, end-of-game delays, fades and shop transitions.
 */
using System.Collections.Generic;

namespace Assets.Scripts.GameData
{
	public static class Defaults
	{
		/// <summary>
		/// These are static fields, not constants, so code can change them at run time and every
		/// reader sees the change.
		/// </summary>
		public static bool DebugFPSShowing = true;

		public static bool DebugEvents = false;
		public static bool DebugGeneralMessages = false;
		public static bool DebugInputMessages = false;
		public static bool DebugDataMessages = false;
		public static bool DebugStageMessages = false;
		public static bool DebugGameMessages = false;
		public static bool DebugAudioMessages = false;
		public static bool DebugShopMessages = false;
		public static bool DebugAdvertisingMessages = false;
		public static bool DebugGameUpMessages = true;
		public static bool DebugAnalyticsMessages = true;
		public static bool DebugAchievementMessages = false;
		public static bool DebugTaskMessages = false;


		public static bool ValidateSceneExists = true;

		public static bool UseBoosts = true;
		public static bool UseCollectables = true;
		public static bool UseObstacles = true;
		public static bool UseForces = true;
		public static bool UseRubble = true;
		public static bool UseParticles = true;
		public static bool UseRain = true;
		
		public static bool UseInversionSplat = true;
		
		public static bool UseRatingsPanel = false;

		public static bool AllowShopOnly = true;

		/// <summary>
		/// Level total and start index, used as given here; whether the range is inclusive depends
		/// on their readers.
		/// </summary>
		public static int LevelsTotal = 120;
		public static int LevelsStartIndex = 1;

		/// <summary>
		/// Left unassigned, so it starts false.
		/// </summary>
		public static bool TestIAPs;
		public static int StartingIAPAmount = 3;

		/// <summary>
		/// Shared mutable lists: any change to one is seen by every reader.
		/// </summary>
		public static List<string> iapConsumablesNames = new List<string>()
		{
			"cloneMachine", "tutorial", "undo"
		};

		public static List<string> iapNonConsumablesNames = new List<string>()
		{
			"unlockall"
		};

		public static float InputDelay = 0.1f;
		public static float HudDisplayFrequency = 0.2f;
		public static float TaskQueueCheckFrequency = 5f;
		public static float CheckShowAchievementFrequency = 3f;

		public static float GameLostDelay = 1.5f;
		public static float GameWonDelay = 1.0f;

		public static float FadeToBlackDuration = 0.5f;
		public static float FadeToGameDuration = 0.5f;

		public static float EnterShopDuration = 0.5f;
		public static float ExitShopDuration = 0.5f;
		public static float ShopPauseForVideo = 0.1f;
		public static float ShopReturnFromVideo = 0.25f;
	}
}
