/*
 * Harmony postfix on EnemyAI.ModeChange. It registers the enemy with ExtendedEnemyManager when the
 * new mode is aggressive and unregisters it for any other mode. It does nothing when the AI or its
 * agent is null.
 */
using DynamicMusic.Managers;
using Enemies;
using HarmonyLib;
using UnityEngine;

namespace DynamicMusic.Patches
{
	[HarmonyPatch(typeof(EnemyAI))]
	class Patch_EnemyAI
	{
		[HarmonyPatch(nameof(EnemyAI.ModeChange))]
		static void Postfix(EnemyAI __instance)
		{
			if (__instance != null && __instance.m_enemyAgent != null)
			{
				if (__instance.Mode == Agents.AgentMode.Agressive)
				{
					ExtendedEnemyManager.RegisterEnemy(__instance.m_enemyAgent);
				}
				else
				{
					ExtendedEnemyManager.UnregisterEnemy(__instance.m_enemyAgent);
				}
			}
		}
	}
}
