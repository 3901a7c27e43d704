/*
 * Wraps the deserialized camera list so it can be used as an ICollection<CameraObject>. Every
 * collection member passes straight through to the cameras list. GetCameras builds one by
 * assigning the parsed list to cameras, then filters it with LINQ through GetEnumerator.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CaldaVan.DigitalWatchdog.Driver
{
    /// <summary>
    /// With opt-in serialization, only members marked JsonProperty are written or read, so only
    /// cameras is serialized and Count and IsReadOnly are not.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CameraObjects : ICollection<CameraObject>
    {
        /// <summary>
        /// Starts with an empty list so Count and enumeration work before any assignment to
        /// cameras.
        /// </summary>
        public CameraObjects()
        {
            cameras = new List<CameraObject>();
        }
        [JsonProperty("cameras")]
        public List<CameraObject> cameras { get; set; }

        #region Implementation of IEnumerable

        public IEnumerator<CameraObject> GetEnumerator()
        {
            return cameras.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return cameras.GetEnumerator();
        }

        #endregion

        #region Implementation of ICollection<T>

        public bool IsReadOnly
        {
            get { return false; }
        }

        public int Count
        {
            get { return cameras.Count; }
        }

        public void Add(CameraObject item)
        {
            cameras.Add(item);
        }

        public bool Remove(CameraObject item)
        {
            return cameras.Remove(item);
        }

        public void Clear()
        {
            cameras.Clear();
        }

        public bool Contains(CameraObject item)
        {
            return cameras.Contains(item);
        }

        public void CopyTo(CameraObject[] array, int arrayIndex)
        {
            cameras.CopyTo(array, arrayIndex);
        }
        #endregion
    }
}
