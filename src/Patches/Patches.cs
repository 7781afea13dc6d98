/*
 * Hooks game classes with Harmony to feed the music system and to suppress the game's own music.
 * Several prefix and postfix pairs save Global.MusicEnabled into
 * PartialMusicManager.LastMusicEnabled, clear it while the game method runs, then restore it.
 * Other patches forward game events: player spawn and despawn to actions, downed state to a
 * stinger, weak door damage to a DoorHolder, large survival wave groups to the tension tracker,
 * and game start to MusicAdapter.
 */
using DynamicMusic;
using Agents;
using DynamicMusic.Extended;
using Globals;
using DynamicMusic.Managers;
using DynamicMusic.Utils;
using Enemies;
using GameData;
using GameEvent;
using HarmonyLib;
using Il2CppSystem.Collections.Generic;
using LevelGeneration;
using Player;
using System;
using UnityEngine;

namespace DynamicMusic.Patches
{
    [HarmonyPatch(typeof(DRAMA_Combat))]
    internal class Patch_DRAMA_Combat
    {
        [HarmonyPrefix]
        [HarmonyPatch("Enter")]
        private static void BeforeEnter(DRAMA_Combat __instance)
        {
            PartialMusicManager.LastMusicEnabled = Global.MusicEnabled;
            Global.MusicEnabled = false;
        }

        [HarmonyPostfix]
        [HarmonyPatch("Enter")]
        private static void AfterEnter(DRAMA_Combat __instance)
        {
            // Restores the value saved by the prefix; this pair and the MUS_CombatHidden pair
            // share that one saved field.
            Global.MusicEnabled = PartialMusicManager.LastMusicEnabled;
        }
    }

    [HarmonyPatch(typeof(LG_WeakDoor))]
    internal class Patch_LG_WeakDoor
    {
        [HarmonyPatch("Setup")]
        [HarmonyPostfix]
        public static void AfterSetup(LG_WeakDoor __instance)
        {
            if (__instance != null)
            {
                // Each door gets its own DoorHolder, and its handlers are wrapped as Il2Cpp
                // actions so the game's sync events can call them.
                DoorHolder holder = new DoorHolder(__instance);
                __instance.m_sync.OnDoorGotDamage += (Il2CppSystem.Action<float, float, bool, bool>)new Action<float, float, bool, bool>(holder.OnDoorGotDamage);
                __instance.m_sync.OnDoorGotDestroyed += (Il2CppSystem.Action<float, bool, bool>)new Action<float, bool, bool>(holder.OnDoorDestroyed);
            }
            else
            {
                DebugLogger.Error("No LG_WeakDoor ???");
            }
        }
    }

    [HarmonyPatch(typeof(MusicManager))]
    internal class Patch_MusicManager
    {
        [HarmonyPatch("Update")]
        private static void Prefix(MusicManager __instance)
        {
            __instance.m_lastCombatCooldownTimer = Clock.Time + 2f;
        }
    }

    [HarmonyPatch(typeof(MUS_CombatHidden))]
    public class Patch_MUS_CombatHidden
    {
        [HarmonyPrefix]
        [HarmonyPatch("Update")]
        private static void PreUpdate(MUS_CombatHidden __instance)
        {
            PartialMusicManager.LastMusicEnabled = Global.MusicEnabled;
            Global.MusicEnabled = false;
        }

        [HarmonyPostfix]
        [HarmonyPatch("OnSetup")]
        private static void AfterSetup(MUS_CombatHidden __instance)
        {
            // Adds a combat_deep_roll sound bound to MinorDetonation when the data block lacks
            // one, so setting up twice adds no duplicate; null entries are skipped.
            bool hasDeepRoll = false;
            foreach (GameEventSound sound in __instance.m_dataBlock.m_gameEventSounds)
            {
                if (sound != null)
                {
                    if (sound.SoundEvent == "combat_deep_roll")
                    {
                        hasDeepRoll = true;
                    }
                }
            }
            if (!hasDeepRoll)
            {
                GameEventSound deepRoll = new GameEventSound();
                deepRoll.GameEvent = eGameEvent.MinorDetonation;
                deepRoll.SoundEvent = "combat_deep_roll";
                __instance.m_dataBlock.m_gameEventSounds.Add(deepRoll);
            }
        }

