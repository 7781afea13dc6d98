/*
 * Keeps one coster per enemy agent, keyed by Unity instance ID, and picks the coster type from the
 * enemy's type. Every registration and removal is mirrored into PlayerEnemyScoreManager, so each
 * player's score keeper tracks the same set. Each frame, costers whose enemy is no longer
 * dangerous are dropped. Static members expose counts and a short timer after the last relevant
 * enemy death.
 */
using DynamicMusic.Managers.EnemyTypes;
using DynamicMusic.Utils; 
using Enemies;
using GameData;
using HarmonyLib;
using SNetwork;
using System.Collections.Generic;
using System.Linq;  
using UnityEngine;

namespace DynamicMusic.Managers;

public class EnemyIntensityManager : GameManagers<EnemyIntensityManager>
{ 
    private Dictionary<int, RegularEnemyCoster> m_costers;
    private static float m_lastEnemyDead;
    private static bool m_FirstenemyDead;

    private bool isSetup;
    const bool DEBUG = false;
    private Dictionary<int, RegularEnemyCoster> m_boss_costers;

    protected override void Update()
    {
        if (!isSetup)
            return;

        // Iterates over a snapshot because UnRegisterEnemyCoster removes entries from m_costers.
        var copy = m_costers.ToList();
        for (int i = copy.Count - 1; i >= 0; i--)
        {
            var pair = copy[i];
            var coster = pair.Value;
            if (coster.IsDangerous == false)
            {
                UnRegisterEnemyCoster(coster);
            }
        }
    }

    public static void RegisterEnemyCoster(global::Enemies.EnemyAgent enemyAgent)
    {
        // A second registration for the same enemy is ignored, and the existing coster is kept.
        if (Current.m_costers.ContainsKey(enemyAgent.GetInstanceID()))
            return;

        var newEnemyCoster = new RegularEnemyCoster();
        bool isBoss = false;
        // Enemies of other types keep the regular coster. Only Boss enemies also go into
        // m_boss_costers, so BossScore adds 80 per registered boss and nothing per miniboss.
        switch (enemyAgent.EnemyData.EnemyType)
        {
            case eEnemyType.Boss:
                isBoss = true;
                newEnemyCoster = new BossEnemyCoster(); 
                break;
            case eEnemyType.MiniBoss:
                newEnemyCoster = new MiniBossEnemyCoster();
                break;
        }
        newEnemyCoster.Setup(enemyAgent);

        if (isBoss)
            Current.m_boss_costers.Add(enemyAgent.GetInstanceID(), newEnemyCoster);

        PlayerEnemyScoreManager.OnAddedCoster(newEnemyCoster);

        Current.m_costers.Add(enemyAgent.GetInstanceID(), newEnemyCoster);
    }

    public static void UnRegisterEnemyCoster(RegularEnemyCoster coster)
    {
        PlayerEnemyScoreManager.OnRemoveCoster(coster);
        Current.m_boss_costers.Remove(coster.instanceID);
        Current.m_costers.Remove(coster.instanceID);
    }

    public static void UnRegisterEnemyCoster(global::Enemies.EnemyAgent enemyAgent)
    {
        var instanceID = enemyAgent.GetInstanceID();
        if (Current.m_costers.TryGetValue(instanceID, out RegularEnemyCoster coster))
        {
            UnRegisterEnemyCoster(coster);
        }
    }

    public static float BossScore => Current.m_boss_costers.Count * 80f;

    public static int EnemiesAggressive => Current.Costers.Count;

    /// <summary>
    /// True for 2 seconds after LastRelativeEnemyDead is set. False until it has been set since the
    /// last level cleanup.
    /// </summary>
    public static bool LastEnemyDeadStillRelative => m_FirstenemyDead && m_lastEnemyDead + 2f > Clock.Time;

    public List<RegularEnemyCoster> Costers => m_costers.Values.ToList();

    public static float LastRelativeEnemyDead
    {
        get => m_lastEnemyDead;
        set
        {
            m_FirstenemyDead = true;
            m_lastEnemyDead = value;
        }
    }

    protected override void Setup()
    {
        m_costers       = new Dictionary<int, RegularEnemyCoster>();
        m_boss_costers  = new Dictionary<int, RegularEnemyCoster>();
        isSetup         = true;
        BaseSetup();
    }

    /// <summary>
    /// Clears both maps without notifying PlayerEnemyScoreManager. The score keepers clear their
    /// own lists in their level cleanup.
    /// </summary>
    protected override void OnLevelCleanup()
    {
        m_FirstenemyDead = false;
        m_costers.Clear();
        m_boss_costers.Clear();
        DebugLogger.Message("Cleaning up all enemy costers");

    }
}
