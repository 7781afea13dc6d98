/*
 * MonoBehaviour for testing music by hand. OnGUI draws the current combat cooldown on screen, and
 * Update polls the keypad so keys 4 to 7 force a survival music state on the music machine. Helper
 * methods also nudge a sound parameter with the arrow keys and force regular combat music from
 * keypad 7 and 8. A last helper logs a message tagged with a music state. It calls
 * MusicManager.Machine directly, so forced states skip the combat states and their m_allow_music
 * gate.
 */
using System;
using BepInEx.IL2CPP.Utils;
using DynamicMusic.Attributes;
using DynamicMusic.Utils;
using UnityEngine;

namespace DynamicMusic.Components
{
    [Il2cppRegisterable]
    public class MusicTester : MonoBehaviour
    {
        /// <summary>
        /// Components injected into IL2CPP need this constructor so the runtime can wrap an
        /// existing native object pointer.
        /// </summary>
        public MusicTester(IntPtr pointer) : base(pointer) { }

        #region Test UI
        private void OnGUI()
        {
            // A 200 by 20 label at position 10,20, rebuilt on every GUI event so it always shows
            // the latest value.
            GUI.Label(new Rect(10, 20, 200, 20), "COMBAT_COOLDOWN : " + MusicManager.GetCombatCooldown().ToString());
        }
        #endregion

        /// <summary>
        /// Runs each frame; only the survival panel keys are polled here.
        /// </summary>
        private void Update()
        {
            UpdateSurvivalPanel();
        }

        /// <summary>
        /// Holding Right raises the parameter by Clock.Delta each frame and Left lowers it. If both
        /// are held, Right wins because the ternary tests it first. Example: value 1.0, Delta 0.02,
        /// Right held one frame gives 1.02.
        /// </summary>
        private static void UpdateCombatCoolDownRTPC(){
            if(Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.LeftArrow))
            {
                // Reads the current value every frame and writes the adjusted one back, so changes
                // build up across frames.
                var value = MusicManager.Machine.Sound.GetRTPCValue(2484267635);
                value += Input.GetKey(KeyCode.RightArrow) ? Clock.Delta : -Clock.Delta;
                MusicManager.Machine.Sound.SetRTPCValue(2484267635, value);
            }
        }

        /// <summary>
        /// GetKeyDown fires once per press, not while held. Keypad7 here forces exposed music,
        /// while in UpdateSurvivalPanel the same key forces extreme survival music.
        /// </summary>
        private void UpdateCombatMusic()
        {
            if (Input.GetKeyDown(KeyCode.Keypad7))
                MusicManager.Machine.ChangeState(MUS_State.COMBAT_EXPOSED);

            if (Input.GetKeyDown(KeyCode.Keypad8))
                MusicManager.Machine.ChangeState(MUS_State.COMBAT_HIDDEN_TACTICAL);
           
        }

        uint[] RANDOMIZER_SURVIVAL_HIDDEN_RIFFS = new uint[]
        {
            688305370,
            688305369,
            688305368,
            688305375,
            688305374,
            688305373,
            688305372,
            688305363,
            688305362,
            671527784,
            671527785,
            671527786,
            671527787,
            671527788,
            671527789,
            671527790,
            671527791,
            671527776,
            671527777,
            721860641,
            721860640,
            721860643,
            721860642,
            721860645,
            721860644,
            721860647,
            721860646,
            721860649
        };

        uint[] RANDOMIZER_SURVIVAL_REGULAR_BASSS = new uint[]
        {
            480904248,
            480904251,
            480904250,
            480904253,
            480904252,
            480904255,
            480904254,
            480904241,
            480904240,
            464126534,
            464126535,
            464126532,
            464126533,
            464126530,
            464126531,
            464126528,
            464126529,
            464126542,
            464126543,
            447348947,
            447348946,
            447348945,
            447348944,
            447348951,
            447348950,
            447348949
        };

