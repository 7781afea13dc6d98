/*
 * Tracks, for one agent, a line-of-sight value for each other watcher, keyed by that watcher's
 * instance ID. The value rises while the target is visible and decays while it is not, and stays
 * between 0 and 10. OnSight updates one entry per call. GetHighestLOS then scans
 * CombatManager.Watchers to report the strongest entry and to total the intensity of targets that
 * are still seen. Setup must run first because it creates the dictionary. Subclasses supply
 * IntensityScore, IsPlayer and extra destruction work.
 */
using System.Collections.Generic;
using DynamicMusic.Data;
using DynamicMusic.Managers;
using DynamicMusic.Utils;
using Agents;
using UnityEngine;

namespace DynamicMusic.Extended
{
	public class AgentWatcher
	{
		protected Agent m_owner;
		protected DictionaryExtended<int, float> m_LOS;
		protected int m_instanceID;

		public void Setup(Agent agent)
		{
			m_owner = agent;

			m_LOS = new DictionaryExtended<int, float>();

			m_instanceID = agent.GetInstanceID();
		}

		public virtual float IntensityScore { get => 0f; }

		public bool IsTargetVisible(Agent agent) => UnityPhysicsUtils.IsAgentVisibleToAnother(m_owner, agent);

		public void RemoveLOSTarget(int id) => m_LOS.Remove(id);

		/// <summary>
		/// Distance is clamped to 10..50 first, so the sight branch always gives 1. Out of sight
		/// the factor is distance/50: a target 20 units away gives 0.4, and a target 10 or fewer
		/// units away gives 0.2. Both are scaled by the frame delta.
		/// </summary>
		float GetLOSMultiplier(Agent target, bool sight = false)
		{
			const float sightMaxDist = 50f;
			const float sightMinDist = 10f;

			float distanceToTarget = (m_owner.Position - target.Position).magnitude;

			distanceToTarget = Mathf.Clamp(distanceToTarget, sightMinDist, sightMaxDist);

			float distanceMul = sight ? Mathf.Min(distanceToTarget, sightMinDist) / sightMinDist : Mathf.Min(distanceToTarget, sightMaxDist) / sightMaxDist;

			return Clock.Delta * distanceMul;
		}

		public void OnSight(AgentWatcher target)
		{
			bool isVisible = IsTargetVisible(target.Agent);
			float mul = GetLOSMultiplier(target.Agent, isVisible);

			if (!m_LOS.ContainsKey(target.InstanceID))
				m_LOS.Add(target.InstanceID, 0f);

			// A new entry starts at 0. Visible targets gain the full delta up to the cap of 10,
			// and hidden ones lose the scaled delta down to 0.
			m_LOS[target.InstanceID] = isVisible ? Mathf.Min(10f, m_LOS[target.InstanceID] + mul) : Mathf.Max(m_LOS[target.InstanceID] - mul, 0f);
		}

		public virtual Agent Agent => m_owner;

		protected void DebugLog(string txt, bool error = false)
		{
			string fullString = GetType().Name + " - " + txt;

			if (error)
			{
				DebugLogger.Error(fullString);
			}
			else
			{
				DebugLogger.Warn(fullString);
			}
		}

		public virtual bool IsPlayer => false;
		public int InstanceID => m_instanceID;
		public bool Alive => m_owner != null && m_owner.Alive;
		public float LOSValue(AgentWatcher watcher) => m_LOS[watcher.InstanceID];

		/// <summary>
		/// Friendly keeps only non-player watchers and Enemy keeps only player watchers. The owner
		/// itself and targets with no entry yet are ignored. Score adds IntensityScore only for
		/// entries above 0, while los is the maximum of all matching entries.
		/// </summary>
		public void GetHighestLOS(eTargetType type, out float los, out float score)
		{
			los = 0f;
			score = 0f;

			foreach (AgentWatcher watcher in CombatManager.Watchers)
			{
				if (watcher.InstanceID != InstanceID)
				{
					bool shouldSkip = false;

					switch (type)
					{
						case eTargetType.Friendly:
							if (watcher.IsPlayer)
								shouldSkip = true;
							break;
						case eTargetType.Enemy:
							if (!watcher.IsPlayer)
								shouldSkip = true;
							break;
						default:
							break;
					}

					if (!shouldSkip && m_LOS.ContainsKey(watcher.InstanceID))
					{
						los = Mathf.Max(m_LOS[watcher.InstanceID], los);
						if (m_LOS[watcher.InstanceID] > 0f)
						{
							score += watcher.IntensityScore;
						}
					}
				}
			}
		}

		public virtual void OnDestroyed()
		{
			m_LOS.Clear();
		}
	}
}
