/*
 * Tracks, for one player agent, which enemy costers that player is engaged with and how long each
 * engagement stays relevant. The manager passes costers in through AddCoster and RemoveCoster and
 * calls Update each frame. Update rechecks line of sight to each coster's enemy and opens or
 * narrows a time window for that coster. For remote players it also keeps a window for the local
 * player's view of this player. GetResults compares those windows with Clock.Time to sum coster
 * costs and set flags. AddCoster, RemoveCoster, Update and ResetValues all return early until
 * Setup has set isSetup.
 */
using System;
using AIGraph;
using Player;
using DynamicMusic.Utils;
using System.Collections.Generic;
using UnityEngine;
using DynamicMusic.Managers.EnemyTypes;
using System.Linq;

namespace DynamicMusic.Extended
{
    public class PlayerScoreKeeper{
        /// <summary>
        /// How far off the score can be visible over long ranges,
        /// Eventually you won 't be able to see the enemies, but could still see their decals.
        /// </summary>
        public static readonly float MIN_DISTANCE = 5f;
        /// <summary>
        /// Upper clamp for distances: at or beyond it a window gets the shortest cooldown. It is
        /// also the distance used for costers that have no enemy.
        /// </summary>
        public static readonly float MAX_DISTANCE = 60f;

        /// <summary>
        /// Window lengths in seconds, on the Clock.Time scale. Close sightings lean toward the
        /// maximum and far ones toward the minimum; see GetCooldownVisibility.
        /// </summary>
        public static readonly float MAX_VISIBILITY_COOLDOWN = 30f;
        public static readonly float MIN_VISIBILITY_COOLDOWN = 8f;

		/// <summary>
		/// State kept for each coster for this player. Its relevance window starts at
		/// m_threat_visibilityStart and lasts m_threat_visibilityExpire seconds. GetResults counts
		/// the window only after a sighting has set firstVisibility.
		/// </summary>
		public class PlayerScore{
            public int instanceID;
            public float m_threat_visibilityStart;
            public float m_threat_visibilityExpire;
            public RegularEnemyCoster coster;
            /// <summary>
            /// Result of the most recent Update. GetResults reads it to set hasEnemyVisibility.
            /// </summary>
            public bool visible;
            public bool firstVisibility;
        }

        public bool PlayerAgentsScoreVisibleToLocal;
        public bool isSetup;
        private PlayerAgent m_owner;
        public float m_PlayerAgentsScoreVisibilityToLocalDistance;
        private List<PlayerScore> m_scores;
        /// <summary>
        /// Window during which the local player counts as aware of this remote player's fight.
        /// UpdateEnemyVisibilities refreshes it and GetResults reads it. m_localvisibilityFirst
        /// gates the window and is the only part of it that ResetValues clears.
        /// </summary>
        public float m_localvisibilityStart;
        public float m_localvisibilityExpire;
        private bool m_localvisibilityFirst;
        /// <summary>
        /// Stays -1 while unregistered and is only used in log messages.
        /// </summary>
        private int m_charID = -1;

        public void Setup(PlayerAgent agent)
        {
            m_owner     = agent;
            m_charID    = agent.CharacterID;
            m_scores    = new List<PlayerScore>();
            // ResetValues returns early here unless the keeper is already set up, because isSetup
            // is only set afterwards. The new list is empty either way.
            ResetValues();
            DebugLogger.Warn("Setting up PlayerScore for PlayerAgent for characterID " + m_charID);
            isSetup     = true;
        }

        /// <summary>
        /// Clears every tracked coster, so the keeper counts nothing until AddCoster supplies
        /// costers again. The stored local-window times are kept but ignored until
        /// m_localvisibilityFirst is set again.
        /// </summary>
        public void ResetValues()
        {
            if (!isSetup)
                return;

            m_localvisibilityFirst = false;
            m_scores.Clear();
            PlayerAgentsScoreVisibleToLocal = false;
        }

        public void UnRegister()
        {
            DebugLogger.Warn("Unregistering PlayerScore for PlayerAgent for characterID " + m_charID);
            m_owner = null;
            // Runs while isSetup is still true, so the score list really is cleared before the
            // keeper is marked unset.
            ResetValues();
            m_charID = -1;
            isSetup = false;
        }

        public void OnLevelClean()
        {
            ResetValues(); 
        }

