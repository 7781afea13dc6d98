/*
 * Owns one PlayerScoreKeeper for each character slot 0 to 3 and routes events to them. Player
 * registration picks the slot by CharacterID, coster additions and removals go to all four
 * keepers, and Update ticks each keeper. Static properties read the keepers' results: the local
 * player's summed threat score, and whether a remote teammate is in a fight the local player has
 * recently seen.
 */
using DynamicMusic.Extended;
using DynamicMusic.Managers.EnemyTypes;
using DynamicMusic.Utils;

namespace DynamicMusic.Managers;

public class PlayerEnemyScoreManager : GameManagers<PlayerEnemyScoreManager>
{
    private PlayerScoreKeeper[] m_scoreTrackers;
    private PlayerScoreKeeper m_localscoreTracker;

    protected override void Setup()
    {
        // Keepers exist for all four slots from the start, so broadcasts need no null checks. A
        // keeper that is not set up ignores them.
        m_scoreTrackers = new PlayerScoreKeeper[4];

        for (int i = 0; i < 4; i++)
        {
            m_scoreTrackers[i] = new PlayerScoreKeeper();
        }
        
        BaseSetup();
    }

    protected override void OnLevelCleanup()
    {
        for (int i = 0; i < 4; i++)
        {
            m_scoreTrackers[i].OnLevelClean();
        }
    }

    public static void RegisterPlayerAgent(Player.PlayerAgent agent)
    {
        int charID = agent.CharacterID;
        // IDs outside 0..3 are logged and ignored, so such a player never gets a keeper.
        if (charID < 0 || charID > 3)
        {
            DebugLogger.Warn("Invalid characterID " + charID);
            return;
        }

        Current.m_scoreTrackers[charID].Setup(agent);

        // The local keeper is a reference into the array and is cleared when that player
        // unregisters.
        if (agent.IsLocallyOwned)
            Current.m_localscoreTracker = Current.m_scoreTrackers[charID];
    }

    public static void UnRegisterPlayerAgent(Player.PlayerAgent agent)
    {
        int charID = agent.CharacterID;
        if (charID < 0 || charID > 3)
        {
            DebugLogger.Warn("Invalid characterID " + charID);
            return;
        }

        Current.m_scoreTrackers[charID].UnRegister();

        if (agent.IsLocallyOwned)
            Current.m_localscoreTracker = null;
    }

    public static void OnRemoveCoster(RegularEnemyCoster coster)
    {
        for (int i = 0; i < 4; i++)
        { 
            Current.m_scoreTrackers[i].RemoveCoster(coster);
        }
    }

    public static void OnAddedCoster(RegularEnemyCoster coster)
    {
        // Only keepers already set up take the coster, so a player registered later starts without
        // the costers registered before it.
        for (int i = 0; i < 4; i++) 
        { 
            Current.m_scoreTrackers[i].AddCoster(coster);
        }
    }

    protected override void Update()
    {
        for (int i = 0; i < m_scoreTrackers.Length; i++)
        {
            m_scoreTrackers[i].Update();
        }
    }

    public static float LocalPlayerVisibleScore
    {
        get
        {
            float totalScore = 0;

            // Returns 0 while no local player is registered.
            if (Current.m_localscoreTracker != null)
            {
                Current.m_localscoreTracker.GetResults(
                    out totalScore,
                    out _,
                    out _,
                    out _
                    );
            } 

            return totalScore;
        }
    }

    public static bool IsTeammateSituationRelevant
    {
        get
        {
            for (int i = 0; i < Current.m_scoreTrackers.Length; i++)
            {
                PlayerScoreKeeper score = Current.m_scoreTrackers[i];
                // isSetup is checked first because IsLocallyOwned reads the owner, which is null
                // for a keeper that is not set up.
                if (score.isSetup && score.IsLocallyOwned == false)
                {
                    score.GetResults(
                        out _,
                        out _,
                        out bool hasCombatSituation,
                        out bool hasLocalRelative
                        );

                    // Both windows must be open: the teammate's combat window and its
                    // local-visibility window.
                    if (hasCombatSituation && hasLocalRelative)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    public static PlayerScoreKeeper LocalScoreKeeper => Current.m_localscoreTracker;
}
