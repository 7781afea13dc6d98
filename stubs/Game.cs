// Stand-in of the host: the game's classes that the plug-in reads, calls or patches, as plain data.
// The methods that the plug-in patches are real, NoInlining methods; what the game would play
// (music state changes, posted sounds, RTPC values, game events) is kept where it can be read.
// It is not the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Agents;
using AIGraph;
using Enemies;
using GameData;
using Globals;
using Player;
using UnityEngine;
using IL2 = Il2CppSystem.Collections.Generic;

public static class Clock
{
    public static float Time;
    public static float Delta;
}

public static class LayerManager
{
    public static int MASK_WORLD = 1;
}

public static class PlayerManager
{
    public static readonly IL2.List<PlayerAgent> PlayerAgentsInLevel = new IL2.List<PlayerAgent>();

    public static PlayerAgent GetLocalPlayerAgent() => PlayerAgentsInLevel.Find(player => player.IsLocallyOwned);
}

public enum MUS_State
{
    None,
    Combat_Regular,
    Combat_Hidden,
    CombatHidden,
    COMBAT_EXPOSED,
    COMBAT_HIDDEN_TACTICAL,
    COMBAT_SURVIVAL_NORMAL,
    COMBAT_SURVIVAL_NORMAL_EXTREME,
    COMBAT_SURVIVAL_HIDDEN,
    COMBAT_SURVIVAL_SLAMMER
}

/// <summary>
/// Keeps each posted event id and the last value of each RTPC.
/// </summary>
public class CellSoundPlayer
{
    public readonly List<uint> Posted = new List<uint>();
    public readonly Dictionary<uint, float> RTPCValues = new Dictionary<uint, float>();

    public void Post(uint eventID, bool isGlobal = false) => Posted.Add(eventID);

    public void SetRTPCValue(uint rtpcID, float value) => RTPCValues[rtpcID] = value;

    public float GetRTPCValue(uint rtpcID) => RTPCValues.TryGetValue(rtpcID, out float value) ? value : 0f;
}

/// <summary>
/// Keeps the current music state and each ChangeState.
/// </summary>
public class MusicMachine
{
    public readonly CellSoundPlayer Sound = new CellSoundPlayer();
    public readonly List<MUS_State> StateChanges = new List<MUS_State>();
    public MUS_State CurrentState;
    public MUS_Base m_currentState;

    public void ChangeState(MUS_State state)
    {
        CurrentState = state;
        StateChanges.Add(state);
    }

    public void ChangeState(MUS_Base state) => m_currentState = state;
}

public class MusicManager : MonoBehaviour
{
    private static float s_combatCooldown;

    public static MusicMachine Machine { get; } = new MusicMachine();

    public float m_lastCombatCooldownTimer;

    /// <summary>
    /// The combat cooldown is the time left until m_lastCombatCooldownTimer.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
        s_combatCooldown = Mathf.Max(0f, m_lastCombatCooldownTimer - Clock.Time);
    }

    public static float GetCombatCooldown() => s_combatCooldown;
}

public class MUS_Base : Il2CppSystem.Object
{
    public MUS_Base() { }
    public MUS_Base(IntPtr pointer) : base(pointer) { }

    public MusicStateDataBlock m_dataBlock;
    public MusicMachine m_machine;
    public bool StateIsLocked;

    public void SetMachine(MusicMachine machine) => m_machine = machine;

    public virtual void OnSetup() { }

    public virtual void Update() { }
}

public class MUS_CombatRegular : MUS_Base { }

public class MUS_CombatHidden : MUS_Base
{
    /// <summary>
    /// Global.MusicEnabled as the last Update saw it.
    /// </summary>
    public bool MusicEnabledSeen;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnSetup() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Update()
    {
        MusicEnabledSeen = Global.MusicEnabled;
    }
}

public class MUS_CombatEncounter : MUS_Base
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Update() { }
}

public enum DRAMA_State
{
    Exploration,
    Combat,
    COMBAT_REGULAR,
    COMBAT_HIDDEN
}

public static class DramaManager
{
    public static DRAMA_State CurrentStateEnum;
    public static object Current;
    public static DRAMA_State[] SyncedPlayerStates = new DRAMA_State[4];
    public static float Tension;
    public static bool GoToExploration, GoToAlert, GoToSneaking, GoToEncounter, GoToCombat;
    public static bool TeammatesUnderAttack, LocalPlayerUnderAttack, PlayersSeparated, AnybodyUnderAttack, EnemiesAreClose, InSmallEncounter;
    public static float LocalPlayerAttackerScore, TeammatesAttackerScore;
}

public class DRAMA_Combat
{
    /// <summary>
    /// Global.MusicEnabled as the last Enter saw it.
    /// </summary>
    public bool MusicEnabledSeen;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Enter()
    {
        MusicEnabledSeen = Global.MusicEnabled;
    }
}