        /// <summary>
        /// Reads m_owner, which is null before Setup and after UnRegister. Callers check isSetup
        /// first.
        /// </summary>
        public bool IsLocallyOwned => m_owner.IsLocallyOwned;

        public PlayerAgent Owner => m_owner;

        public void RemoveCoster(RegularEnemyCoster coster)
        {
            if (!isSetup) return;

            // AddCoster keeps instance IDs unique, so at most one entry matches and the loop stops
            // at it.
            for (int i = m_scores.Count - 1; i >= 0; i--)
            {
                var score = m_scores[i];
                if (score.instanceID == coster.instanceID)
                {
                    m_scores.RemoveAt(i); 
                    return;
                }
            }
        }

        /// <summary>
        /// Gets the enemies that are within 2 connections or less from this agents node
        /// </summary>
        private List<int> ReachableEnemyInstances 
        {
            get
            {
                var reachableEnemies = new List<int>();
                // With no course node the list stays empty.
                if (m_owner.CourseNode != null)
                {
                    var enemies = AIG_CourseGraph.GetReachableEnemiesInNodes(m_owner.CourseNode, 2);
                    for (int i = 0; i < enemies.Count; ++i)
                    {
                        reachableEnemies.Add(enemies[i].GetInstanceID());
                    }
                }
                return reachableEnemies;
            } 
        }
  
        public void AddCoster(RegularEnemyCoster coster)
        {
            if (!isSetup) return;

            var instanceID = coster.instanceID;
            // Registering the same coster again keeps the first entry along with its timing.
            for (int i = 0; i < m_scores.Count; i++)
            {
                if (m_scores[i].instanceID == instanceID)
                {
                    return; //edge case
                }
            }

            m_scores.Add(new PlayerScore
            {
                coster      = coster,
                instanceID  = coster.instanceID
            });
        }

        /// <summary>
        /// Clamps the distance to 5..60, divides by 60, and interpolates from 30 s down to 8 s, so
        /// nearer enemies stay relevant longer. At 30 units the norm is 0.5, giving 19 s. At 100
        /// units it clamps to 60, giving 8 s. At 2 units it clamps to 5 (norm about 0.083), giving
        /// about 28.2 s, so the full 30 s is never produced.
        /// </summary>
        private float GetCooldownVisibility(float magnitude)
        {
            float norm = Math.Max(Math.Min(magnitude, MAX_DISTANCE), MIN_DISTANCE) / MAX_DISTANCE;
            return Mathf.Lerp(MAX_VISIBILITY_COOLDOWN, MIN_VISIBILITY_COOLDOWN, norm);
        }

        private float GetLocalPlayerDistance
        {
            get
            {
                // With no local agent this returns 0, which GetCooldownVisibility clamps to
                // MIN_DISTANCE.
                var playerAgent = PlayerManager.GetLocalPlayerAgent();
                if (playerAgent == null)
                    return 0;

                return (m_owner.EyePosition - playerAgent.Position).magnitude;
            }
        }

