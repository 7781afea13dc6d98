/*
 * Makes sure the MusicData folder inside the plugin's DynamicMusic folder exists and exposes its
 * path. DataWrapperManager uses that path to find its JSON files, so this manager must be set up
 * before any wrapper. A missing folder is created, with a warning logged.
 */
using System;
using DynamicMusic.Utils;
using GameData;
using UnhollowerBaseLib;
using IL2 = Il2CppSystem.Collections.Generic;

using Object = UnityEngine.Object;
namespace DynamicMusic.Managers
{
    public class GameDataBlockManager : GameManagers<GameDataBlockManager>
    {
        private Type[] m_blockTypes;
        private String m_musicDataPath;
        /// <summary>
        /// Reads through Current, so before SetupManager runs this logs a warning and then throws a
        /// NullReferenceException.
        /// </summary>
        public static String MusicDataPath { get => Current.m_musicDataPath; }
        protected override void Setup()
        {
            m_musicDataPath = System.IO.Path.Combine(BepInEx.Paths.PluginPath, "DynamicMusic");
            m_musicDataPath = System.IO.Path.Combine(m_musicDataPath, "MusicData");

            if (!System.IO.Directory.Exists(m_musicDataPath))
            {
                DebugLogger.Warn("[GameDataBlockManager:Setup] MusicData Directory didn't exist creating one manually!");
                System.IO.Directory.CreateDirectory(m_musicDataPath);
            }

            BaseSetup();
        }

    }

}
