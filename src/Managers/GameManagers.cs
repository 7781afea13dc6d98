/*
 * Base class for singleton managers. SetupManager creates the single T instance and calls its
 * Setup. PostSetup later attaches its Update to the shared updater. BaseSetup subscribes the
 * virtual hooks to the level cleanup, session reset and player spawn and despawn events.
 * Subclasses that override Setup or OnPostSetup must call BaseSetup or BasePostSetup themselves,
 * or those hooks never run.
 */
using DynamicMusic.Data;
using DynamicMusic.Patches;
using DynamicMusic.Utils;
using Player;
using System;

namespace DynamicMusic.Managers
{
    /// <summary>
    /// The constraint T : GameManagers&lt;T&gt; gives each subclass its own static instance and a
    /// Current typed as that subclass.
    /// </summary>
    public abstract class GameManagers<T> where T : GameManagers<T>
    {
        protected virtual void Setup()
        {
            BaseSetup();
        }

        public static void PostSetup()
        {
            Current.OnPostSetup();
        }
        protected virtual void OnPostSetup()
        {
            BasePostSetup();
        }

        protected void BasePostSetup()
        {
            // Update runs only after PostSetup has been called, and calling PostSetup twice
            // subscribes Update twice.
            MusicAdapter.ManagerUpdater.Updaters += this.Update;
        }

        protected void BaseSetup()
        {
            Patch_GlobalMessage.OnCleanUps += OnLevelCleanup;
            DebugPrint("Patching LevelCleanUps", eLogPrint.Log);

            Patch_GlobalMessage.OnResetSessions += OnResetSession;
            DebugPrint("Patching OnResetSessions", eLogPrint.Log);

            Patch_PlayerAgent.OnSpawnedPlayer += OnRegisteredPlayerAgent;
            DebugPrint("Patching OnSpawnedPlayer", eLogPrint.Log);

            Patch_PlayerAgent.OnDespawnedPlayer += OnUnRegisteredPlayerAgent;
            DebugPrint("Patching OnDespawnedPlayer", eLogPrint.Log);
        }

        protected virtual void OnLevelCleanup() { }
        protected virtual void OnResetSession() { }
        protected virtual void OnRegisteredPlayerAgent(PlayerAgent player) { }
        protected virtual void OnUnRegisteredPlayerAgent(PlayerAgent player) { }

        protected virtual void Update()
        {

        }

        public static void SetupManager()
        {
            m_manager = Activator.CreateInstance<T>();
            m_manager.Setup();
        }
        public static T m_manager;

        public static T Current
        {
            get
            {

                // A missing instance is only logged and null is still returned, so a caller that
                // dereferences it throws.
                if (m_manager == null)
                {
                    DebugLogger.Warn("Manager " + typeof(T).Name + " has not been setup yet!");
                }

                return m_manager;
            }
        }

       

        protected void DebugPrint(object o, eLogPrint type = eLogPrint.Log)
       {
            switch(type) {

                case eLogPrint.Log: DebugLogger.Message(typeof(T).Name + " - " + o); break;
                case eLogPrint.LogWarning: DebugLogger.Warn(typeof(T).Name + " - " + o); break;
                case eLogPrint.LogError: DebugLogger.Error(typeof(T).Name + " - " + o); break;
            }
        }
    }
}
