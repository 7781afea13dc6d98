/*
 * Enemy watcher that keeps CombatManager's aggressive-enemy and aggressive-boss counters in step
 * with its own lifetime. Setup increments them before calling the base setup, and OnDestroyed
 * decrements them using the type stored at Setup. For intensity scoring a boss counts 80 and any
 * other enemy counts 8.
 */
using DynamicMusic.Data;
using DynamicMusic.Managers;
using DynamicMusic.Utils;
using Enemies;
using UnityEngine;
using Agents;

namespace DynamicMusic.Extended
{
	public class EnemyAgentWatcher : AgentWatcher
	{
		eEnemyType m_enemyType;
		EnemyAgent m_agent;

		public void Setup(EnemyAgent enemy)
		{
			CombatManager.Current.m_aggressiveEnemies += 1;
			if (enemy.EnemyData.EnemyType == eEnemyType.Boss)
				CombatManager.Current.m_aggressiveBosses += 1;

			m_enemyType = enemy.EnemyData.EnemyType;
			m_agent = enemy;
			base.Setup(enemy);
		}

		public EnemyAgent EnemyAgent => m_agent;
		public eEnemyType EnemyType => m_enemyType;
		/// <summary>
		/// Returns null if the AI, its target or the target's agent is missing.
		/// </summary>
		public Agent Target
			=> m_agent?.AI?.Target?.m_agent;

		public override float IntensityScore => m_enemyType != eEnemyType.Boss ? 8f : 80f;

		public override void OnDestroyed()
		{
			CombatManager.Current.m_aggressiveEnemies -= 1;
			if (m_enemyType == eEnemyType.Boss)
				CombatManager.Current.m_aggressiveBosses -= 1;

			base.OnDestroyed();
		}
	}
}
