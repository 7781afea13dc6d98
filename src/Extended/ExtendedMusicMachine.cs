/*
 * Keeps extra music states, keyed by MUS_State values, and can switch the shared music machine to
 * one of them. Setup fills the table once and binds each state to the given machine;
 * ChangeExtendedState looks a state up and applies it. Both methods do nothing while Enabled is
 * false.
 */
using DynamicMusic.Il2PPPointers;
using DynamicMusic.Utils;
using System.Collections.Generic;
using System.Linq;

namespace DynamicMusic.Extended
{
    public class ExtendedMusicMachine
    {
        public static Dictionary<MUS_State, MUS_Base> ExtraStates = new Dictionary<MUS_State, MUS_Base>();
        private static bool IsSetup = false;

        private static bool Enabled = false;

        public static void Setup(MusicMachine musicMachine)
        {
            if (!Enabled)
            {
                return;
            }
            // The guard matters because Dictionary.Add throws when the same key is added a second
            // time.
            if(IsSetup)
            {
                return;
            }
            DebugLogger.Warn("[ExtendedMusicMachine:Setup] Setting up Custom States");
            // The key is an integer cast to MUS_State, so it sits beside the enum's named members
            // rather than being one of them.
            ExtraStates.Add((MUS_State)50, new MUS_CombatApex());

            var list = ExtraStates.Values.ToList();
            for (int i = 0; i < list.Count; i++)
            {
                list[i].SetMachine(musicMachine);
            }
            DebugLogger.Warn("[ExtendedMusicMachine:Setup]  is setup!!");
            IsSetup = true;
        }

        /// <summary>
        /// Returns true only when a custom state was found and applied. On false the caller keeps
        /// its normal state handling.
        /// </summary>
        public static bool ChangeExtendedState(MUS_State state)
        {
            if (!Enabled)
            {
                return false;
            }
            if (ExtraStates.TryGetValue(state, out var customState))
            {
                DebugLogger.Warn("[ExtendedMusicMachine:ChangeExtendedState]  found a custom state overriding");
                MusicManager.Machine.ChangeState(customState);
                return true;
            }
            DebugLogger.Warn("[ExtendedMusicMachine:ChangeExtendedState] no custom state found");
            return false;
        }
    }
}
