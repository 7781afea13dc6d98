/*
 * Declares a manager with no behaviour of its own; once set up, it only has the shared lifecycle
 * from GameManagers.
 */
using DynamicMusic.Data;
using DynamicMusic.Utils;
using GameData;
using Player;
using UnityEngine;

using Object = UnityEngine.Object;
namespace DynamicMusic.Managers
{
    public class DoorManager : GameManagers<DoorManager>
    {
        public DoorManager() : base()
        {
        }
    }

}
