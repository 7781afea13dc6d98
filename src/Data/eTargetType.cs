/*
 * Filter for AgentWatcher.GetHighestLOS; None and Both let every watcher through.
 */
namespace DynamicMusic.Data
{
	public enum eTargetType
	{
		None,
		Friendly,
		Enemy,
		Both
	}
}
