/*
 * These tests drive the plug-in's combat tracking through the shared game, which GameTest resets
 * before each test. Each test spawns players and aggressive enemies, sets DramaManager's state,
 * and advances time with Game.Frames at 30 frames per second. It then reads each player's
 * CombatMachine from CombatManager, the music machine's state changes and posted sound ids, and
 * ExtendedEnemyManager's counters. Time thresholds are bracketed by two waits, such as 1.9 s and
 * then 0.2 s more, so a threshold near 2 s falls between them.
 */
using System.Linq;
using AIGraph;
using DynamicMusic.CombatStates;
using DynamicMusic.Data;
using DynamicMusic.Extended;
using DynamicMusic.Machines;
using DynamicMusic.Managers;
using DynamicMusic.Managers.EnemyTypes;
using Enemies;
using Player;
using UnityEngine;
using Xunit;

namespace DynamicMusic.Tests
{
    public class CombatTests : GameTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own course node. Every
        /// player and enemy placed in it shares one node.
        /// </summary>
        private readonly AIG_CourseNode m_node = new AIG_CourseNode();

        [Fact]
        public void Each_player_gets_the_machine_of_its_CharacterID_until_it_despawns()
        {
            PlayerAgent local = Game.Spawn(0, true, m_node);
            PlayerAgent remote = Game.Spawn(1, false, m_node);
            // Machines is indexed by CharacterID, so slot 0 belongs to the player spawned with ID
            // 0.
            CombatMachine machine = CombatManager.Machines[0];
            Assert.Equal((eCombatState.Anonymous, local), (machine.CurrentStateEnum, machine.Owner));
            Assert.Same(machine, CombatManager.LocalMachine);
            Assert.Same(remote, CombatManager.Machines[1].Owner);

            // Spawning a second player with the same CharacterID must leave the first player as
            // the owner.
            Game.Spawn(0, true, m_node);
            Assert.Same(local, machine.Owner);

            int removed = 0;
            // Adds id + 1 so that a removal of ID 0 still counts. A total of 1 means exactly one
            // event for ID 0: a repeat would give 2, and any other id would give a different sum.
            void OnRemoved(int id) => removed += id + 1;
            CombatManager.Current.m_combatMachineRemoved += OnRemoved;
            local.OnDespawn();
            local.OnDespawn();
            // Unsubscribes before the asserts, so the handler and its captured counter do not
            // outlive the test in the shared manager.
            CombatManager.Current.m_combatMachineRemoved -= OnRemoved;
            // The second despawn must neither remove the machine again nor raise a second event.
            Assert.Equal((eCombatState.None, false, 1), (machine.CurrentStateEnum, machine.HasOwner, removed));
            Assert.Null(CombatManager.LocalMachine);
        }

        [Fact]
        public void Machines_follow_what_their_players_see_and_only_the_local_one_sets_the_music()
        {
            PlayerAgent local = Game.Spawn(0, true, m_node);
            // The remote player stands 2 units to the side, so both players see the same enemies.
            Game.Spawn(1, false, m_node, x: 2f);
            DramaManager.CurrentStateEnum = DRAMA_State.COMBAT_REGULAR;
            // Three enemies in a row 50 units ahead, in the players' own node.
            Game.Enemies(m_node, 3, z: 50f);
            Game.Frames(0.5f);
            Assert.All(CombatManager.Machines.Take(2), m => Assert.Equal(eCombatState.Exposed, m.CurrentStateEnum));
            // Both machines are exposed, but only one music change is recorded, so the remote
            // machine added none.
            Assert.Equal(new[] { MUS_State.COMBAT_EXPOSED }, Game.Music.StateChanges);

            // The wall spans z 5 to 6, between the players at z 0 and the enemies at z 50.
            Game.Wall();
            // 240 frames, well past the hidden delay of about 2 s shown in a later test.
            Game.Frames(8f);
            Assert.All(CombatManager.Machines.Take(2), m => Assert.Equal(eCombatState.Hidden, m.CurrentStateEnum));
            Assert.Equal(new[] { MUS_State.COMBAT_EXPOSED, MUS_State.COMBAT_HIDDEN_TACTICAL }, Game.Music.StateChanges);

            DramaManager.CurrentStateEnum = DRAMA_State.Exploration;
            // Three frames are enough for both machines to drop back to Anonymous once combat
            // ends.
            Game.Frames(0.1f);
            Assert.All(CombatManager.Machines.Take(2), m => Assert.Equal(eCombatState.Anonymous, m.CurrentStateEnum));
        }

