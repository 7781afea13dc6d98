/*
 * Routes enemy registration and removal to CombatManager and tracks death timing in static state.
 * After Setup, each Update drops watchers whose agents are dead or destroyed and leaves player
 * watchers in place. LastEnemyDeadStillRelative is true for 2 time units after the recorded death,
 * and only once a death has been recorded since the last level cleanup.
 */
using DynamicMusic.Extended;
using Enemies;
using System.Collections.Generic;
using UnityEngine;

namespace DynamicMusic.Managers
{
	public class ExtendedEnemyManager : GameManagers<ExtendedEnemyManager>
	{
		static float m_lastEnemyDead = 0f;
		static bool m_FirstenemyDead = false;

		const bool DEBUG = false;
		bool isSetup = false;

		protected override void Update()
		{
			if (!isSetup)
			{
				return;
			}

			List<AgentWatcher> watchers = CombatManager.Watchers;

			// Iterates backwards so that removing the current watcher does not shift entries that
			// are still to be visited.
			for (int i = watchers.Count - 1; i >= 0; i--)
			{
				AgentWatcher watcher = watchers[i];

				if (watcher.IsPlayer || watcher.Alive)
				{
					continue;
				}

				CombatManager.RemoveWatcher(watcher);
			}
		}

		public static void RegisterEnemy(EnemyAgent enemyAgent)
		{
			CombatManager.AddWatcher(enemyAgent);
		}

		public static void UnregisterEnemy(EnemyAgent enemyAgent)
		{
			CombatManager.RemoveWatcher(enemyAgent);
		}

		/// <summary>
		/// 80 per aggressive boss, matching EnemyAgentWatcher's boss score.
		/// </summary>
		public static float BossScore => CombatManager.Current.m_aggressiveBosses * 80f;
		public static int EnemiesAggressive => CombatManager.Current.m_aggressiveEnemies;
		public static bool LastEnemyDeadStillRelative => m_FirstenemyDead && m_lastEnemyDead + 2f > Clock.Time;

		/// <summary>
		/// Setting the time of a death also marks that one has happened this level.
		/// </summary>
		public static float LastRelativeEnemyDead
		{
			get => m_lastEnemyDead;
			set
			{
				m_FirstenemyDead = true;
				m_lastEnemyDead = value;
			}
		}

		protected override void Setup()
		{
			isSetup = true;
			BaseSetup();
		}

		protected override void OnLevelCleanup()
		{
			// Only the flag is reset, so a stale death time is ignored until a new death sets it.
			m_FirstenemyDead = false;
		}
	}
}
