using Globals;
using HarmonyLib;
using System;

namespace DynamicMusic.Patches
{
	[HarmonyPatch(typeof(Global))]
	public class Patch_GlobalMessage
	{
		/// <summary>
		/// Raised after the game's level cleanup and session reset; every manager subscribes in
		/// BaseSetup.
		/// </summary>
		public static Action OnCleanUps;
		public static Action OnResetSessions;

		[HarmonyPostfix]
		[HarmonyPatch(nameof(Global.OnLevelCleanup))]
		static void AfterLevelCleanup() => OnCleanUps?.Invoke();

		[HarmonyPostfix]
		[HarmonyPatch(nameof(Global.OnResetSession))]
		static void AfterResetSession() => OnResetSessions?.Invoke();
	}
}
