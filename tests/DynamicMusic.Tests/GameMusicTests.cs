/*
 * These tests check the plug-in's hooks into game code. They cover sounds for downed and despawned
 * teammates and their delays, and combat music code run with the music flag turned off. They also
 * cover encounter music going regular, level cleanup and session reset reaching every manager, and
 * the music test panel. Each test starts from the game reset by GameTest and reads the ids posted
 * to the sound, the music state changes and manager fields.
 */
using System;
using System.Linq;
using AIGraph;
using DynamicMusic.Components;
using DynamicMusic.Data;
using DynamicMusic.Managers;
using DynamicMusic.Patches;
using Globals;
using Player;
using UnityEngine;
using Xunit;

namespace DynamicMusic.Tests
{
    public class GameMusicTests : GameTest
    {
        /// <summary>
        /// Each test gets its own node, because xUnit builds a new instance for each test.
        /// </summary>
        private readonly AIG_CourseNode m_node = new AIG_CourseNode();

        /// <summary>
        /// Each row gives how many of the remote players 1 to 3 are dead, then the expected down
        /// and up ids. In the first row both ids are the same.
        /// </summary>
        [Theory]
        [InlineData(0, 2126262774u, 2126262774u)]
        [InlineData(1, 1370147988u, 2674252076u)]
        [InlineData(2, 2499815655u, 1658897433u)]
        [InlineData(3, 3780203838u, 1674812862u)]
        public void A_teammate_down_posts_the_sound_for_the_dead_remote_players_after_its_delay(int dead, uint down, uint up)
        {
            // The local player is spawned dead as well.
            Game.Spawn(0, true, m_node).Alive = false;
            for (int id = 1; id <= 3; id++)
                Game.Spawn(id, false, m_node).Alive = id > dead;

            // Two downed events 0.4 s apart. Nothing is posted 0.8 s after the first, and the down
            // id is posted once by 1.0 s.
            new PLOC_Downed().SyncEnter();
            Game.Frames(0.4f);
            new PLOC_Downed().SyncEnter();
            Game.Frames(0.4f);
            Assert.Empty(Game.Music.Sound.Posted);
            Game.Frames(0.2f);
            Assert.Equal(new[] { down }, Game.Music.Sound.Posted);

            // After the exit, the up id is not posted within 0.2 s but is posted by 0.3 s.
            new PLOC_Downed().SyncExit();
            Game.Frames(0.2f);
            Assert.Single(Game.Music.Sound.Posted);
            Game.Frames(0.1f);
            Assert.Equal(new[] { down, up }, Game.Music.Sound.Posted);
        }

        [Fact]
        public void A_despawn_posts_the_up_sound_at_once()
        {
            Game.Spawn(0, true, m_node);
            Game.Spawn(1, false, m_node).Alive = false;
            // With player 1 dead, player 2's despawn posts at once the same up id as the one-dead
            // row above.
            Game.Spawn(2, false, m_node).OnDespawn();
            Assert.Equal(new[] { 2674252076u }, Game.Music.Sound.Posted);
        }

        [Fact]
        public void The_game_runs_its_combat_music_code_with_music_off_and_gets_the_flag_back()
        {
            var drama = new DRAMA_Combat();
            var hidden = new MUS_CombatHidden();
            // Runs once with music on and once with it off. In both cases the game code must see
            // the flag as false, and the caller's value must be restored afterward.
            foreach (bool enabled in new[] { true, false })
            {
                Global.MusicEnabled = enabled;
                drama.Enter();
                Assert.Equal((false, enabled), (drama.MusicEnabledSeen, Global.MusicEnabled));
                hidden.Update();
                Assert.Equal((false, enabled), (hidden.MusicEnabledSeen, Global.MusicEnabled));
            }

            var manager = new GameObject().AddComponent<MusicManager>();
            manager.Update();
            // No frame passes between the Update and the assert, so the timer must equal the
            // current time plus exactly 2 s.
            Assert.Equal(Clock.Time + 2f, manager.m_lastCombatCooldownTimer);
        }

        [Fact]
        public void Combat_encounter_music_goes_regular_with_more_than_2_enemies_exposing_the_local_player()
        {
            Game.Spawn(0, true, m_node);
            DramaManager.CurrentStateEnum = DRAMA_State.Combat;
            var encounter = new MUS_CombatEncounter();
            // Two exposing enemies are not more than 2, so the encounter stays as it is.
            Game.Enemies(m_node, 2);
            Game.Frames(0.1f);
            encounter.Update();
            Assert.Empty(Game.Music.StateChanges);

            // The third enemy, in a row at z 16, makes more than 2.
            Game.Enemies(m_node, 1, z: 16f);
            Game.Frames(0.1f);
            // A locked state, and then a drama state other than Combat, each block the switch.
            encounter.StateIsLocked = true;
            encounter.Update();
            DramaManager.CurrentStateEnum = DRAMA_State.COMBAT_REGULAR;
            encounter.StateIsLocked = false;
            encounter.Update();
            Assert.Empty(Game.Music.StateChanges);

            DramaManager.CurrentStateEnum = DRAMA_State.Combat;
            encounter.Update();
            // Unlocked and back in Combat, the switch happens once.
            Assert.Equal(new[] { MUS_State.Combat_Regular }, Game.Music.StateChanges);
        }

