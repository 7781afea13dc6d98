/*
 * Declares a manager whose per-frame Update is overridden to do nothing, so it adds nothing beyond
 * what GameManagers provides.
 */
using DynamicMusic.Components;
using DynamicMusic.Utils;
using Player;

using Object = UnityEngine.Object;
namespace DynamicMusic.Managers
{
    public class ElevatorYoutubeManager : GameManagers<ElevatorYoutubeManager>
    {
        private ElevatorSeat m_seat;

        protected override void Update()
        {
        }

        private void DebugUpdate()
        {
            
        }
    }
}