        uint[] RANDOMIZER_SURVIVAL_REGULAR_DRUMSS = new uint[]
        {
            2198619488,
            2198619491,
            2198619490,
            2198619493,
            2198619492,
            2198619495,
            2198619494,
            2198619497,
            2198619496,
            2181841806,
            2181841807,
            2181841804,
            2181841805,
            2181841802,
            2181841803,
        };

        uint[] RANDOMIZER_SURVIVAL_REGULAR_TOPS = new uint[]
        {
            3625354950,
            3625354949,
            3625354948,
            3625354947,
            3625354946,
            3625354945,
            3625354944,
            3625354959,
            3625354958,
            3608577364
        };

        uint[] RANDOMIZER_SURVIVAL_HIDDEN_DRUMSS = new uint[]
        {
            2182438452,
            2182438455,
            2182438454,
            2182438449,
            2182438448,
            2182438451,
            2182438450,
            2182438461,
            2182438460,
            2165660738,
            2165660739,
            2165660736,
            2165660737,
            2165660742,
            2165660743,
            2165660740,
            2165660741,
            2165660746,
            2165660747,
            2148883183,
            2148883182
        };

        uint[] RANDOMIZER_SURVIVAL_EPIC_SLAMMERS = new uint[]
        {
            399096965,
            399096966,
            399096967
        };

        uint[] RANDOMIZER_SURVIVAL_EPIC_CRESCENDOS = new uint[]
        {
            1696678248,
            1696678251,
            1696678250,
            1696678253,
            1696678252,
            1696678255,
            1696678254,
            1696678241,
            1696678240,
            1679900662,
            1679900663,
            1679900660,
            1679900661,
            1679900658,
            1679900659,
            1679900656,
            1679900657,
            1679900670,
            1679900671,
            1663122947,
            1663122946,
            1663122945,
            1663122944,
            1663122951,
            1663122950,
            1663122949
        };

        uint[] RANDOMIZER_SURVIVAL_EPIC_BRAAAHMS = new uint[]
        {
            2927032247,
            2927032244,
            2927032245,
            2927032242,
            2927032243,
            2927032240,
            2927032241,
            2927032254,
            2927032255,
            2943809833,
            2943809832,
            2943809835,
            2943809834,
            2943809837,
            2943809836,
        };

        public void UpdateSurvivalPanel()
        {
            // The outer test skips the whole chain on frames where none of the four keys went
            // down.
            if(Input.GetKeyDown(KeyCode.Keypad4) || Input.GetKeyDown(KeyCode.Keypad5) || Input.GetKeyDown(KeyCode.Keypad6) || Input.GetKeyDown(KeyCode.Keypad7))
            {
                // If several keys go down in one frame, only the first in the order 4, 5, 6, 7
                // takes effect.
                if(Input.GetKeyDown(KeyCode.Keypad4))
                    MusicManager.Machine.ChangeState(MUS_State.COMBAT_SURVIVAL_NORMAL);
                else if (Input.GetKeyDown(KeyCode.Keypad5))
                    MusicManager.Machine.ChangeState(MUS_State.COMBAT_SURVIVAL_HIDDEN);
                else if(Input.GetKeyDown(KeyCode.Keypad6))
                    MusicManager.Machine.ChangeState(MUS_State.COMBAT_SURVIVAL_SLAMMER);
                else if(Input.GetKeyDown(KeyCode.Keypad7))
                    MusicManager.Machine.ChangeState(MUS_State.COMBAT_SURVIVAL_NORMAL_EXTREME);
            }
        }

        public void PrintMessage(string message, MUS_State state)
        {
            // PrintMessage("enter", MUS_State.COMBAT_EXPOSED) logs "enter - COMBAT_EXPOSED", since
            // enum ToString yields the member name.
            DynamicMusic.Utils.DebugLogger.Message(message + " - " + state.ToString());
        }
    }
}
