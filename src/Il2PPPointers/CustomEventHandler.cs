/*
 * An Il2Cpp-injected DramaEventHandler subclass that writes each game event passed to OnGameEvent
 * to the warning log. Its pointer constructor wraps an existing native object; its parameterless
 * constructor creates a new one through ClassInjector.
 */
using DynamicMusic.Attributes;
using System;
using UnhollowerRuntimeLib;

namespace DynamicMusic.Il2PPPointers
{
    [Il2cppRegisterable]
    public class CustomEventHandler : DramaEventHandler
    {

        public CustomEventHandler(IntPtr p) : base(p)
        {

        }


        public CustomEventHandler() : base(ClassInjector.DerivedConstructorPointer<CustomEventHandler>())
        {
            ClassInjector.DerivedConstructorBody(this);
        }

        public void OnGameEvent(GameEvent.GameEventData gameEventData)
        {
            DynamicMusic.Utils.DebugLogger.Warn("Hello there " + gameEventData);
        }
    }
}
