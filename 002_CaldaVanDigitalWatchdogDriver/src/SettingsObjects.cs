/*
 * Models a list of name/value setting pairs, deserialized by Json.NET from a "settingslist" array,
 * together with an error message. Every ICollection member forwards directly to the inner list, so
 * counting, adding, removing and enumerating behave as List<SettingsObject> does. The error text
 * is normalized when it is assigned, and HasError tests the normalized text.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CaldaVan.DigitalWatchdog.Driver
{
    public class SettingsObject
    {
        #region Properties
        public string name { get; set; }

        public string value { get; set; }

        #endregion
    }



    public class SettingsObjects: ICollection<SettingsObject>
    {
        private string _error = string.Empty;

        public SettingsObjects()
        {
            // Starting with an empty list lets Count, Add and enumeration work before any JSON has
            // been loaded.
            settingslist = new List<SettingsObject>();
        }

        public bool IsReadOnly { get { return false; } }


        public string Error
        {
            get { return _error; }
            set
            {
                // Trims first and then removes every "ERROR:" occurrence. For example, " ERROR:
                // timeout " becomes " timeout", which keeps its inner leading space.
                _error = value.Trim().Replace("ERROR:","");
            }
        }

        public bool HasError
        {
            get
            {
                bool error = false;

                error = string.IsNullOrWhiteSpace(Error) ? false : true;

                return error;
            }
        }

        /// <summary>
        /// The public setter lets deserialization replace the whole list, and all the collection
        /// members then act on that new instance.
        /// </summary>
        [JsonProperty("settingslist")]
        public List<SettingsObject> settingslist { get; set; }


        public int Count
        {
            get {
                return settingslist.Count;
            }
        }

        public void Add(SettingsObject item)
        {
            settingslist.Add(item);
        }

        public bool Remove(SettingsObject item)
        {
            return settingslist.Remove(item);
        }

        public void Clear()
        {
            settingslist.Clear();
        }

        public bool Contains(SettingsObject item)
        {
            return settingslist.Contains(item);
        }

        public void CopyTo(SettingsObject[] array, int arrayIndex)
        {
            settingslist.CopyTo(array, arrayIndex);
        }


        public IEnumerator<SettingsObject> GetEnumerator()
        {
            // List<T>.Enumerator implements both enumerator interfaces, so this cast and the
            // non-generic one below box the enumerator and cannot fail.
            return (IEnumerator<SettingsObject>)settingslist.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return (System.Collections.IEnumerator)settingslist.GetEnumerator();
        }
    }
}