public class DramaEventHandler : Il2CppSystem.Object
{
    public DramaEventHandler(IntPtr pointer) : base(pointer) { }
}

public static class Mastermind
{
    public static bool CombatSituation;

    public static bool HasCombatSituation() => CombatSituation;
}

public static class EnemyUpdateManager
{
    public static object Summary;
}

public class StartMainGame
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start() { }
}

public class SurvivalWave
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RegisterGroup(EnemyGroup group) { }
}

namespace Globals
{
    public static class Global
    {
        public static bool MusicEnabled = true;

        /// <summary>
        /// The game's level cleanup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OnLevelCleanup() { }

        /// <summary>
        /// The game's session reset.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OnResetSession() { }
    }
}

namespace Gear
{
    /// <summary>
    /// Only here so that the plug-in's using of this namespace resolves; it calls nothing in it.
    /// </summary>
    public static class GearNamespace { }
}

namespace SNetwork
{
    public static class SNet
    {
        public static bool IsMaster = true;
    }
}

namespace GameEvent
{
    public enum eGameEvent
    {
        None,
        MinorDetonation,
        EVENT_DOOR_DAMAGE
    }

    public class GameEventData { }

    /// <summary>
    /// Keeps each posted game event.
    /// </summary>
    public static class GameEventManager
    {
        public static readonly List<eGameEvent> Posted = new List<eGameEvent>();

        public static void PostEvent(eGameEvent gameEvent) => Posted.Add(gameEvent);
    }
}

namespace GameData
{
    /// <summary>
    /// Blocks of one type by persistentID; the caller gives the game its blocks with AddBlock.
    /// </summary>
    public class GameDataBlockBase<T> where T : GameDataBlockBase<T>, new()
    {
        private static readonly SortedDictionary<uint, T> s_blocks = new SortedDictionary<uint, T>();

        public uint persistentID;
        public string name;
        public bool internalEnabled;

        public static void AddBlock(T block) => s_blocks[block.persistentID] = block;

        public static T AddNewBlock()
        {
            var block = new T { persistentID = s_blocks.Count == 0 ? 1 : s_blocks.Keys.Max() + 1 };
            AddBlock(block);
            return block;
        }

        public static T GetBlock(uint persistentID) => s_blocks.TryGetValue(persistentID, out T block) ? block : null;

        public static UnhollowerBaseLib.Il2CppArrayBase<T> GetAllBlocks() => new UnhollowerBaseLib.Il2CppArrayBase<T>(new List<T>(s_blocks.Values).ToArray());
    }

    public class MusicStateDataBlock : GameDataBlockBase<MusicStateDataBlock>
    {
        public string m_RTPC_1 = "";
        public TimingData m_timing = new TimingData();
        public IL2.List<GameEventSound> m_gameEventSounds = new IL2.List<GameEventSound>();
        public IL2.List<MusicSwitchData> m_SwitchesOnEnter = new IL2.List<MusicSwitchData>();
        public IL2.List<MusicSwitchDataOnCustomCue> m_SwitchesOnCustomCue = new IL2.List<MusicSwitchDataOnCustomCue>();
        public IL2.List<MusicSwitchDataTimed> m_SwitchesOnTime = new IL2.List<MusicSwitchDataTimed>();
        public IL2.List<MusicSwitchDataTimed> m_SwitchesOnTimeInactive = new IL2.List<MusicSwitchDataTimed>();
        public IL2.List<MusicEventData> m_EventsOnEnter = new IL2.List<MusicEventData>();
        public IL2.List<MusicEventDataConditional> m_EventsOnExit = new IL2.List<MusicEventDataConditional>();
        public IL2.List<MusicEventDataTimed> m_EventsOnTime = new IL2.List<MusicEventDataTimed>();
        public IL2.List<MusicEventDataTimed> m_EventsOnTimeInactive = new IL2.List<MusicEventDataTimed>();
    }

    public class GameEventSound
    {
        public GameEvent.eGameEvent GameEvent;
        public string SoundEvent;
    }

    public class MusicSwitchData
    {
        public int randomCount;
        public string switchGroup;
        public string switchName;
    }

    public class MusicSwitchDataTimed
    {
        public bool repeat;
        public float time;
        public float nextTrigger;
        public IL2.List<MusicSwitchData> switches;
    }

    public class TimingData { }
    public class MusicSwitchDataOnCustomCue { }
    public class MusicEventData { }
    public class MusicEventDataConditional { }
    public class MusicEventDataTimed { }

    public class EnemyDataBlock
    {
        public eEnemyType EnemyType;
    }

    public class EnemyGroupDataBlock
    {
        public float populationScore;
    }
}