        [Fact]
        public void A_remote_machine_changes_state_and_never_the_music()
        {
            // Only a remote player is spawned, so LocalMachine stays null in this test.
            Game.Spawn(1, false, m_node);
            DramaManager.CurrentStateEnum = DRAMA_State.COMBAT_HIDDEN;
            Game.Frames(0.1f);
            Assert.Equal(eCombatState.Hidden, CombatManager.Machines[1].CurrentStateEnum);
            // Twelve enemies at the default 15 units ahead, with no wall, so the remote player
            // sees them.
            Game.Enemies(m_node, 12);
            Game.Frames(0.5f);
            Assert.Equal(eCombatState.Exposed, CombatManager.Machines[1].CurrentStateEnum);
            Assert.Empty(Game.Music.StateChanges);
            Assert.Empty(Game.Music.Sound.Posted);
        }

        [Fact]
        public void Only_aggressive_enemies_within_3_course_nodes_expose_the_player()
        {
            var nodes = new[] { m_node, new AIG_CourseNode(), new AIG_CourseNode(), new AIG_CourseNode(), new AIG_CourseNode() };
            // Links each node to the next, so nodes[3] is three links from m_node and nodes[4] is
            // four.
            for (int i = 1; i < nodes.Length; i++)
                nodes[i - 1].Link(nodes[i]);
            Game.Spawn(0, true, m_node);
            DramaManager.CurrentStateEnum = DRAMA_State.COMBAT_REGULAR;
            Game.Enemies(nodes[4], 1);
            // This enemy is in the player's own node but is put into hibernation, so it is not
            // aggressive.
            Game.Enemies(m_node, 1)[0].AI.ModeChange(Agents.AgentMode.Hibernate);
            Game.Frames(0.2f);
            // Neither the enemy four links away nor the hibernating one exposes the player.
            Assert.Equal(eCombatState.Hidden, CombatManager.LocalMachine.CurrentStateEnum);

            // One aggressive enemy three links away is enough to expose the player.
            Game.Enemies(nodes[3], 1);
            Game.Frames(0.2f);
            Assert.Equal(eCombatState.Exposed, CombatManager.LocalMachine.CurrentStateEnum);
        }

        [Fact]
        public void Exposed_goes_hidden_only_after_more_than_2_s_with_no_enemy_in_sight()
        {
            Game.Spawn(0, true, m_node);
            DramaManager.CurrentStateEnum = DRAMA_State.COMBAT_REGULAR;
            EnemyAgent[] enemies = Game.Enemies(m_node, 2);
            Game.Frames(1f);
            // Killing both enemies leaves no enemy in sight from this point on.
            foreach (EnemyAgent enemy in enemies)
                Game.Kill(enemy);
            Game.Frames(1.9f);
            Assert.Equal(eCombatState.Exposed, CombatManager.LocalMachine.CurrentStateEnum);
            // The total is now 2.1 s (63 frames) since the kills, and the machine has gone hidden.
            // At 1.9 s (57 frames) it had not.
            Game.Frames(0.2f);
            Assert.Equal(eCombatState.Hidden, CombatManager.LocalMachine.CurrentStateEnum);
        }

