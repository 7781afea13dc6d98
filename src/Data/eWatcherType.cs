/*
 * Kinds of watcher: none, player or enemy.
 */
namespace DynamicMusic.Data
{
    public enum eWatcherType
    {
        None,
        Player,
        Enemy
    }
}