namespace Agents
{
    public enum AgentMode
    {
        Off,
        Agressive,
        Hibernate
    }

    public class Agent : MonoBehaviour
    {
        public Vector3 m_position;
        public bool Alive = true;
        public AIG_CourseNode CourseNode;

        public Vector3 Position => m_position;
        public Vector3 EyePosition => m_position + new Vector3(0f, 1.6f, 0f);
    }

    public class AgentTarget
    {
        public Agent m_agent;
    }
}

namespace AIGraph
{
    public class AIG_CourseNode
    {
        public readonly List<AIG_CourseNode> m_links = new List<AIG_CourseNode>();
        public readonly List<EnemyAgent> m_enemiesInNode = new List<EnemyAgent>();

        /// <summary>
        /// Links both nodes to each other.
        /// </summary>
        public void Link(AIG_CourseNode other)
        {
            m_links.Add(other);
            other.m_links.Add(this);
        }
    }

    public static class AIG_CourseGraph
    {
        /// <summary>
        /// The enemies in the nodes at most maxLinks links away from node.
        /// </summary>
        public static IL2.List<EnemyAgent> GetReachableEnemiesInNodes(AIG_CourseNode node, int maxLinks)
        {
            var reached = new List<AIG_CourseNode> { node };
            for (int start = 0, depth = 0; depth < maxLinks; depth++)
            {
                int end = reached.Count;
                for (int i = start; i < end; i++)
                {
                    foreach (AIG_CourseNode next in reached[i].m_links)
                    {
                        if (!reached.Contains(next))
                            reached.Add(next);
                    }
                }
                start = end;
            }

            var enemies = new IL2.List<EnemyAgent>();
            foreach (AIG_CourseNode reachedNode in reached)
                enemies.AddRange(reachedNode.m_enemiesInNode);
            return enemies;
        }
    }
}

namespace Enemies
{
    public enum eEnemyType
    {
        Weakling,
        Standard,
        Special,
        MiniBoss,
        Boss
    }

    public enum ES_StateEnum
    {
        None,
        MeleeAttack,
        MeleeTargetChase,
        MeleeTargetLost
    }

    public class EnemyAgent : Agent
    {
        public EnemyAgent()
        {
            AI = new EnemyAI { m_enemyAgent = this };
        }

        public EnemyDataBlock EnemyData = new EnemyDataBlock();
        public EnemyAI AI;

        public Vector3 ListenerPosition => m_position;
    }

    public class EnemyLocomotion
    {
        public ES_StateEnum CurrentStateEnum;
    }

    public class EnemyAI
    {
        public EnemyAgent m_enemyAgent;
        public AgentMode Mode;
        public AgentTarget Target;
        public EnemyLocomotion m_locomotion = new EnemyLocomotion();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ModeChange(AgentMode mode)
        {
            Mode = mode;
        }
    }

    public class ES_Dead
    {
        public EnemyAI m_ai;

        /// <summary>
        /// The enemy dies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CommonEnter()
        {
            m_ai.m_enemyAgent.Alive = false;
        }
    }

    public class EnemyGroup
    {
        public EnemyGroupDataBlock Data = new EnemyGroupDataBlock();
    }
}

namespace LevelGeneration
{
    public class LG_WeakDoor_Sync
    {
        public Il2CppSystem.Action<float, float, bool, bool> OnDoorGotDamage;
        public Il2CppSystem.Action<float, bool, bool> OnDoorGotDestroyed;
    }

    public class LG_WeakDoor : MonoBehaviour
    {
        public LG_WeakDoor_Sync m_sync = new LG_WeakDoor_Sync();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Setup() { }
    }
}

namespace Player
{
    public class PlayerLocomotion
    {
        public bool IsRunning;
    }

    public class PlayerDamage
    {
        public float Health = 1f;
    }

    public class FPSCamera
    {
        public Vector3 Forward = new Vector3(0f, 0f, 1f);
    }

    public class ElevatorSeat { }

    public class PlayerAgent : Agent
    {
        public int CharacterID;
        public bool IsLocallyOwned;
        public PlayerLocomotion Locomotion = new PlayerLocomotion();
        public PlayerDamage Damage = new PlayerDamage();
        public FPSCamera FPSCamera = new FPSCamera();

        /// <summary>
        /// The player spawns into the level.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Setup(int characterID)
        {
            CharacterID = characterID;
            if (!PlayerManager.PlayerAgentsInLevel.Contains(this))
                PlayerManager.PlayerAgentsInLevel.Add(this);
        }

        /// <summary>
        /// The player leaves the level.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnDespawn()
        {
            PlayerManager.PlayerAgentsInLevel.Remove(this);
        }
    }

    public class PLOC_Downed
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SyncEnter() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SyncExit() { }
    }
}