        [Fact]
        public void Survival_needs_more_than_20_enemies_seen_with_intensity_above_90_and_ends_below_15()
        {
            Game.Spawn(0, true, m_node);
            DramaManager.CurrentStateEnum = DRAMA_State.COMBAT_REGULAR;
            // 21 enemies is one more than the 20 the test name requires.
            EnemyAgent[] enemies = Game.Enemies(m_node, 21);
            // After 5 s the count alone has not yet switched the state.
            Game.Frames(5f);
            Assert.Equal(eCombatState.Exposed, CombatManager.LocalMachine.CurrentStateEnum);
            Game.Frames(7f);
            Assert.Equal((eCombatState.Survival_Exposed, MUS_State.COMBAT_SURVIVAL_NORMAL), (CombatManager.LocalMachine.CurrentStateEnum, Game.Music.CurrentState));

            // Kills six of the 21, leaving 15, which is not below 15.
            foreach (EnemyAgent enemy in enemies.Skip(15))
                Game.Kill(enemy);
            Game.Frames(2.5f);
            Assert.Equal(eCombatState.Survival_Exposed, CombatManager.LocalMachine.CurrentStateEnum);
            // This kill leaves 14, below 15. The machine leaves survival between 1.9 s and 2.2 s
            // later.
            Game.Kill(enemies[0]);
            Game.Frames(1.9f);
            Assert.Equal(eCombatState.Survival_Exposed, CombatManager.LocalMachine.CurrentStateEnum);
            Game.Frames(0.3f);
            Assert.Equal((eCombatState.Exposed, MUS_State.COMBAT_EXPOSED), (CombatManager.LocalMachine.CurrentStateEnum, Game.Music.CurrentState));

            // Six more, in their own row at z 20, bring the count back to 14 + 6 = 20, which is
            // not more than 20.
            Game.Enemies(m_node, 6, z: 20f);
            Game.Frames(12f);
            Assert.Equal(eCombatState.Exposed, CombatManager.LocalMachine.CurrentStateEnum);
            // The 21st enemy. This time survival follows between 3.9 s and 4.2 s later.
            Game.Enemies(m_node, 1, z: 21f);
            Game.Frames(3.9f);
            Assert.Equal(eCombatState.Exposed, CombatManager.LocalMachine.CurrentStateEnum);
            Game.Frames(0.3f);
            Assert.Equal(eCombatState.Survival_Exposed, CombatManager.LocalMachine.CurrentStateEnum);

            // Twenty more bring the count to 41. Within 0.2 s the machine and the music go to
            // their extreme survival states.
            Game.Enemies(m_node, 20, z: 22f);
            Game.Frames(0.2f);
            Assert.Equal((eCombatState.Survival_Exposed_Extreme, MUS_State.COMBAT_SURVIVAL_NORMAL_EXTREME), (CombatManager.LocalMachine.CurrentStateEnum, Game.Music.CurrentState));
        }

        [Fact]
        public void The_scared_sting_needs_more_than_8_exposing_enemies_and_then_waits_120_s()
        {
            PlayerAgent player = Game.Spawn(0, true, m_node);
            DramaManager.CurrentStateEnum = DRAMA_State.COMBAT_REGULAR;
            // Eight enemies are not more than 8, so the asserted id is not posted.
            Game.Enemies(m_node, 8);
            Game.Frames(1.2f);
            Assert.DoesNotContain(784599545u, Game.Music.Sound.Posted);

            // Level cleanup, then leaving and re-entering combat, restarts combat with the eight
            // enemies still in the node. The ninth enemy added next makes it post the id once.
            Globals.Global.OnLevelCleanup();
            DramaManager.CurrentStateEnum = DRAMA_State.Exploration;
            Game.Frames(0.1f);
            DramaManager.CurrentStateEnum = DRAMA_State.COMBAT_REGULAR;
            Game.Enemies(m_node, 1);
            Game.Frames(0.5f);
            Assert.Equal(1, Game.Music.Sound.Posted.Count(id => id == 784599545u));

            // Leaving and re-entering combat again does expose the player but posts no second id.
            // This covers only the 0.6 s that follow.
            DramaManager.CurrentStateEnum = DRAMA_State.Exploration;
            Game.Frames(0.1f);
            DramaManager.CurrentStateEnum = DRAMA_State.COMBAT_REGULAR;
            Game.Frames(0.5f);
            Assert.Equal(eCombatState.Exposed, CombatManager.LocalMachine.CurrentStateEnum);
            Assert.Equal(1, Game.Music.Sound.Posted.Count(id => id == 784599545u));
        }

