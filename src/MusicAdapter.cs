/*
 * Acts as the BepInEx plugin entry point. Load injects ManagerUpdater into Il2Cpp and applies
 * every Harmony patch in the assembly. When the game starts, StartGame runs once: it registers the
 * attributed types, then sets up the managers in two passes.
 */
using BepInEx;
using BepInEx.IL2CPP;
using DynamicMusic.Attributes;
using DynamicMusic.Managers;
using DynamicMusic.Utils;
using DynamicMusic.Components;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnhollowerRuntimeLib;
using UnityEngine;

namespace DynamicMusic
{
    [BepInPlugin("MUS", "DynamicMusic", "0.1.3")]
    public class MusicAdapter : BasePlugin
    {
        private static bool m_started;
        public static ManagerUpdater ManagerUpdater;

        /// <summary>
        /// The first pass runs every SetupManager before any PostSetup runs, so a PostSetup can
        /// rely on every manager in the list already existing.
        /// </summary>
        private static void SetupAllManagers()
        {
            ManagerUpdater = new GameObject().AddComponent<DynamicMusic.Components.ManagerUpdater>();
            GameObject.DontDestroyOnLoad(ManagerUpdater);
            List<Type> ManagersSetup = new List<Type>{
                typeof(CoolDownManager),
                typeof(CombatManager),
                typeof(PlayerConditionManager),
                typeof(TensionTrackerManager),
                typeof(CallBackManager),

                typeof(ConfigurationManager),
                typeof(PartialMusicManager),
                typeof(ElevatorYoutubeManager)
            };

            for (int i = 0; i < ManagersSetup.Count; i++)
            {
                Type x = ManagersSetup[i];
                // SetupManager is looked up on the base type and invoked as a static method with
                // no target; a type without it is skipped without any message.
                MethodInfo method = x.BaseType.GetMethod("SetupManager");

                if (method != null)
                {
                    method.Invoke(null, null);
                    DebugLogger.Message($"Setting up {x.Name}");
                }
            }

            for (int i = 0; i < ManagersSetup.Count; i++)
            {
                Type x = ManagersSetup[i];
                // PostSetup declared on the manager itself takes priority over one on its base
                // type.
                MethodInfo method = (x.GetMethod("PostSetup") ?? (x.BaseType.GetMethod("PostSetup")));

                if (method != null)
                {
                    method.Invoke(null, null);
                    DebugLogger.Message($"Post setting up {x.Name}");
                }
            }
        }

        public static void RegisterTypeInIl2CppPostGameStart()
        {
            // Scans only this plugin's own assembly for the marker attribute.
            foreach (Type x in Assembly.GetExecutingAssembly().GetTypes())
            {
                if (x.GetCustomAttribute<Il2cppRegisterableAttribute>() != null)
                {
                    ClassInjector.RegisterTypeInIl2Cpp(x);
                }
            }
        }

        public static void StartGame()
        {
            // Guards against repeat calls, so types are injected and managers created only once.
            if (m_started)
                return;
            m_started = true;

            RegisterTypeInIl2CppPostGameStart();
            SetupAllManagers();
        }

        public override void Load()
        {
            // Must be injected before SetupAllManagers adds it as a component.
            ClassInjector.RegisterTypeInIl2Cpp<ManagerUpdater>();
            var harmony = new Harmony("MUS");

            harmony.PatchAll();
        }
    }
}
