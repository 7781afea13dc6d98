/*
 * Reads the mod's two on/off settings from DynamicMusic.cfg in the BepInEx config folder into
 * static fields that other managers read, such as the Combat Hidden checks in PartialDramaManager.
 * Setup opens the file, binds each setting with a default of false, copies the stored value into
 * its field, and then hooks the shared level and player events through BaseSetup.
 */
using BepInEx;
using BepInEx.Configuration;
using DynamicMusic.Utils;
using System;
using UnityEngine;

namespace DynamicMusic.Managers
{
    public class ConfigurationManager : GameManagers<ConfigurationManager>
    {

        public static readonly string CONFIG_PATH = System.IO.Path.Combine(Paths.ConfigPath, "DynamicMusic.cfg");
        public static ConfigFile Config;
        public static bool CombatHiddenMusicEnabled;
        public static bool SurvivalMusicEnabled;

        protected override void Setup()
        {
            // The second argument makes ConfigFile save as soon as it is created, so a first run
            // writes a file that holds the defaults.
            Config = new ConfigFile(CONFIG_PATH, true);

            GetConfigDefinition<Boolean>("Combat Hidden Music", "Boolean", "If set to true, The combat music will switch over to Combat Hidden when out of sight of alerted enemies.\nThe transitions from Combat Regular to Combat Hidden is very delayed unless you have OLD Combat Music: https://gtfo.thunderstore.io/package/sample-author/Old_Combat_Music/" , false, out CombatHiddenMusicEnabled);

            GetConfigDefinition<Boolean>("Survival Music", "Boolean", "Triggers the Survival music when more than 20 alerted monsters are visible to you [NOTE: it's a bit loud]" ,false ,out SurvivalMusicEnabled);

            BaseSetup();
        }

        /// <summary>
        /// Binds the setting so it is registered in the file, then reads it back. value starts at
        /// the default, so it keeps the default if the entry lookup fails. Config must already
        /// exist, so this only works once Setup has created it.
        /// </summary>
        public static void GetConfigDefinition<V>(String section, String key , String desc , V defaultValue , out V value )
        {
            value = defaultValue;
            ConfigDefinition d = new ConfigDefinition(section , key);
            Config.Bind(d, defaultValue, new BepInEx.Configuration.ConfigDescription(desc));
            ConfigEntry<V> entry;
            if (Config.TryGetEntry(d, out entry))
            {
                value = entry.Value;
            }
        }
    }

}
