/*
 * Holds two managers that shape the music from the player's situation. PlayerConditionManager
 * plays a stinger when a teammate goes down or leaves, chosen by how many remote players are dead.
 * It also lets callers ask the registered player conditions to adjust a cost or a maximum
 * intensity. TensionTrackerManager keeps an intensity from 0 to 100 built from enemy score,
 * running and timed intensity holders. It recalculates the intensity at most every half second and
 * sends it to the music machine on every update. Its Setup also edits the game's music state
 * blocks in place.
 */
using DynamicMusic.Components;
using DynamicMusic.Data;
using DynamicMusic.Managers.PlayerConditions;
using DynamicMusic.Utils;
using System;
using System.Linq;
using System.Collections.Generic;
using Player;
using UnhollowerBaseLib;

namespace DynamicMusic.Managers
{
    public class PlayerConditionManager : GameManagers<PlayerConditionManager>
    {
        /// <summary>
        /// Delayed call into StingerTeammateDowned, created in Setup, so OnTeammateDownStinger only
        /// works after setup.
        /// </summary>
        private CallBackUtils.CallBack<bool> m_StingerTeammateDownedCallBack;
        /// <summary>
        /// Queues the stinger instead of playing it at once, with a delay of 0.5 when play_stinger
        /// is true and 0.25 otherwise, passed to QueueCallBack.
        /// </summary>
        public static void OnTeammateDownStinger(bool play_stinger)
        {
            Current.m_StingerTeammateDownedCallBack.QueueCallBack((play_stinger)? 0.5f : 0.25f, play_stinger);
        }

        /// <summary>
        /// Counts players in the level who are not alive and not locally owned, then picks an event
        /// by that count and by isDowned. Example: two such players with isDowned true post the
        /// first event of the second pair. A count of 0 or more than 3 falls back to the default
        /// event, which is also posted at level cleanup.
        /// </summary>
        private void StingerTeammateDowned(bool isDowned)
        {
            int teammates = 0;
            for (int i = PlayerManager.PlayerAgentsInLevel.Count - 1; i >= 0; i--)
            {
                PlayerAgent player = PlayerManager.PlayerAgentsInLevel[i];
                if (player != null && (!player.Alive) && (!player.IsLocallyOwned) )
                {
                    teammates += 1;
                }
            }

            uint teammateDownedEvent = 2126262774U;

            if (teammates == 1)
            {
                teammateDownedEvent = isDowned ? 1370147988U : 2674252076U;
            }
            else if (teammates == 2)
            {
                teammateDownedEvent = isDowned ? 2499815655U : 1658897433U;
            }
            else if (teammates == 3)
            {
                teammateDownedEvent = isDowned ? 3780203838U : 1674812862U;
            }
            MusicManager.Machine.Sound.Post(teammateDownedEvent, true);
        }


        protected override void OnLevelCleanup()
        {
            MusicManager.Machine.Sound.Post(2126262774U , true);
        }

        /// <summary>
        /// Any player leaving posts the stinger with isDowned set to false, which picks the second
        /// event of the pair for the remaining dead count.
        /// </summary>
        protected override void OnUnRegisteredPlayerAgent(PlayerAgent player)
        {
            StingerTeammateDowned(false);
        }

        protected override void Setup()
        {
            m_StingerTeammateDownedCallBack = CallBackManager.CreateCallBack<bool>(StingerTeammateDowned);
            
            // One condition object for each kind. Dictionary.Add throws if the same key is added
            // twice.
            conditions = new Dictionary<ePlayerCondition, PlayerConditionBase>();

            conditions.Add(ePlayerCondition.Health, new PlayerConditionHealth());
            conditions.Add(ePlayerCondition.Locomotion, new PlayerConditionLocomotion());
            conditions.Add(ePlayerCondition.Teammates, new PlayerConditionTeammates());

            BaseSetup();
        }

        /// <summary>
        /// Lets the matching condition change cost in place. A kind with no registered condition
        /// leaves cost as it is.
        /// </summary>
        public void GetBonusOnCosts(ePlayerCondition ePlayerCondition, ref float cost)
        {
            if (conditions.TryGetValue(ePlayerCondition, out PlayerConditionBase c))
            {
                c.GetBonusOnCost(ref cost);
            }
        }

        /// <summary>
        /// Asks only the condition for this kind; a kind with no registered condition leaves
        /// max_intensity as it is.
        /// </summary>
        public void GetBonusMaxIntensity(ePlayerCondition ePlayerCondition, ref float max_intensity)
        {
            if (conditions.TryGetValue(ePlayerCondition, out PlayerConditionBase c))
            {
                c.CheckOverallMaxIntensity(ref max_intensity);
            }
        }