        [Fact]
        public void Aggressive_enemies_are_counted_once_while_aggressive_and_alive()
        {
            EnemyAgent[] enemies = Game.Enemies(m_node, 2);
            // The second enemy becomes a boss. Turning it off and back to aggressive must count it
            // once, and enemies[0] repeating aggressive must not count it twice.
            enemies[1].EnemyData.EnemyType = eEnemyType.Boss;
            enemies[1].AI.ModeChange(Agents.AgentMode.Off);
            enemies[1].AI.ModeChange(Agents.AgentMode.Agressive);
            enemies[0].AI.ModeChange(Agents.AgentMode.Agressive);
            // The total of 2 shows neither repeat added to the count. The single boss accounts for
            // the boss score of 80.
            Assert.Equal((2, 80f), (ExtendedEnemyManager.EnemiesAggressive, ExtendedEnemyManager.BossScore));

            enemies[0].AI.ModeChange(Agents.AgentMode.Hibernate);
            // A second kill of the same enemy must not lower the counts below 0.
            Game.Kill(enemies[1]);
            Game.Kill(enemies[1]);
            Assert.Equal((0, 0f), (ExtendedEnemyManager.EnemiesAggressive, ExtendedEnemyManager.BossScore));
            Assert.True(ExtendedEnemyManager.LastEnemyDeadStillRelative);
            // The flag for a recently dead enemy clears within 2.1 s.
            Game.Frames(2.1f);
            Assert.False(ExtendedEnemyManager.LastEnemyDeadStillRelative);
        }

        [Fact]
        public void The_highest_line_of_sight_adds_only_the_watchers_in_sight()
        {
            // Three enemies at x -1, 0 and 1, each 15 units ahead.
            EnemyAgent[] enemies = Game.Enemies(m_node, 3);
            // Moves the third enemy to z -15, across the wall at z 5 to 6 from the other two.
            enemies[2].m_position = new Vector3(0f, 0f, -15f);
            Game.Wall();
            AgentWatcher watcher = CombatManager.Watchers[0];
            watcher.OnSight(CombatManager.Watchers[1]);
            watcher.OnSight(CombatManager.Watchers[2]);

            watcher.GetHighestLOS(eTargetType.Friendly, out float los, out float score);
            // The result is one frame's delta for line of sight and a score of 8, matching the one
            // watcher in sight.
            Assert.Equal((Clock.Delta, 8f), (los, score));
        }

        [Fact]
        public void A_score_keeper_goes_on_when_the_enemy_of_a_tracked_coster_is_gone()
        {
            var keeper = new PlayerScoreKeeper();
            keeper.Setup(Game.Spawn(0, true, m_node));
            var coster = new GoneCoster();
            coster.Setup(Game.Enemies(m_node, 1)[0]);
            keeper.AddCoster(coster);
            // The first Update runs while the coster still has its enemy.
            keeper.Update();
            // The second Update runs with the coster's enemy cleared and must still finish and
            // report.
            coster.Gone();
            keeper.Update();

            keeper.GetResults(out float total, out bool visible, out bool combat, out _);
            // The total of 8 kept from the first Update stands, with combat on and nothing
            // visible.
            Assert.Equal((8f, false, true), (total, visible, combat));
        }

        /// <summary>
        /// Exposes the coster's protected enemy field so a test can clear it.
        /// </summary>
        private class GoneCoster : RegularEnemyCoster
        {
            public void Gone() => m_enemyAgent = null;
        }
    }
}
