/*
 * Holds the game's named int, bool and string settings in one shared instance and saves them to,
 * or loads them from, Savegame.xml in the title folder. LoadContent must run before any getter or
 * setter, because it creates the three dictionaries and then overlays any saved file. Getters fall
 * back to 0, false or an empty string for unknown names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using TalmeLix;

namespace TalmeLix
{
    public class DataCollector
    {
        #region Serializable Data

        [Serializable]
        public struct SaveableData
        {
            public SerializableDictionary<string, int> IntData;
            public SerializableDictionary<string, bool> BoolData;
            public SerializableDictionary<string, string> StringData;
        }

        #endregion Serializable Data
        private static DataCollector Self;
        private SaveableData Data;
        private DataCollector()
        {

        }

        /// <summary>
        /// Creates the single instance on the first call; every caller shares it and its data.
        /// </summary>
        public static DataCollector Get()
        {
            if (Self == null)
            {
                Self = new DataCollector();
            }
            return Self;
        }

        public void LoadContent()
        {
            // Fresh empty dictionaries replace any previous values, so when no save file exists
            // every setting reads as its default.
            Data = new SaveableData();
            Data.IntData = new SerializableDictionary<string, int>();
            Data.BoolData = new SerializableDictionary<string, bool>();
            Data.StringData = new SerializableDictionary<string, string>();
            LoadData();
        }

        public int GetInt(string name)
        {
            try
            {
                return Data.IntData[name];
            }
            catch (KeyNotFoundException)
            {
                return 0;
            }
        }

        public bool GetBool(string name)
        {
            try
            {
                return Data.BoolData[name];
            }
            catch (KeyNotFoundException)
            {
                return false;
            }
        }

        public string GetString(string name)
        {
            try
            {
                return Data.StringData[name];
            }
            catch (KeyNotFoundException)
            {
                return "";
            }
        }

        /// <summary>
        /// Each SetValue adds a new name or overwrites an existing one.
        /// </summary>
        public void SetValue(string name, int value)
        {
            Data.IntData[name] = value;
        }

        public void SetValue(string name, bool value)
        {
            Data.BoolData[name] = value;
        }

        public void SetValue(string name, string value)
        {
            Data.StringData[name] = value;
        }

        /// <summary>
        /// Only an existing int is raised; an unknown name stays absent and is not created at 1.
        /// </summary>
        public void Increment(string name)
        {
            try
            {
                Data.IntData[name] = Data.IntData[name] + 1;
            }
            catch (KeyNotFoundException)
            {
            }
        }

        public void ResetData()
        {
            // delete the save file and reload the data
            string filepath = Path.Combine(StorageContainer.TitleLocation, "Savegame.xml");
            if (File.Exists(filepath))
                File.Delete(filepath);
            // With the file gone, LoadContent leaves the empty defaults in place.
            LoadContent();
        }

        public bool SaveData()
        {
            // Open up a file
            string filepath = Path.Combine(StorageContainer.TitleLocation, "Savegame.xml");
            // The old file is removed first because OpenOrCreate does not truncate, so a shorter
            // new document would otherwise keep trailing bytes of the old one; if the delete
            // fails, nothing is written and false is returned.
            if (File.Exists(filepath))
            {
                try
                {
                    File.Delete(filepath);
                }
                catch
                {
                    return false;
                }
            }

            FileStream file = File.Open(filepath, FileMode.OpenOrCreate);

            XmlSerializer serializer = new XmlSerializer(typeof(SaveableData));
            serializer.Serialize(file, Data);
            file.Close();
            return true;
        }

        public bool LoadData()
        {
            // Open up a file
            string filepath = Path.Combine(StorageContainer.TitleLocation, "Savegame.xml");
            // With no file, the current data stays as it is and false is returned.
            if (!File.Exists(filepath))
                return false;

            // The stream is closed even when a broken file makes Deserialize throw.
            using FileStream file = File.Open(filepath, FileMode.Open, FileAccess.Read);
            XmlSerializer serializer = new XmlSerializer(typeof(SaveableData));

            // The whole SaveableData is replaced by what the file holds, not merged with the
            // values set in memory.
            Data = (SaveableData)serializer.Deserialize(file);
            file.Close();
            return true;
        }
    }
}
