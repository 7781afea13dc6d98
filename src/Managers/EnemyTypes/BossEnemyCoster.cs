/*
 * Scores a boss enemy at 80 and counts it as dangerous while it is alive, whatever its AI mode.
 */
using Enemies;

namespace DynamicMusic.Managers.EnemyTypes
{
    public class BossEnemyCoster : MiniBossEnemyCoster
    {
        public override float Cost()
        {
            return 80;
        }

        public override bool IsDangerous { get => m_enemyAgent != null && m_enemyAgent.Alive; }

        public override void Setup(EnemyAgent enemy)
        {
            base.Setup(enemy);
        }
    }
}