        /// <summary>
        /// Returns true when the owner sees the coster's enemy directly, or when any enemy already
        /// in enemiesSeen sees it. enemiesSeen fills in m_scores order, so an enemy whose only
        /// spotter comes later in the list is not reached this frame.
        /// </summary>
        bool IsVisibleToSeenEnemiesOrNot(Dictionary<int, Enemies.EnemyAgent> enemiesSeen, PlayerScore score)
        {
            // A direct sighting also puts the enemy into enemiesSeen, so later enemies can count
            // as seen through it.
            if (UnityPhysicsUtils.IsAgentVisibleToAnother(m_owner, score.coster.Enemy ))
            {
                if (!enemiesSeen.ContainsKey(score.instanceID))
                    enemiesSeen.Add(score.instanceID, score.coster.Enemy); 
                return true;
            }

            var visibleEnemies = enemiesSeen.ToList();
            for (int i = 0; i < visibleEnemies.Count; i++)
            {
                var kvPair = visibleEnemies[i];
                var enemy = kvPair.Value;

                if(enemy.GetInstanceID() != score.coster.instanceID && UnityPhysicsUtils.IsAgentVisibleToAnother(enemy, score.coster.Enemy))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a fresh enemiesSeen map each frame and walks m_scores in order, refreshing or
        /// narrowing each coster's window. It then updates the local-visibility window from the
        /// results.
        /// </summary>
        private void UpdateEnemyVisibilities()
        { 
            bool hasVisibleEnemies = false;
            var enemiesSeen = new Dictionary<int, Enemies.EnemyAgent>();

            for (int i = 0; i < m_scores.Count; i++)
            {

                PlayerScore score = m_scores[i];

                var coster = score.coster;
                bool isVisible = false;

                if (coster != null)
                {
                    if (coster.Enemy != null)
                    {
                        //if the player can see the enemy, they are involved in and aware of an encounter with a foew.
                        if( IsVisibleToSeenEnemiesOrNot(enemiesSeen, score))
                        { 
                            isVisible = true;
                        }
                    }
                }

                // A coster whose enemy is gone counts as out of reach, so its window can only
                // shrink.
                float distance = coster != null && coster.Enemy != null ? coster.DistanceFromEnemy(m_owner) : MAX_DISTANCE;
                float visibleCooldown = GetCooldownVisibility(distance);
                if (isVisible)
                {
                    hasVisibleEnemies = true;
                    if (score.firstVisibility == false)
                    {
                        score.firstVisibility = true;
                    }
                    // A sighting restarts the window at the current time with a length based on
                    // distance: at 30 units it stays open 19 s.
                    score.m_threat_visibilityExpire = visibleCooldown;
                    score.m_threat_visibilityStart = Clock.Time;
                }
                else
                {
                    // Out of sight, a window is never lengthened, only shortened as the enemy
                    // moves away. A window opened at 10 units (about 26.3 s) drops to 8 s once the
                    // enemy is 60 or more units off.
                    score.m_threat_visibilityExpire = Math.Min(score.m_threat_visibilityExpire, visibleCooldown);
                }
                score.visible = isVisible;
            }

            bool localCanSee = false;

            var localAgent = PlayerManager.GetLocalPlayerAgent();
            // This part is skipped for the locally owned player and when there is no local agent,
            // so these fields only change for remote teammates.
            if (localAgent != null && !IsLocallyOwned)
            {
                if (UnityPhysicsUtils.IsAgentVisibleToAnother(m_owner, localAgent))
                {
                    localCanSee = true;
                }

                var visibleCooldown = GetCooldownVisibility(GetLocalPlayerDistance);
                // The window refreshes only when the visibility check between this player and the
                // local agent succeeds and this player saw at least one enemy this frame.
                // Otherwise it only narrows, like the enemy windows.
                if (localCanSee && hasVisibleEnemies)
                {
                    m_localvisibilityStart = Clock.Time;
                    m_localvisibilityExpire = visibleCooldown;
                    m_localvisibilityFirst = true;
                }
                else
                {
                    m_localvisibilityExpire = Math.Min(m_localvisibilityExpire, visibleCooldown);
                }
            } 
 
        }

        public void Update()
        {
            if (!isSetup) return;

            UpdateEnemyVisibilities();
        }

        /// <summary>
        /// Reads only state stored by the last Update and compares the windows with the current
        /// time. Every output starts false or zero.
        /// </summary>
        public void GetResults(out float totalScore, out bool hasEnemyVisibility, out bool hasCombatSituation, out bool hasLocalRelative)
        {
            totalScore = 0;
            hasCombatSituation = false;
            hasEnemyVisibility = false;
            hasLocalRelative = false;

            var curTime = Clock.Time;
            // Only remote players can report hasLocalRelative, and only after at least one refresh
            // since the last reset.
            if (IsLocallyOwned == false && 
                        m_localvisibilityFirst && 
                        m_localvisibilityStart + m_localvisibilityExpire > Clock.Time)
            {
                //cool down for local player to see your world at all
                hasLocalRelative = true;
            }

            for (int i = 0; i < m_scores.Count; i++)
            {
                var score = m_scores[i];
                bool isVisible = score.visible;

                if (isVisible)
                {
                    hasEnemyVisibility = true;
                }


                //Wait till threat relevance cool down passes.
                if (
                    score.firstVisibility &&
                        score.m_threat_visibilityStart + score.m_threat_visibilityExpire > curTime)
                {
                    hasCombatSituation = true;
                    // Each coster with an open window adds its Cost. For example, two regular
                    // enemies (8 each) and one miniboss (40) give 56.
                    totalScore += score.coster.Cost();
                }
            }  
        }
    }
}