        [Fact]
        public void Level_cleanup_and_session_reset_reach_every_manager()
        {
            Game.Spawn(0, true, m_node);
            DramaManager.CurrentStateEnum = DRAMA_State.COMBAT_REGULAR;
            Enemies.EnemyAgent[] enemies = Game.Enemies(m_node, 9);
            enemies[0].EnemyData.EnemyType = Enemies.eEnemyType.Boss;
            enemies[0].AI.ModeChange(Agents.AgentMode.Agressive);
            // Registers a survival group with a population score of 6 before the frames run.
            new SurvivalWave().RegisterGroup(new Enemies.EnemyGroup { Data = { populationScore = 6 } });
            Game.Frames(2f);
            // Nine exposing enemies set this cooldown within 2 s, the same count as the scared
            // sting test.
            Assert.True(CoolDownManager.HasCooldown(eCoolDown.ScaredWithAlot));
            Game.Music.Sound.Posted.Clear();
            float tension = Game.Tension;

            Global.OnLevelCleanup();
            Assert.False(CoolDownManager.HasCooldown(eCoolDown.ScaredWithAlot));
            Assert.Equal((0, 0, 0), (CombatManager.Current.m_aggressiveEnemies, CombatManager.Current.m_aggressiveBosses, CombatManager.Watchers.Count));
            // OrderBy puts the id 2126262774 first, since false sorts before true. Being stable,
            // it keeps the other three in the order they were posted.
            Assert.Equal(new[] { 2126262774u, 3829953829u, 3302899926u, 4086897356u }, Game.Music.Sound.Posted.OrderBy(id => id != 2126262774u));

            // Killing enemies after cleanup must leave the aggressive count at 0 rather than going
            // below it.
            enemies.ToList().ForEach(Game.Kill);
            Assert.Equal(0, CombatManager.Current.m_aggressiveEnemies);
            Game.Frames(1f);
            // One second after cleanup, tension is at least 8 below its value before the cleanup.
            Assert.InRange(Game.Tension, 0f, tension - 8f);

            string[] managers = { "CoolDownManager", "CombatManager", "PlayerConditionManager", "TensionTrackerManager", "CallBackManager",
                "ConfigurationManager", "PartialMusicManager", "ElevatorYoutubeManager" };
            // Both cleanup and session reset call the eight managers in the same order as their
            // updates.
            Assert.Equal(managers, Patch_GlobalMessage.OnCleanUps.GetInvocationList().Select(d => d.Target.GetType().Name));
            Assert.Equal(managers, Patch_GlobalMessage.OnResetSessions.GetInvocationList().Select(d => d.Target.GetType().Name));
        }

        [Fact]
        public void The_music_test_panel_forces_survival_states_and_shows_the_combat_cooldown()
        {
            Assert.NotNull(MusicAdapter.ManagerUpdater.gameObject.GetComponent<MusicTester>());
            var keys = new[] { KeyCode.Keypad4, KeyCode.Keypad5, KeyCode.Keypad6, KeyCode.Keypad7 };
            // Goes 7, 6, 5, 4, pressing each key along with Keypad7, one frame each. The recorded
            // states therefore map 7 to extreme, 6 to slammer, 5 to hidden and 4 to normal.
            foreach (KeyCode key in keys.Reverse())
            {
                Input.Press(key);
                Input.Press(KeyCode.Keypad7);
                Engine.Frame();
                Input.Release(key);
                Input.Release(KeyCode.Keypad7);
            }
            // One more frame with no keys down, so the panel draws its label once.
            Engine.Frame();
            Assert.Equal(new[] { MUS_State.COMBAT_SURVIVAL_NORMAL_EXTREME, MUS_State.COMBAT_SURVIVAL_SLAMMER, MUS_State.COMBAT_SURVIVAL_HIDDEN, MUS_State.COMBAT_SURVIVAL_NORMAL }, Game.Music.StateChanges);

            string label = Assert.Single(GUI.Labels);
            Assert.StartsWith("COMBAT_COOLDOWN : ", label);
            // The prefix "COMBAT_COOLDOWN : " is 18 characters, so the number starts at index 18.
            Assert.Equal(2f, float.Parse(label.Substring(18)), 3);
        }
    }
}