        /// <summary>
        /// Passes max_intensity through every condition in turn, so each one sees the value left by
        /// the condition before it.
        /// </summary>
        public void GetOverallMaxIntensity(ref float max_intensity)
        {
            var conditionList = conditions.Values.ToList();
            for (int i = 0; i < conditionList.Count; i++)
            {
                conditionList[i].CheckOverallMaxIntensity(ref max_intensity);
            }
        }

        private Dictionary<ePlayerCondition, PlayerConditionBase> conditions;
    }

    /// <summary>
    /// Intensity is the sum of three parts, clamped to 0–100. Each part moves a fixed step per
    /// update towards its own target, so changes ramp up and down over several half-second updates.
    /// </summary>
    public class TensionTrackerManager : GameManagers<TensionTrackerManager>
    {
        /// <summary>
        /// A cap requested by other code. duration holds the absolute Clock.Time at which it
        /// expires, not a length of time.
        /// </summary>
        public struct MaxIntensityHolder
        {
            public float max_intensity;
            public float duration;
        }


        /// <summary>
        /// Time between intensity recalculations, compared against Clock.Time.
        /// </summary>
        private float m_update_delay = 0.5f;

        private float m_next_update;

        /// <summary>
        /// False until the first update, so the first call recalculates at once whatever
        /// m_next_update holds.
        /// </summary>
        private bool m_started;

        /// <summary>
        /// Enemy part: rises by 8 per update while it is below the enemy score and falls by 4
        /// otherwise, staying within 0 to 100.
        /// </summary>
        private float m_IntEnemyCurr;
        private float m_IntEnemyInc = 8;
        private float m_IntEnemyDec = 4;

        /// <summary>
        /// Running part: rises by 5 per update while the local player runs and the total is under
        /// 40, never going past 40 itself; otherwise it falls by 4.
        /// </summary>
        private float m_IntRunCurr;
        private float m_IntRunInc = 5;
        private float m_IntRunDec = 4;
        private float m_IntRunMax = 40;

        /// <summary>
        /// Holder part: moves towards the largest unexpired holder cap, up by 8 or down by 4 per
        /// update.
        /// </summary>
        private float m_IntHolderCurr;
        private float m_IntHolderInc = 8;
        private float m_IntHolderDec = 4;

        private List<MaxIntensityHolder> m_intensity_holders;

        public float CurrentIntensity
        {
            get
            {
                // Example: an enemy part of 60, running part of 30 and holder part of 20 sum to
                // 110, which is clamped to 100.
                float result = m_IntEnemyCurr + m_IntRunCurr + m_IntHolderCurr;
                return UnityEngine.Mathf.Clamp(result, 0, 100f);

            }
        }

        private MusicMachine m_machine;


        protected override void Update()
        {
            TestDebug();
            UpdateIntensity();
            UpdateMusicCoolDown();
        }


        private void TestDebug()
        {
        }

        private void UpdateMusicCoolDown()
        {

            // Sent on every update, even though the value only changes every half second.
            MusicManager.Machine.Sound.SetRTPCValue(2484267635U, CurrentIntensity);
        }

        public String DebugLog()
        {
            return "Music Intensity : " + CurrentIntensity;
        }

        public static void AddIntensityHolder(float max_intensity, float duration, bool forceMaxIntensity = false)
        {
            Current.AddMaxIntensityHolder(max_intensity, duration, forceMaxIntensity);
        }
        /// <summary>
        /// Caps are clamped to 0–100 and stored with an absolute expiry. With force, the holder
        /// part jumps straight to the cap when it is lower, instead of climbing by 8 per update.
        /// Example: a holder part of 10 with a forced cap of 70 becomes 70 at once.
        /// </summary>
        public void AddMaxIntensityHolder(float max_intensity, float duration, bool force)
        {

            max_intensity = UnityEngine.Mathf.Clamp(max_intensity, 0, 100);

            m_intensity_holders.Add(new MaxIntensityHolder()
            {
                max_intensity = max_intensity,
                duration = Clock.Time + duration,
            });

            if (force)
            {
                if (m_IntHolderCurr < max_intensity)
                {
                    m_IntHolderCurr = max_intensity;
                }
            }

            DebugLogger.Message($"Added IntensityHolder max_intensity : {max_intensity}  duration : {duration} forceMaxIntensity : {force}");
        }


