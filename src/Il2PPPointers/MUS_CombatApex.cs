/*
 * A custom music state injected into Il2Cpp as a MUS_Base subclass. Setup loads the music state
 * data block with ID 3 and then runs OnSetup, so the block is assigned before base setup uses it.
 */
using DynamicMusic.Attributes;
using GameData;
using System;
using UnhollowerRuntimeLib;

namespace DynamicMusic.Il2PPPointers
{
    [Il2cppRegisterable]
    public class MUS_CombatApex : MUS_Base
    {
        public MUS_CombatApex(IntPtr p) : base(p)
        {

        }
        public MUS_CombatApex():base(ClassInjector.DerivedConstructorPointer<MUS_CombatApex>())
        {
            ClassInjector.DerivedConstructorBody(this);
        }


        public void Setup()
        {
            m_dataBlock = GameDataBlockBase<MusicStateDataBlock>.GetBlock(3u);
            OnSetup();
          
        }
    }
}
