using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using AIGraph;
using BepInEx;
using DynamicMusic;
using Enemies;
using GameData;
using Globals;
using Player;
using SNetwork;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DynamicMusic.Tests
{
    /// <summary>
    /// Does the loader's and the game's part: one plug-in, loaded and started once per load context,
    /// driven only through the game's calls and frames of the host stand-in.
    /// </summary>
    public static class Game
    {
        public const uint TENSION = 2484267635;
        public static string ConfigFile => Path.Combine(Paths.ConfigPath, "DynamicMusic.cfg");
        public static MusicMachine Music => MusicManager.Machine;

        /// <summary>
        /// Writes cfg (when given) into a new game folder, gives the game its music blocks, then
        /// loads the plug-in and starts the game.
        /// </summary>
        public static void Start(string cfg)
        {
            Paths.GameRootPath = Path.Combine(Path.GetTempPath(), "DynamicMusic.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Paths.ConfigPath);
            if (cfg != null)
                File.WriteAllText(ConfigFile, cfg);

            foreach (uint id in new uint[] { 4, 5, 9, 10, 11, 14 })
            {
                var block = new MusicStateDataBlock { persistentID = id, m_RTPC_1 = id == 4 ? "combat_cooldown_up_rtpc" : "tension_rtpc" };
                block.m_gameEventSounds.Add(new GameEventSound { SoundEvent = "combat_cooldown_up_" + id });
                block.m_gameEventSounds.Add(new GameEventSound { SoundEvent = "combat_start" });
                GameDataBlockBase<MusicStateDataBlock>.AddBlock(block);
            }
            var pulse = GameDataBlockBase<MusicStateDataBlock>.GetBlock(5).m_SwitchesOnEnter;
            pulse.Add(new MusicSwitchData { switchGroup = "randomizer_tension_drone", randomCount = 10 });
            pulse.Add(new MusicSwitchData { switchGroup = "randomizer_tension_pulse", randomCount = 10 });

            new GameObject().AddComponent<MusicManager>();
            new MusicAdapter().Load();
            new StartMainGame().Start();
        }

        public static void Frames(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 30); i > 0; i--)
                Engine.Frame();
        }

        public static PlayerAgent Spawn(int characterID, bool local, AIG_CourseNode node, float x = 0f)
        {
            var player = new PlayerAgent { IsLocallyOwned = local, CourseNode = node, m_position = new Vector3(x, 0f, 0f) };
            player.Setup(characterID);
            return player;
        }

        /// <summary>
        /// count aggressive enemies in node, in a row 15 units ahead of the players.
        /// </summary>
        public static EnemyAgent[] Enemies(AIG_CourseNode node, int count, float z = 15f)
        {
            return Enumerable.Range(0, count).Select(i =>
            {
                var enemy = new EnemyAgent { m_position = new Vector3(i - count / 2, 0f, z), CourseNode = node };
                node.m_enemiesInNode.Add(enemy);
                enemy.AI.ModeChange(Agents.AgentMode.Agressive);
                return enemy;
            }).ToArray();
        }

        public static void Kill(EnemyAgent enemy) => new ES_Dead { m_ai = enemy.AI }.CommonEnter();

        /// <summary>
        /// A wall across the line of sight, 5 units ahead of the players.
        /// </summary>
        public static void Wall() => Physics.AddBox(new Vector3(-100f, -10f, 5f), new Vector3(100f, 10f, 6f), LayerManager.MASK_WORLD);

        public static float Tension => Music.Sound.GetRTPCValue(TENSION);

        /// <summary>
        /// Resets through the game: despawns, level cleanup, tension back to 0, records cleared.
        /// </summary>
        public static void Reset()
        {
            foreach (PlayerAgent player in PlayerManager.PlayerAgentsInLevel.ToArray())
                player.OnDespawn();
            Global.OnLevelCleanup();
            Physics.ClearBoxes();
            DramaManager.CurrentStateEnum = DRAMA_State.Exploration;
            SNet.IsMaster = true;
            Global.MusicEnabled = true;

            PlayerAgent settler = Spawn(3, true, new AIG_CourseNode());
            for (int i = 0; i < 1000 && (i < 30 || Tension > 0); i++)
                Engine.Frame();
            settler.OnDespawn();

            Music.StateChanges.Clear();
            Music.Sound.Posted.Clear();
            GameEvent.GameEventManager.Posted.Clear();
        }
    }

    /// <summary>
    /// Every test class resets the shared game first; the plug-in is started once.
    /// </summary>
    [Collection("Game")]
    public abstract class GameTest
    {
        private static readonly string DefaultConfig = "[Combat Hidden Music]\nBoolean = true\n\n[Survival Music]\nBoolean = true\n";
        private static readonly Lazy<bool> Started = new Lazy<bool>(() => { Game.Start(DefaultConfig); return true; });

        protected GameTest()
        {
            _ = Started.Value;
            Game.Reset();
        }
    }

    /// <summary>
    /// A fresh start of the plug-in and its host in a load context of its own, as the next start of
    /// the game would be; Run calls a static method of this assembly's copy in that context.
    /// </summary>
    public sealed class FreshStart : AssemblyLoadContext
    {
        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return name.Name is "DynamicMusic" or "GameHost" or "DynamicMusic.Tests" ? LoadFromAssemblyPath(path) : null;
        }

        public static object Run(Type type, string method, params object[] args)
        {
            Assembly tests = new FreshStart().LoadFromAssemblyName(typeof(FreshStart).Assembly.GetName());
            return tests.GetType(type.FullName).GetMethod(method).Invoke(null, args);
        }
    }
}