        /// <summary>
        /// Each part is cast to int after its step, so it stays a whole number. While
        /// CombatManager.LocalMachine is null no part changes, but the next update time is still
        /// moved forward.
        /// </summary>
        private void UpdateIntensity()
        {
            if (m_started && Clock.Time < m_next_update)
            {
                return;
            }
            m_started = true;

            if (CombatManager.LocalMachine != null)
            {
                float value = CombatManager.LocalMachine.m_playerWatcher.GetEnemyScore();

                if (m_IntEnemyCurr < value)
                {
                    // Example: with a part of 20 and an enemy score of 25, the part becomes 28,
                    // above the score. The next update with the same score lowers it to 24, and
                    // the one after raises it again.
                    m_IntEnemyCurr = (int)UnityEngine.Mathf.Min(m_IntEnemyCurr + m_IntEnemyInc, 100);
                }
                else
                {
                    m_IntEnemyCurr = (int)UnityEngine.Mathf.Max(m_IntEnemyCurr - m_IntEnemyDec, 0);
                }

                PlayerAgent player = PlayerManager.GetLocalPlayerAgent();

                if (player != null)
                {
                    if (player.Locomotion != null && player.Locomotion.IsRunning)
                    {
                        // The running part only grows while the total is under 40, so running
                        // alone cannot push intensity past 40.
                        if (CurrentIntensity < m_IntRunMax)
                        {
                            m_IntRunCurr = (int)UnityEngine.Mathf.Min(m_IntRunCurr + m_IntRunInc, m_IntRunMax);
                        }
                    }
                    else
                    {
                        m_IntRunCurr = (int)UnityEngine.Mathf.Max(m_IntRunCurr - m_IntRunDec, 0);
                    }
                }
                else
                {
                    // With no local player the running part is reset to 0 at once instead of
                    // ramping down.
                    m_IntRunCurr = 0;
                }



                // Expired holders are skipped but not removed here; the list is only cleared on
                // level cleanup.
                float maxIntensityHolders = 0;
                for (int i = 0; i < m_intensity_holders.Count; i++)
                {

                    MaxIntensityHolder hold = m_intensity_holders[i];

                    if (hold.duration > Clock.Time)
                    {
                        maxIntensityHolders = UnityEngine.Mathf.Max(hold.max_intensity, maxIntensityHolders);
                    }
                }


                // With no live holders the target is 0, so the holder part drops by 4 per update.
                if (m_IntHolderCurr < maxIntensityHolders)
                {
                    m_IntHolderCurr = (int)UnityEngine.Mathf.Min(m_IntHolderCurr + m_IntHolderInc, 100);
                }
                else
                {
                    m_IntHolderCurr = (int)UnityEngine.Mathf.Max(m_IntHolderCurr - m_IntHolderDec, 0);
                }
            }



            // Set after the work, so the next recalculation comes one delay after this one,
            // measured by Clock.Time.
            m_next_update = Clock.Time + m_update_delay;
        }

        /// <summary>
        /// Only the holders are cleared; the three intensity parts keep their values into the next
        /// level and change from there by their usual steps.
        /// </summary>
        protected override void OnLevelCleanup()
        {
            m_intensity_holders.Clear();
        }

        /// <summary>
        /// Edits the game's shared music state blocks in place. It removes every game event sound
        /// whose SoundEvent contains "combat_cooldown_up_" and clears m_RTPC_1 wherever it contains
        /// that text. It then sets the tension pulse randomizer on block 5 to 3 choices.
        /// </summary>
        protected override void Setup()
        {
            Il2CppArrayBase<GameData.MusicStateDataBlock> blocks = GameData.GameDataBlockBase<GameData.MusicStateDataBlock>.GetAllBlocks();
            for (int i = blocks.Count - 1; i >= 0; i--)
            {
                GameData.MusicStateDataBlock i_block = blocks[i];
                if (i_block == null) continue;

                if ( i_block.m_gameEventSounds != null  && i_block.m_gameEventSounds.Count > 0 )
                { 
                    // Iterates backwards so removing an entry does not shift the entries still to
                    // be visited.
                    for ( int j = i_block.m_gameEventSounds.Count-1; j >-1; j-- )
                    {
                        GameData.GameEventSound b_sound = i_block.m_gameEventSounds[j];
                        if ( b_sound == null) continue;
                        if (b_sound.SoundEvent != null && b_sound.SoundEvent.Contains("combat_cooldown_up_") )
                        {
                            i_block.m_gameEventSounds.Remove(b_sound);
                        }
                    }
                }


                if (i_block.m_RTPC_1 != null && i_block.m_RTPC_1.Contains("combat_cooldown_up_"))
                {
                    i_block.m_RTPC_1 = "";
                }
            }

            GameData.MusicStateDataBlock block = GameData.GameDataBlockBase<GameData.MusicStateDataBlock>.GetBlock(5);
            if ( block != null)
            {
                var switchData = Il2cppUtils.Normalize(block.m_SwitchesOnEnter);
                for ( int m = 0; m < switchData.Count; m++)
                {
                    GameData.MusicSwitchData s_data = switchData[m];

                    // Because of the break, only the first switch in this group is changed.
                    if (s_data.switchGroup == "randomizer_tension_pulse")
                    {
                        s_data.randomCount = 3;
                        break;
                    }
                }
            }

            m_started = false;

            // Created here, so calling AddIntensityHolder before Setup would hit a null list.
            m_intensity_holders = new List<MaxIntensityHolder>();
            m_machine = MusicManager.Machine;

            BaseSetup();
        }

    }
}
