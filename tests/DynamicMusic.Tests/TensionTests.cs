/*
 * Tests that step the engine frame by frame and check Game.Tension against enemies, running,
 * survival waves and weak doors. Each test spawns a player on a course node, sets up a situation,
 * then either advances a fixed number of seconds with Game.Frames or records each change with
 * AssertTensionSteps. The door tests also check what Game.Music.Sound and
 * GameEvent.GameEventManager record as posted.
 */
using System.Collections.Generic;
using AIGraph;
using Enemies;
using LevelGeneration;
using Player;
using UnityEngine;
using Xunit;

namespace DynamicMusic.Tests
{
    public class TensionTests : GameTest
    {
        /// <summary>
        /// The player and the enemies are placed on this one node, so they count as being in the
        /// same place.
        /// </summary>
        private readonly AIG_CourseNode m_node = new AIG_CourseNode();

        /// <summary>
        /// The RTPC now and each time it changes, for as many values as expected.
        /// </summary>
        private static void AssertTensionSteps(params float[] expected)
        {
            var steps = new List<float> { Game.Tension };
            // The loop allows 30 frames per expected value, so 3 values allow at most 90 frames.
            // If the value stops changing, fewer steps are recorded and the assert fails.
            for (int i = 0; i < 30 * expected.Length && steps.Count < expected.Length; i++)
            {
                Engine.Frame();
                if (steps[^1] != Game.Tension)
                    steps.Add(Game.Tension);
            }
            Assert.Equal(expected, steps);
        }

        [Fact]
        public void Tension_follows_the_enemy_score_every_half_second_and_adds_running()
        {
            PlayerAgent player = Game.Spawn(0, true, m_node);
            DramaManager.CurrentStateEnum = DRAMA_State.COMBAT_REGULAR;
            EnemyAgent[] enemies = Game.Enemies(m_node, 3);
            // Tension is expected to rise by 8 up to 24, then drop by 4 and rise by 8 in turn.
            AssertTensionSteps(0, 8, 16, 24, 20, 28, 24);

            foreach (EnemyAgent enemy in enemies)
                Game.Kill(enemy);
            player.Locomotion.IsRunning = true;
            // With no enemies left and the player running, tension is expected to climb by 1 up to
            // 30, then by 5 up to 40.
            AssertTensionSteps(24, 25, 26, 27, 28, 29, 30, 35, 40);
            Game.Frames(2f);
            player.Locomotion.IsRunning = false;
            // Once running stops, tension is expected to fall by 4 per step.
            AssertTensionSteps(40, 36, 32);
        }

        [Fact]
        public void Tension_is_clamped_to_100()
        {
            Game.Spawn(0, true, m_node);
            // Twenty enemies plus a wave with a population score of 12 must end at exactly 100 and
            // go no higher.
            Game.Enemies(m_node, 20);
            new SurvivalWave().RegisterGroup(new EnemyGroup { Data = { populationScore = 12 } });
            Game.Frames(8f);
            Assert.Equal(100f, Game.Tension);
        }

        [Fact]
        public void A_survival_wave_of_3_or_more_holds_tension_for_5_s()
        {
            Game.Spawn(0, true, m_node);
            new SurvivalWave().RegisterGroup(new EnemyGroup { Data = { populationScore = 2 } });
            Game.Frames(1f);
            // A wave with a score of 2 leaves tension at 0.
            Assert.Equal(0f, Game.Tension);

            new SurvivalWave().RegisterGroup(new EnemyGroup { Data = { populationScore = 3 } });
            AssertTensionSteps(0, 8, 16, 24, 32, 40, 48, 56, 52, 48, 56);
            Game.Frames(12f);
            // Twelve seconds after the score-3 wave, tension is back to 0.
            Assert.Equal(0f, Game.Tension);

            for (int wave = 0; wave < 2; wave++)
            {
                new SurvivalWave().RegisterGroup(new EnemyGroup { Data = { populationScore = 12 } });
                Game.Frames(4.5f);
            }
            Assert.Equal(100f, Game.Tension);
        }

        [Theory]
        [InlineData(DRAMA_State.Combat, 9f, 0u, true, false)]
        [InlineData(DRAMA_State.Combat, 11f, 0u, false, false)]
        [InlineData(DRAMA_State.Combat, 19f, 1513180889u, true, true)]
        [InlineData(DRAMA_State.Combat, 21f, 0u, false, true)]
        [InlineData(DRAMA_State.COMBAT_REGULAR, 5f, 0u, false, true)]
        public void A_weak_door_near_the_player_in_combat_holds_tension(DRAMA_State drama, float distance, uint sound, bool holds, bool destroyed)
        {
            Game.Spawn(0, true, m_node);
            DramaManager.CurrentStateEnum = drama;
            var door = new LG_WeakDoor();
            door.transform.position = new Vector3(0f, 0f, distance);
            door.Setup();
            if (destroyed)
                door.m_sync.OnDoorGotDestroyed.Invoke(0f, false, false);
            else
                door.m_sync.OnDoorGotDamage.Invoke(10f, 5f, false, false);

            Game.Frames(0.6f);
            Assert.Equal(holds, Game.Tension > 0f);
            Assert.Equal(sound == 0 ? new uint[0] : new[] { sound }, Game.Music.Sound.Posted);
            Assert.Empty(GameEvent.GameEventManager.Posted);
        }

        [Fact]
        public void Door_damage_posts_its_game_event_only_on_a_client()
        {
            var door = new LG_WeakDoor();
            door.Setup();
            door.m_sync.OnDoorGotDamage.Invoke(10f, 5f, false, false);
            // The first damage call happens before IsMaster is set to false, and it must post
            // nothing.
            SNetwork.SNet.IsMaster = false;
            door.m_sync.OnDoorGotDamage.Invoke(10f, 5f, false, false);
            Assert.Equal(new[] { GameEvent.eGameEvent.EVENT_DOOR_DAMAGE }, GameEvent.GameEventManager.Posted);
        }
    }
}
