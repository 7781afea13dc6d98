/*
 * Tracks, for one player agent, how visible each nearby aggressive enemy and each other player is,
 * and keeps counters shared by all its descriptors. Update first creates descriptors for agents
 * not yet tracked, then fires one multicast delegate that runs every descriptor's
 * UpdateVisibility. Each descriptor moves a 0..1 visibility value by line of sight and distance.
 * When the value crosses zero it calls RegisterDetection, which changes the watcher's counters. A
 * descriptor removes itself from the dictionaries and the delegate once its target is gone. Setup
 * must run before Update, because it sets the owner and creates both dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agents;
using AIGraph;
using DynamicMusic.Managers;
using DynamicMusic.Utils;
using Enemies;
using Player;
using UnityEngine;

namespace DynamicMusic.Extended
{
    public class PlayerAgentWatcher
    {
        /// <summary>
        /// Holds one UpdateVisibility per live descriptor. RefreshAgents adds them and
        /// DescriptorBase.Destroy removes them.
        /// </summary>
        private Action m_updateAction;

        /// <summary>
        /// Both dictionaries are keyed by the target agent's Unity instance ID.
        /// </summary>
        private DictionaryExtended<int, EnemyDescriptor> m_enemyDesc;
        private DictionaryExtended<int, PlayerDescriptor> m_playerDesc;

        private PlayerAgent m_owner;

        /// <summary>
        /// Set by PlayerDescriptor.RegisterDetection to 1 on detection and 0 on loss; it is a flag,
        /// not a count.
        /// </summary>
        private float m_playersVisible = 0;
        /// <summary>
        /// Number of enemy descriptors whose visibility is currently above zero. It moves by 1 on
        /// each visible/hidden transition.
        /// </summary>
        private int m_exposedToEnemies = 0;
        /// <summary>
        /// Distinct tracked enemies detected at least once; it drops only when such an enemy's
        /// descriptor is destroyed.
        /// </summary>
        private int m_enemiesSeen = 0;
        /// <summary>
        /// Sum of Points over enemies currently visible, added on detection and subtracted on loss.
        /// </summary>
        private float m_enemyScore = 0f;
        public void Setup(PlayerAgent agent)
        {
            m_owner = agent;
            m_enemyDesc = new DictionaryExtended<int, EnemyDescriptor>();
            m_playerDesc = new DictionaryExtended<int, PlayerDescriptor>();
        }

        public void Destroy()
        {
            m_owner = null;
            m_enemyDesc.Clear();
            m_playerDesc.Clear();
        }

        public void Update()
        {
            // Refreshing before invoking means a newly found agent gets its first visibility
            // update in the same call.
            RefreshEnemies();

            RefreshPlayers();

            m_updateAction?.Invoke();
        }

        /// <summary>
        /// Gathers living enemies in aggressive mode that the course graph reports as reachable
        /// from the owner's node, passing 3 as the search argument. With no node the list stays
        /// empty, so nothing is added, but existing descriptors keep updating.
        /// </summary>
        private void RefreshEnemies()
        {
            var agentList = new List<EnemyAgent>();

            if (m_owner.CourseNode != null)
            {
                var reachableEnemiesInNodes = AIG_CourseGraph.GetReachableEnemiesInNodes(m_owner.CourseNode, 3);
                if (reachableEnemiesInNodes != null && reachableEnemiesInNodes.Count > 0)
                {
                    for (var i = reachableEnemiesInNodes.Count - 1; i >= 0; i--)
                    {
                        var enemyAgent = reachableEnemiesInNodes[i];
                        if (enemyAgent == null || !enemyAgent.Alive || enemyAgent.AI.Mode != AgentMode.Agressive)
                        {
                            continue;
                        }

                        agentList.Add(enemyAgent);
                    }
                }
            }

            RefreshAgents(agentList, ref m_enemyDesc);
        }

        private void RefreshPlayers()
        {
            var playerAgentsInLevel = PlayerManager.PlayerAgentsInLevel;
            // With no players in the level nothing is added and existing player descriptors are
            // left as they are.
            if (playerAgentsInLevel == null || !(playerAgentsInLevel.Count > 0))
            {
                return;
            }

            RefreshAgents(PlayerManager.PlayerAgentsInLevel.Normalize(), ref m_playerDesc);
        }
        /// <summary>
        /// Creates a descriptor for each agent not already tracked by instance ID and not the
        /// owner, then subscribes it to m_updateAction. Agents that drop out of the list are not
        /// removed here; removal happens only through each descriptor's own Destroy.
        /// </summary>
        private void RefreshAgents<T,D>(List<T> agents,ref DictionaryExtended<int, D> desc) where T: Agent where D: DescriptorBase<T>
        {
            for (var i = 0; i < agents.Count; i++)
            {
                var agent = agents[i];
                var instanceID = agent.GetInstanceID();
                if (desc.ContainsKey(instanceID))
                {
                    continue;
                }

                // Leaves the owner out, so a player never watches itself.
                if (m_owner.GetInstanceID() == instanceID)
                {
                    continue;
                }
                D newDesc = Activator.CreateInstance<D>();
                newDesc.m_agentTarget = agent;
                newDesc.m_instanceID = agent.GetInstanceID();
                newDesc.m_playerWatcher = this;
                m_updateAction += newDesc.UpdateVisibility;

                desc.Add(instanceID, newDesc);
            }
        }

        /// <summary>
        /// Returns the largest visibility among player descriptors, or 0 when there are none; for
        /// values 0.2 and 0.7 it returns 0.7.
        /// </summary>
        public float GetHighestPlayerVisibility()
        {
            float toReturn = 0;

            var playerDesc = m_playerDesc.Values.ToList();
            for (int i = 0; i < playerDesc.Count; i++)
            {
                toReturn = Math.Max(toReturn, playerDesc[i].m_visibility);
            }

            return toReturn;
        }

        /// <summary>
        /// Same maximum over enemy descriptors; 0 means no tracked enemy currently has any
        /// visibility.
        /// </summary>
        public float GetHighestEnemyVisibility()
        {
            float toReturn = 0;

            var enemyDesc = m_enemyDesc.Values.ToList();
            for (int i = 0; i < enemyDesc.Count; i++)
            {
                toReturn = Math.Max(toReturn, enemyDesc[i].m_visibility);
            }

            return toReturn;
        }

        public int ExposedToEnemies
        {
            get { return m_exposedToEnemies; }
        }

        /// <summary>
        /// True while at least one enemy descriptor is above zero visibility.
        /// </summary>
        public bool UnderAttack
        {
            get { return m_exposedToEnemies > 0; }
        }

        public DictionaryExtended<int, PlayerDescriptor> PlayerDesc { 
            get
            {
                return m_playerDesc;
            }    
        }

        public class PlayerDescriptor : DescriptorBase<PlayerAgent>
        {
            public override void RegisterDetection(bool enabled)
            {
                // A loss writes -1, which the next line clamps to 0.
                m_playerWatcher.m_playersVisible = enabled ? 1 : -1;
                m_playerWatcher.m_playersVisible = Mathf.Max(0, m_playerWatcher.m_playersVisible);
            }

            public override void RegisterVisibilityValue(float visibility)
            {
                m_playerWatcher.RegisterPlayerVisibilityValue(visibility);
            }
        }

        private void RegisterPlayerVisibilityValue(float visibility)
        {
            
        }

        /// <summary>
        /// Returns the visible flag of the first player descriptor whose target has the given
        /// CharacterID, or false if none matches.
        /// </summary>
        public bool IsPlayerDescriptorVisible(int characterID)
        {
            List<PlayerDescriptor> list = this.m_playerDesc.Values.ToList<PlayerDescriptor>();
            for (int i = 0; i < list.Count; i++)
            {
                PlayerDescriptor playerDescriptor = list[i];
                if (playerDescriptor != null && playerDescriptor.m_agentTarget.CharacterID == characterID)
                {
                    return playerDescriptor.m_isVisible;
                }
            }
            return false;
        }

        public class EnemyDescriptor : DescriptorBase<EnemyAgent>
        {
            private bool m_enemySeen = false;
            /// <summary>
            /// Base value 8. A MiniBoss gives 18 and a Boss gives 58. Other types, or a missing
            /// target or enemy data, stay at 8.
            /// </summary>
            private float Points
            {
                get
                {
                    float toReturn = 8;
                    if(m_agentTarget != null && m_agentTarget.EnemyData != null)
                    {
                        switch(m_agentTarget.EnemyData.EnemyType)
                        {
                            case eEnemyType.Weakling:
                                break;
                            case eEnemyType.Standard:
                                break;
                            case eEnemyType.Special:
                                break;
                            case eEnemyType.MiniBoss:
                                toReturn += 10;
                                break;
                            case eEnemyType.Boss:
                                toReturn += 50;
                                break;
                           
                        }
                    }
                    return toReturn;
                }

            }

            /// <summary>
            /// The base Destroy has already run the hidden transition, which undoes the exposure
            /// and score. This override also takes the enemy back out of the seen count, if it was
            /// counted.
            /// </summary>
            protected override bool Destroy()
            {
                var toReturn = base.Destroy();
                if(toReturn && m_enemySeen)
                {
                    m_playerWatcher.m_enemiesSeen--;
                }
                return toReturn;
            }


            /// <summary>
            /// The seen count rises once per descriptor, while exposure and score follow every
            /// transition. For example, spotted, lost, then spotted again gives exposure +1, -1, +1
            /// and score +8, -8, +8, with seen staying at 1.
            /// </summary>
            public override void RegisterDetection(bool enabled)
            {
                if(enabled && !m_enemySeen)
                {
                    m_playerWatcher.m_enemiesSeen++;
                    m_enemySeen = true;
                }
                m_playerWatcher.m_exposedToEnemies += enabled ? 1 : -1;
                m_playerWatcher.m_enemyScore += enabled ? Points : -Points;
            }

            public override void RegisterVisibilityValue(float visibility)
            {
                m_playerWatcher.RegisterEnemyVisibilityValue(visibility);
            }

            /// <summary>
            /// Dead enemies are also removed, not only missing ones.
            /// </summary>
            protected override bool IsDestroyable
            {
                get { return (m_agentTarget == null || !m_agentTarget.Alive); }
            }
        }

        public int EnemiesSeen
        {
            get
            {
                return m_enemiesSeen;
            }
        }

        public  float GetEnemyScore()
        {
            return m_enemyScore;
        }

        public void RegisterEnemyVisibilityValue(float visibility)
        {
            
        }

        /// <summary>
        /// Per-target visibility record. Subclasses decide through RegisterDetection and
        /// RegisterVisibilityValue how transitions change the watcher's counters.
        /// </summary>
        public abstract class DescriptorBase<T> where T : Agent
        {
            public int m_instanceID;
            public T m_agentTarget;
            public PlayerAgentWatcher m_playerWatcher;
            public float m_visibility;
            public bool m_isVisible;

            public abstract void RegisterDetection(bool enabled);

            public abstract void RegisterVisibilityValue(float visibility);

            /// <summary>
            /// If the target is destroyable, it zeroes visibility and forces the hidden transition,
            /// so any counters this descriptor raised are undone. It then pushes 0, unsubscribes,
            /// and removes its ID from both dictionaries. Returns whether it did so.
            /// </summary>
            protected virtual bool Destroy()
            {
                if (IsDestroyable)
                {
                    m_visibility = 0;
                    VisibilityEnabled(false);
                    RegisterVisibilityValue(0);
                    m_playerWatcher.m_updateAction -= this.UpdateVisibility;
                    m_playerWatcher.m_enemyDesc.Remove(m_instanceID);
                    m_playerWatcher.m_playerDesc.Remove(m_instanceID);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Calls RegisterDetection only on an actual change, so the counters move exactly once
            /// per transition.
            /// </summary>
            private void VisibilityEnabled(bool enabled)
            {
                if (m_isVisible != enabled)
                {
                    m_isVisible = enabled;
                    RegisterDetection(enabled);
                }
            }

            public void UpdateVisibility()
            {
                // Checking destruction first stops a missing or dead target from being ray-tested.
                if (Destroy())
                {
                    return;
                }
                
                bool isVisible = UnityPhysicsUtils.IsAgentVisibleToAnother(m_playerWatcher.m_owner, m_agentTarget);

                var sightLineMult = GetSightLineMultiplier(isVisible);
                m_visibility = Mathf.Clamp01(m_visibility + (isVisible ? sightLineMult : -sightLineMult));

                RegisterVisibilityValue(m_visibility);
                // Any visibility above zero counts as visible, so a target stays detected while
                // its value decays after sight is lost.
                VisibilityEnabled(m_visibility > 0);
            }

            /// <summary>
            /// Distance is clamped to 10..50. When visible, the multiplier is min(d,10)/10, which
            /// is always 1 after the clamp. When hidden it is d/50, from 0.2 to 1. The step is
            /// Clock.Delta times 1 when visible and Clock.Delta times 0.15 times d/50 when hidden.
            /// At 25 units, Clock.Delta summing to 1 raises visibility fully, while decay removes
            /// only 0.075 over the same span.
            /// </summary>
            public float GetSightLineMultiplier(bool isVisible)
            {
                float maxDistance = 50;
                float minDistance = 10;
                float totalDistance = (m_playerWatcher.m_owner.Position - m_agentTarget.Position).magnitude;
                totalDistance = Mathf.Clamp(totalDistance, minDistance, maxDistance);
                float mult = isVisible ? (Mathf.Min(totalDistance, minDistance) / minDistance) : (Mathf.Min(totalDistance, maxDistance) / maxDistance);
                return Clock.Delta * 0.01f * mult * (isVisible ? 100 : 15);
            }

            protected virtual bool IsDestroyable
            {
                get { return m_agentTarget == null; }
            }
        }
    }
}
