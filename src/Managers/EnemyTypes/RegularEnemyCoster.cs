/*
 * Wraps one enemy agent and answers questions about it for scoring: its cost, whether it still
 * counts as a threat, whether a player can see or face it, what it targets and how far away it is.
 * Subclasses override Cost and IsDangerous. Setup must run first, because nearly every member
 * reads the stored agent.
 */
using Enemies;
using System.Collections.Generic;
using UnityEngine;

namespace DynamicMusic.Managers.EnemyTypes
{
    public class RegularEnemyCoster
    {
        protected EnemyAgent m_enemyAgent;
        public int instanceID;

        /// <summary>
        /// Base cost of 8. PlayerScoreKeeper.GetResults adds it for each coster whose window is
        /// open.
        /// </summary>
        public virtual float Cost()
        {
            return 8f;
        }


        public virtual void Setup(EnemyAgent enemy)
        {
            m_enemyAgent    = enemy;
            instanceID      = enemy.GetInstanceID();
        }

        public EnemyAgent Enemy => m_enemyAgent;

        public virtual bool IsDangerous
        {
            // Only enemies that are alive and in aggressive mode count. EnemyIntensityManager
            // unregisters the coster on the first frame this becomes false.
            get => m_enemyAgent != null && m_enemyAgent.Alive && m_enemyAgent.AI.Mode == Agents.AgentMode.Agressive;
        }

        protected bool IsPositionVisible(Vector3 from, Vector3 to)
        {
            return Utils.UnityPhysicsUtils.IsPositionVisible(from, to);
        }

        /// <summary>
        /// Points are checked in this order: eye, body position, listener position.
        /// </summary>
        protected List<Vector3> GetVisiblePositions()
        {
            return new List<Vector3>() {
                m_enemyAgent.EyePosition,
                m_enemyAgent.Position,
                m_enemyAgent.ListenerPosition 
            };
        }

        /// <summary>
        /// Returns the first of those points that has a clear line from the player's eyes. Returns
        /// Vector3.zero and false when the player is null or no point is visible.
        /// </summary>
        protected bool EnemyIsInSight(Player.PlayerAgent localPlayerAgent, out Vector3 visibleposition)
        {
            visibleposition = Vector3.zero;
            if (localPlayerAgent == null)
                return false;

            var possiblePoints = GetVisiblePositions();

            for (int i = 0; i < possiblePoints.Count; i++)
            {
                var point = possiblePoints[i];
                if (IsPositionVisible(localPlayerAgent.EyePosition, point))
                {
                    visibleposition = point;
                    return true;
                } 
            }
            return false;
        }

        public bool InFov(Player.PlayerAgent playerAgent)
        {
            Vector3   playerForward = playerAgent.FPSCamera.Forward;
            Vector3   eyePos        = playerAgent.EyePosition;
            var       possiblePoints = GetVisiblePositions();

            for (int i = 0; i < possiblePoints.Count; i++)
            {
                Vector3 dirToEnemy = (possiblePoints[i] - eyePos).normalized;
                // A positive dot product means the point is less than 90 degrees from the camera's
                // forward direction, so any point in front of the player counts.
                if (Vector3.Dot(dirToEnemy, playerForward) > 0)
                    return true;
            }
            return false;
        }

        public bool IsClose(Player.PlayerAgent playerAgent, float range = 60f)
        {
            return DistanceFromEnemy(playerAgent) < range;
        }

        public bool VisibleToLocalPlayer => false;

        public bool ValidCombatCoolDown => false;

        public Agents.Agent Target
        {
            get
            {
                // Walks the target chain and returns null at the first missing link instead of
                // throwing.
                if (m_enemyAgent is null)
                    return null;

                if (m_enemyAgent.AI is null)
                    return null;

                if (m_enemyAgent.AI.Target is null)
                    return null;

                if (m_enemyAgent.AI.Target.m_agent is null)
                    return null;

                return m_enemyAgent.AI.Target.m_agent;
            }
        }


        public bool IsTargetingPlayer(Player.PlayerAgent playerAgent)
        {
            return Target == playerAgent;
        }

        public bool IsAttackingPlayer(Player.PlayerAgent playerAgent)
        {
            if (!IsTargetingPlayer(playerAgent))
                return false;

            if (m_enemyAgent.AI.m_locomotion is null)
                return false;

            var stateEnum = m_enemyAgent.AI.m_locomotion.CurrentStateEnum;

            // Counts as attacking only while targeting this player and in one of these three melee
            // locomotion states.
            return stateEnum == Enemies.ES_StateEnum.MeleeAttack
                || stateEnum == Enemies.ES_StateEnum.MeleeTargetChase
                || stateEnum == Enemies.ES_StateEnum.MeleeTargetLost;
        }

        public virtual void UpdateCoster()
        {
        }

        public float DistanceFromEnemy(Player.PlayerAgent playerAgent)
        {
            // Straight-line distance from the player's m_position to the enemy's position.
            // PlayerScoreKeeper uses it to size its windows, and IsClose compares it with its
            // range.
            return (playerAgent.m_position - m_enemyAgent.Position).magnitude;
        }
   
    }
}
