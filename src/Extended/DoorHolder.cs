/*
 * Wraps one weak door and reacts to its destruction and damage callbacks. If the local player is
 * close by and the drama state is Combat, both callbacks hold music intensity at 100 for 4.
 * Destruction also posts a sound event on the music machine. Damage additionally posts the
 * door-damage game event on any client that is not the network master.
 */
using DynamicMusic.Managers;
using LevelGeneration;
using Player;
using UnityEngine;

namespace DynamicMusic.Extended
{
    public class DoorHolder
    {
        public DoorHolder(LG_WeakDoor door)
        {
            Door = door;
        }

        /// <summary>
        /// Destruction reacts within 20 units of the door, twice the 10-unit radius used for
        /// damage.
        /// </summary>
        public void OnDoorDestroyed(float f, bool b, bool c)
        {
            var player = PlayerManager.GetLocalPlayerAgent();
            if(player != null)
            {
                if((player.m_position - Door.transform.position).magnitude < 20.0f)
                {
                    if(DramaManager.CurrentStateEnum == DRAMA_State.Combat)
                    {
                        TensionTrackerManager.AddIntensityHolder(100.0f, 4.0f);
                        MusicManager.Machine.Sound.Post(1513180889u);
                    }
                }
            }
        }

        public void OnDoorGotDamage(float f, float b, bool c, bool d)
        {
            var player = PlayerManager.GetLocalPlayerAgent();
            if (player != null)
            {
                if ((player.m_position - Door.transform.position).magnitude < 10.0f)
                {
                    if (DramaManager.CurrentStateEnum == DRAMA_State.Combat)
                    {
                        TensionTrackerManager.AddIntensityHolder(100.0f, 4.0f);
                    }
                }
            }

            // Runs only when this instance is not the master, whatever the player's distance or
            // the drama state.
            if (!SNetwork.SNet.IsMaster)
            {
                GameEvent.GameEventManager.PostEvent(GameEvent.eGameEvent.EVENT_DOOR_DAMAGE);
            }
        }

        public LG_WeakDoor Door { get; set; }
    }
}
