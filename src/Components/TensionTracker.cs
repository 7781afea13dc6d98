/*
 * Drives a music combat-cooldown game parameter from enemy pressure around the local player. Each
 * frame Update sums the costs of near enemies reachable within two course nodes, lets
 * PlayerConditionManager adjust that target, then UpdateIntensity steps the current value toward
 * it at most once per half second, and the result is sent to the sound engine. Start first strips
 * combat_cooldown_up_ sound events and RTPC names out of every music state data block.
 */
using System;
using System.Collections.Generic;
using DynamicMusic.Managers;
using DynamicMusic.Managers.EnemyTypes;
using DynamicMusic.Managers.PlayerConditions;
using DynamicMusic.Utils;
using Player;
using UnityEngine;

namespace DynamicMusic.Components
{
    public class TensionTracker : MonoBehaviour
    {
        public TensionTracker(IntPtr p) : base(p)
        {
        }

        private float m_current_intensity;

        private float m_decrease_intensity;

        private float m_increase_intensity;

        private float m_next_update;

        private float m_update_delay;

        private float m_total_intensity;

        private bool m_started;

        private bool m_found_enemy;

        private readonly bool DEBUG_ENABLED = false;

        private void FixDataBlocks()
        {
            foreach (var musicStateDataBlock in GameData.GameDataBlockBase<GameData.MusicStateDataBlock>.GetAllBlocks())
            {
                if (!(musicStateDataBlock is null))
                {
                    // Walks the list from the last index down so a removal does not shift entries
                    // that are still to be visited.
                    if (!(musicStateDataBlock.m_gameEventSounds is null) &&
                        musicStateDataBlock.m_gameEventSounds.Count > 0)
                        for (int index = musicStateDataBlock.m_gameEventSounds.Count - 1; index > -1; index--)
                        {
                            var gameEventSound = musicStateDataBlock.m_gameEventSounds[index];
                            if (!(gameEventSound is null) && !(gameEventSound.SoundEvent is null)
                                                          && gameEventSound.SoundEvent.Contains(
                                                              "combat_cooldown_up_"))
                                musicStateDataBlock.m_gameEventSounds.Remove(gameEventSound);
                        }

                    // Blanks only the first RTPC name when it mentions combat_cooldown_up_,
                    // leaving the rest of the block as it is.
                    if (!(musicStateDataBlock.m_RTPC_1 is null) &&
                        musicStateDataBlock.m_RTPC_1.Contains("combat_cooldown_up_"))
                        musicStateDataBlock.m_RTPC_1 = "";
                }
            }
        }

        /// <summary>
        /// Data blocks are cleaned before the condition manager is set up.
        /// </summary>
        public void Start()
        {
            FixDataBlocks();
            PlayerConditionManager.Setup();
        }

        /// <summary>
        /// With steps of 2 and a 0.5 second delay, intensity falls by at most 4 per second and
        /// rises by at most 4, or 8 when an enemy was found. m_started false makes the first
        /// UpdateIntensity run at once.
        /// </summary>
        public void Awake()
        {
            m_decrease_intensity = 2f;
            m_increase_intensity = 2f;
            m_update_delay = 0.5f;
            m_current_intensity = 0f;
            m_started = false;
        }

        private void UpdateMusicCoolDown()
        {
            MusicManager.Machine.Sound.SetRTPCValue(AK.GAME_PARAMETERS.COMBAT_COOLDOWN, m_current_intensity);
        }

        /// <summary>
        /// The rise step doubles from 2 to 4 when Update found a near enemy this frame, while the
        /// fall step stays 2.
        /// </summary>
        private float GetIncrement => m_increase_intensity * (m_found_enemy ? 2f : 1f);
        private float GetDecrement => m_decrease_intensity;

        private void UpdateIntensity()
        {
            // Between ticks the stored intensity is held, so the value Update sends only changes
            // every m_update_delay seconds.
            if (m_started && (Clock.Time < m_next_update))
            {
                return;
            }

            m_started = true;
            float currentIntensity = m_current_intensity;

            if (currentIntensity != m_total_intensity)
            {
                if (m_total_intensity > currentIntensity)
                {
                    // Example: target 10, current 7, an enemy found: min(3, 4) = 3, so the value
                    // reaches 10. With target 0 and current 50 it drops by min(50, 2) = 2, to 48.
                    currentIntensity += Math.Min(m_total_intensity - currentIntensity, GetIncrement);
                }
                else
                {
                    currentIntensity -= Math.Min(currentIntensity - m_total_intensity, GetDecrement);
                }

                // The value is clamped to 0 to 100 only when it moved, since the target itself may
                // exceed that range.
                if (currentIntensity > 100f)
                {
                    currentIntensity = 100f;
                }
                else if (currentIntensity < 0f)
                {
                    currentIntensity = 0f;
                }
            }

            m_current_intensity = currentIntensity;
            m_next_update = Clock.Time + m_update_delay;
        }

        public void Update()
        {
            // The target is rebuilt from zero every frame, so an enemy that is no longer near
            // stops counting at once.
            m_total_intensity = 0;
            m_found_enemy = false;

            if (PlayerManager.TryGetLocalPlayerAgent(out var playerAgent))
            {
                if (playerAgent.CourseNode != null)
                {
                    // Enemies found in the node search still add nothing unless their coster
                    // reports them near the player.
                    var nearestEnemies = AIGraph.AIG_CourseGraph.GetReachableEnemiesInNodes(playerAgent.CourseNode, 2)
                        .ToSystemList();
                    if (nearestEnemies != null)
                    {
                        foreach (var enemy in nearestEnemies)
                        {
                            RegularEnemyCoster enemyCoster = EnemyIntensityManager.GetCoster(enemy);

                            if (enemyCoster.IsNear(playerAgent))
                            {
                                float currentCost = enemyCoster.Cost();

                                // Each enemy's cost is adjusted for the player's locomotion
                                // condition before it is added to the total.
                                PlayerConditionManager
                                    .GetBonusOnCosts(ePlayerCondition.Locomotion, ref currentCost);

                                m_total_intensity += currentCost;
                                m_found_enemy = true;
                            }
                        }
                    }
                }
            }

            // Applied after the loop even when there is no local player or course node, so
            // conditions alone can set the target.
            PlayerConditionManager.GetOverallMaxIntensity(ref m_total_intensity);
            UpdateIntensity();
            UpdateMusicCoolDown();
        }

        public void OnGUI()
        {
            if (DEBUG_ENABLED)
            {
                GUIStyle label = new GUIStyle(GUI.skin.GetStyle("label"))
                {
                    fontSize = 13,
                    alignment = TextAnchor.MiddleCenter
                };

                GUI.Label(new Rect(550f, 650f, 900f, 500f),
                    "Music Intensity: " + m_current_intensity.ToString(), label);
            }
        }
    }
}
