/*
 * Scores a miniboss enemy at 40 and otherwise behaves as a regular coster.
 */
namespace DynamicMusic.Managers.EnemyTypes
{
    public class MiniBossEnemyCoster : RegularEnemyCoster
    {
        public override float Cost()
        {
            return 40;
        }
    }
}
