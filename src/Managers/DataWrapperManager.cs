/*
 * Loads a JSON file of T blocks from the music data folder into a DataWrapper and indexes the
 * blocks by constant ID and by name, repairing them as they load. SetupWrapper builds its path
 * from GameDataBlockManager.MusicDataPath, so that manager must be set up first. Each loaded block
 * gets an ID if it has none, a fresh ID if its ID is already taken, and a new name if its name is
 * already taken, and only then is it added to the lookups. ID changes set FileIsDirty, and
 * SaveDataToDisk writes the whole wrapper back as indented JSON.
 */
using DynamicMusic.Data;
using DynamicMusic.Utils;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
using Newtonsoft.Json;

namespace DynamicMusic.Managers
{

    public class DataWrapperManager<T> : GameManagers<DataWrapperManager<T>> where T : BaseDataBlock<T>
    {
        protected static Dictionary<String, uint> m_blockIDS_by_Names;
        protected static Dictionary<uint, T> m_blocks_by_IDS;
        protected static Dictionary<uint, String> m_blockNames_by_IDS;
        protected static Dictionary<String, T> m_blocks_by_Names;
        protected static DataWrapper<T> Wrapper;
        public static bool FileIsDirty { get; private set; }
        public static String m_filePath;

        private static string GetFileContents()
        {
            return File.Exists(m_filePath) ? File.ReadAllText(m_filePath) : "";
        }

        private static int m_uniqueInt;

        /// <summary>
        /// Recomputes LastConstantID as the largest ID in Blocks instead of trusting the stored
        /// value, so a new ID cannot collide with any block that already exists. With no blocks it
        /// stays 0.
        /// </summary>
        private static void VerifyLastConstantID()
        {
            Wrapper.LastConstantID = 0;

            foreach (T block in Wrapper.Blocks)
            {
                Wrapper.LastConstantID = Math.Max(Wrapper.LastConstantID, block.constantID);
            }
        }

        /// <summary>
        /// Gives the block the next ID after the current maximum when it has no ID (0 or less) or
        /// when force is set. Example: with blocks holding IDs 3 and 7, the block gets 8.
        /// </summary>
        public static void CheckConstantID(T block, bool force = false)
        {
            if (force || block.constantID <= 0)
            {
                VerifyLastConstantID();
                block.constantID = ++Wrapper.LastConstantID;
                FileIsDirty = true;
            }
        }

        /// <summary>
        /// Renames the block until its name is not in existingNames by adding _1, _2 and so on to
        /// the original name. It recurses with first set to false so the counter keeps counting
        /// instead of restarting. A name that starts with a digit gets an underscore in front
        /// first. Example: "Loop" with "Loop" and "Loop_1" already taken becomes "Loop_2".
        /// </summary>
        private static void EnsureUniqueName(T block, List<String> existingNames, String originalName = "", bool first = true)
        {
            if (first)
            {
                m_uniqueInt = 0;
                originalName = block.name;
            }

            int v;
            if (Int32.TryParse(originalName[0] + "", out v))
            {
                Debug.Log("Found int first in string! " + v);
                block.name = originalName = "_" + originalName;
            }

            if (existingNames.Contains(block.name))
            {
                ++m_uniqueInt;
                block.name = $"{originalName}_{m_uniqueInt}";
                EnsureUniqueName(block, existingNames, originalName, false);
            }
        }

        public static void SaveDataToDisk()
        {
            File.WriteAllText(m_filePath, JsonConvert.SerializeObject(Wrapper, Formatting.Indented, JSONUtils.JSONSettings_GameData));
        }

        /// <summary>
        /// Each call replaces all the lookups with new empty ones and then fills them from the
        /// file. The MusicData folder must already exist.
        /// </summary>
        public static void SetupWrapper()
        {
            m_filePath = Path.Combine( GameDataBlockManager.MusicDataPath, "DynamicData_" + typeof(T).Name + ".json");
            string contents = GetFileContents();
            m_blockNames_by_IDS = new Dictionary<uint, string>();
            m_blocks_by_IDS = new Dictionary<uint, T>();
            m_blocks_by_Names = new Dictionary<String, T>();
            m_blockIDS_by_Names = new Dictionary<string, uint>();
            if (contents != "")
            {
                Wrapper = JsonConvert.DeserializeObject<DataWrapper<T>>(contents);
                foreach (var block in Wrapper.Blocks)
                {
                    // IDs are settled before the duplicate checks below, so a block with no ID is
                    // given one first and only then compared with the IDs already indexed.
                    CheckConstantID(block);
                    if (m_blocks_by_IDS.ContainsKey(block.constantID))
                    {
                        DebugLogger.Message($"Block {block.name} {block.constantID} has a duplicate constantID, reassigning. {typeof(T).ToString()}");
                        CheckConstantID(block, force: true);
                    }
                    // Names are compared only with blocks indexed so far, so the first block to
                    // use a name keeps it and later blocks with that name are renamed.
                    if (m_blockIDS_by_Names.ContainsKey(block.name))
                    {
                        EnsureUniqueName(block , new List<String>(m_blockIDS_by_Names.Keys));
                    }

                    if (!m_blocks_by_IDS.ContainsKey(block.constantID))
                    {
                        m_blocks_by_IDS.Add(block.constantID, block);

                    }
                    else DebugLogger.Message("DataWrapper is trying to add block with duplicate id " + block.constantID + " to m_blocks_by_IDS!");

                    if (!m_blockIDS_by_Names.ContainsKey(block.name))
                    {
                        m_blockIDS_by_Names.Add(block.name, block.constantID);
                    }
                    else DebugLogger.Message("DataWrapper is trying to add duplicate key " + block.name + " to s_blockIdByName!");
                }
            }
            else
            {
                // A missing or empty file gives a new empty wrapper. Nothing is written to disk
                // until SaveDataToDisk is called.
                DebugLogger.Error("DataWrapperManager: No file exists, creating empty List<T>! type: " + typeof(T).ToString());
                Wrapper = new DataWrapper<T>();
            }
        }
    }

}