        [HarmonyPostfix]
        [HarmonyPatch("Update")]
        private static void PostUpdate(MUS_CombatHidden __instance)
        {
            Global.MusicEnabled = PartialMusicManager.LastMusicEnabled;
        }

    }

    [HarmonyPatch(typeof(MUS_CombatEncounter))]
    public class Patch_MUS_CombatEncounter
    {
        [HarmonyPatch("Update")]
        private static void Postfix(MUS_CombatEncounter __instance)
        {
            if (!__instance.StateIsLocked)
            {
                if (DramaManager.CurrentStateEnum == DRAMA_State.Combat)
                {
                    if (CombatManager.LocalMachine.m_playerWatcher.ExposedToEnemies > 2)
                    {
                        MusicManager.Machine.ChangeState(PartialDramaManager.StartWithMusicCombatHidden ? MUS_State.Combat_Hidden : MUS_State.Combat_Regular);
                    }
                }
            }
        }
    }

    [HarmonyPatch(typeof(MUS_CombatRegular))]
    public class Patch_MUS_CombatRegular
    {


    }

    [HarmonyPatch(typeof(PlayerAgent))]
    internal class Patch_PlayerAgent
    {
        /// <summary>
        /// Subscribers get the player after Setup; with no subscribers nothing happens.
        /// </summary>
        public static Action<PlayerAgent> OnSpawnedPlayer;
        public static Action<PlayerAgent> OnDespawnedPlayer;

        [HarmonyPostfix]
        [HarmonyPatch("Setup")]
        private static void Post_RegisterPlayerAgent(PlayerAgent __instance)
        {
            if (OnSpawnedPlayer != null)
            {
                OnSpawnedPlayer(__instance);
            }
        }

        [HarmonyPostfix]
        [HarmonyPatch("OnDespawn")]
        private static void Post_UnregisterPlayerAgent(PlayerAgent __instance)
        {
            if (OnDespawnedPlayer != null)
            {
                OnDespawnedPlayer(__instance);
            }
        }
    }

    [HarmonyPatch(typeof(PLOC_Downed))]
    internal class Patch_PLOC_Downed
    {

        [HarmonyPatch("SyncEnter")]
        [HarmonyPostfix]
        private static void AfterSyncEnter(PLOC_Downed __instance)
        {
            // true on entering the downed state, false on leaving it.
            PlayerConditionManager.OnTeammateDownStinger(true);
        }

        [HarmonyPatch("SyncExit")]
        [HarmonyPostfix]
        private static void AfterSyncExit(PLOC_Downed __instance)
        {
            PlayerConditionManager.OnTeammateDownStinger(false);
        }
    }

    [HarmonyPatch(typeof(StartMainGame))]
    internal class Patch_StartMainGame
    {
        [HarmonyPatch("Start")]
        [HarmonyPostfix]
        private static void OnStartGame()
        {
            // StartGame ignores calls after the first.
            MusicAdapter.StartGame();
        }
    }

    [HarmonyPatch(typeof(SurvivalWave))]
    internal class Patch_SurvivalWave
    {
        [HarmonyPostfix]
        [HarmonyPatch(nameof(SurvivalWave.RegisterGroup))]
        private static void Post_RegisterGroup(EnemyGroup group)
        {
            float score = group.Data.populationScore;
            // Groups scoring under 3 add nothing. The score is clamped to 3..10, then scaled by
            // /6*100: a score of 3 gives 50, and a score of 12 clamps to 10 and gives about 166.7.
            if (score >= 3)
            {
                TensionTrackerManager.AddIntensityHolder(Mathf.Clamp(score, 3, 10) / 6 * 100, 5, false);
            }
        }
    }
}
