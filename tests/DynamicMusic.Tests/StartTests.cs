/*
 * These tests check what loading and starting the plug-in does. The game methods must be patched,
 * the eight managers set up once and updated in a fixed order, and the music state blocks
 * rewritten. Data and settings files are tested through FreshStart.Run. It loads a separate copy
 * of the plug-in, host and test assemblies, so a start there begins with empty static state and
 * its own game folder. Those runs return strings that the tests then check.
 */
using System;
using System.IO;
using System.Linq;
using AIGraph;
using BepInEx;
using DynamicMusic.Components;
using DynamicMusic.Data;
using DynamicMusic.Managers;
using GameData;
using HarmonyLib;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace DynamicMusic.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void Load_patches_the_game_and_a_start_sets_up_the_eight_managers_once()
        {
            var patched = Harmony.GetAllPatchedMethods().Select(m => m.DeclaringType.Name + "." + m.Name).ToList();
            // The listed methods must all be among the patched ones; other patched methods are
            // allowed.
            Assert.Subset(patched.ToHashSet(), new[] {
                "DRAMA_Combat.Enter", "LG_WeakDoor.Setup", "MusicManager.Update", "MUS_CombatHidden.Update", "MUS_CombatHidden.OnSetup",
                "MUS_CombatEncounter.Update", "PlayerAgent.Setup", "PlayerAgent.OnDespawn", "PLOC_Downed.SyncEnter", "PLOC_Downed.SyncExit",
                "StartMainGame.Start", "SurvivalWave.RegisterGroup", "EnemyAI.ModeChange", "ES_Dead.CommonEnter",
                "Global.OnLevelCleanup", "Global.OnResetSession" }.ToHashSet());

            ManagerUpdater updater = MusicAdapter.ManagerUpdater;
            CombatManager combat = CombatManager.Current;
            // A second start must keep the existing updater and combat manager.
            new StartMainGame().Start();
            Assert.Same(updater, MusicAdapter.ManagerUpdater);
            Assert.Same(combat, CombatManager.Current);

            Assert.Equal(new[] { "CoolDownManager", "CombatManager", "PlayerConditionManager", "TensionTrackerManager", "CallBackManager",
                "ConfigurationManager", "PartialMusicManager", "ElevatorYoutubeManager" },
                updater.Updaters.GetInvocationList().Select(d => d.Target.GetType().Name));
            // Clearing the recorded RTPC values shows that a single frame sets the tension value
            // again.
            Game.Music.Sound.RTPCValues.Clear();
            Engine.Frame();
            Assert.True(Game.Music.Sound.RTPCValues.ContainsKey(Game.TENSION));
        }

        [Fact]
        public void Music_state_blocks_are_changed_at_start_and_MUS_CombatHidden_gets_its_deep_roll_once()
        {
            var blocks = GameDataBlockBase<MusicStateDataBlock>.GetAllBlocks().ToList();
            // Game.Start gave each block two event sounds. The start keeps only "combat_start".
            Assert.All(blocks, b => Assert.Equal("combat_start", Assert.Single(b.m_gameEventSounds).SoundEvent));
            // Block 4 loses the RTPC name it was given, while block 5 keeps tension_rtpc.
            Assert.Equal("", GameDataBlockBase<MusicStateDataBlock>.GetBlock(4).m_RTPC_1);
            Assert.Equal("tension_rtpc", GameDataBlockBase<MusicStateDataBlock>.GetBlock(5).m_RTPC_1);
            // Block 5's first switch keeps its count of 10, while the second drops from 10 to 3.
            Assert.Equal(new[] { 10, 3 }, GameDataBlockBase<MusicStateDataBlock>.GetBlock(5).m_SwitchesOnEnter.Select(s => s.randomCount));

            string[] Groups(uint id) => GameDataBlockBase<MusicStateDataBlock>.GetBlock(id).m_SwitchesOnEnter.Select(s => s.switchGroup.Replace("randomizer_survival_", "")).ToArray();
            Assert.Equal(new[] { "regular_top", "regular_drums", "regular_bass" }, Groups(9));
            Assert.Equal(Groups(9), Groups(11));
            Assert.Equal(new[] { "hidden_riff", "hidden_drums" }, Groups(10));
            Assert.Equal(new[] { "epic_braaahm", "epic_crescendo", "epic_slammer" }, Groups(14));

            MusicSwitchDataTimed timed = Assert.Single(GameDataBlockBase<MusicStateDataBlock>.GetBlock(9).m_SwitchesOnTime);
            // Blocks 9 and 11 share one timed switch object, not two copies.
            Assert.Same(timed, Assert.Single(GameDataBlockBase<MusicStateDataBlock>.GetBlock(11).m_SwitchesOnTime));
            Assert.Equal((true, 8f, 6), (timed.repeat, timed.time, timed.switches.Count));
            Assert.Equal(3, Assert.Single(GameDataBlockBase<MusicStateDataBlock>.GetBlock(14).m_SwitchesOnTime).switches.Count);
            Assert.Empty(GameDataBlockBase<MusicStateDataBlock>.GetBlock(10).m_SwitchesOnTime);

            var hidden = new MUS_CombatHidden { m_dataBlock = new MusicStateDataBlock() };
            hidden.OnSetup();
            // Set up twice, the block must still hold a single deep roll sound.
            hidden.OnSetup();
            GameEventSound roll = Assert.Single(hidden.m_dataBlock.m_gameEventSounds);
            Assert.Equal(("combat_deep_roll", GameEvent.eGameEvent.MinorDetonation), (roll.SoundEvent, roll.GameEvent));
        }

        /// <summary>
        /// Runs in a fresh start: the settings file as given (or none), then a hidden moment and a
        /// crowd of enemies in sight; gives the music state when hidden, the machine's state after
        /// the crowd, and the file.
        /// </summary>
        public static string DataFileRun(string json)
        {
            // Each run gets its own game folder. The JSON is written as the custom cues file,
            // loaded, saved back, and the saved blocks are read as "name id" pairs.
            Paths.GameRootPath = Path.Combine(Path.GetTempPath(), "DynamicMusic.Tests", Guid.NewGuid().ToString("N"));
            GameDataBlockManager.SetupManager();
            File.WriteAllText(Path.Combine(GameDataBlockManager.MusicDataPath, "DynamicData_CustomCuesDataBlock.json"), json);
            DataWrapperManager<CustomCuesDataBlock>.SetupWrapper();
            DataWrapperManager<CustomCuesDataBlock>.SaveDataToDisk();
            var blocks = JsonConvert.DeserializeObject<DataWrapper<CustomCuesDataBlock>>(File.ReadAllText(DataWrapperManager<CustomCuesDataBlock>.m_filePath)).Blocks;
            return string.Join(", ", blocks.Select(b => b.name + " " + b.constantID));
        }

        [Fact]
        public void A_data_file_is_loaded_with_its_taken_ids_and_names_made_unique()
        {
            string json = "{'Blocks':[{'name':'Boss','constantID':1},{'name':'Boss','constantID':1},"
                + "{'name':'7th','constantID':2},{'name':'_7th','constantID':3},{'name':'7th','constantID':5}]}";
            // The second Boss clashes on name and id and becomes Boss_1 with id 6, one past the
            // highest id given, 5. The last entry keeps id 5, but its name becomes _7th_1.
            Assert.Equal("Boss 1, Boss_1 6, 7th 2, _7th 3, _7th_1 5", FreshStart.Run(GetType(), nameof(DataFileRun), json));
        }

        public static string SettingsRun(string cfg)
        {
            // Starts with cfg, or with no settings file when cfg is null.
            Game.Start(cfg);
            var node = new AIG_CourseNode();
            Game.Spawn(0, true, node);
            DramaManager.CurrentStateEnum = DRAMA_State.COMBAT_REGULAR;
            // There are no enemies yet, so the music state records what combat does while nothing
            // is in sight.
            Game.Frames(0.1f);
            string hiddenMusic = Game.Music.CurrentState.ToString();
            Game.Enemies(node, 25);
            // 25 enemies for 14 s. With survival on, 21 enemies reached survival within 12 s in
            // the combat tests.
            Game.Frames(14f);
            return hiddenMusic + " " + CombatManager.LocalMachine.CurrentStateEnum + "\n" + File.ReadAllText(Game.ConfigFile);
        }

        [Fact]
        public void Settings_are_written_with_their_descriptions_and_read_at_the_next_start()
        {
            // The null is wrapped in an array; passed alone to the params parameter, it would bind
            // as a null array.
            string[] missing = ((string)FreshStart.Run(GetType(), nameof(SettingsRun), new object[] { null })).Split('\n');
            // With no file, both settings are written as false. Music stays exposed with no
            // enemies in sight, and the crowd never leads to survival.
            Assert.Equal("COMBAT_EXPOSED Exposed", missing[0]);
            Assert.Equal(2, missing.Count(l => l.Trim() == "Boolean = false"));
            Assert.Contains("[Combat Hidden Music]", missing);
            Assert.Contains("## If set to true, The combat music will switch over to Combat Hidden when out of sight of alerted enemies.", missing);
            Assert.Contains("[Survival Music]", missing);
            Assert.Contains(missing, l => l.StartsWith("## Triggers the Survival music when more than 20 alerted monsters"));

            string[] hiddenOn = ((string)FreshStart.Run(GetType(), nameof(SettingsRun), "[Combat Hidden Music]\nBoolean = true\n")).Split('\n');
            // With hidden music on, the empty moment plays hidden music. Survival, missing from
            // the file, is written as false, so the machine stays exposed.
            Assert.Equal("COMBAT_HIDDEN_TACTICAL Exposed", hiddenOn[0]);
            Assert.Equal(("Boolean = true", "Boolean = false"), (hiddenOn.Single(l => l.StartsWith("Boolean = true")), hiddenOn.Single(l => l.StartsWith("Boolean = false"))));
        }
    }
}
