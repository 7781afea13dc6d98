using DynamicMusic.Managers;
using Enemies;
using HarmonyLib;

namespace DynamicMusic.Patches
{
	[HarmonyPatch(typeof(ES_Dead))]
	class Patch_ES_Dead
	{
		/// <summary>
		/// Runs after the death state is entered, so a dying enemy stops counting as an aggressive
		/// foe, and its death time is recorded.
		/// </summary>
		[HarmonyPatch(nameof(ES_Dead.CommonEnter))]
		static void Postfix(ES_Dead __instance)
		{
			ExtendedEnemyManager.UnregisterEnemy(__instance.m_ai.m_enemyAgent);
			ExtendedEnemyManager.LastRelativeEnemyDead = EnemyIntensityManager.LastRelativeEnemyDead = Clock.Time;
		}
	}
}
