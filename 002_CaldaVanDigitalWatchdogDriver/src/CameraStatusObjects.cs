/*
 * Collects camera status entries (id and status) under the JSON key camerastatuslist, as an
 * ICollection that delegates every member to that list. It also carries an error message that is
 * not serialized. The Error setter normalizes incoming text, and HasError reports whether anything
 * meaningful is left.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CaldaVan.DigitalWatchdog.Driver
{
    /// <summary>
    /// Opt-in serialization limits JSON to camerastatuslist; Error and HasError are not written or
    /// read.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CameraStatusObjects : ICollection<CameraStatusObject>
    {
        /// <summary>
        /// Starts empty so HasError is false until an error is assigned.
        /// </summary>
        private string _error = "";

        public CameraStatusObjects()
        {
            camerastatuslist = new List<CameraStatusObject>();
        }

        [JsonProperty("camerastatuslist")]
        public List<CameraStatusObject> camerastatuslist { get; set; }

        public string Error
        {
            get { return _error; }
            // The value is trimmed first, then every case-sensitive "ERROR:" is removed. For
            // example, "  ERROR: timeout " becomes " timeout", keeping the space after the colon.
            // A null value throws on Trim, so callers must pass a string.
            set
            {
                _error = value.Trim()
                    .Replace("ERROR:", "");
            }
        }

        /// <summary>
        /// Whitespace-only text left after stripping "ERROR:" counts as no error. For example,
        /// "ERROR:" alone gives false.
        /// </summary>
        public bool HasError { get { return !string.IsNullOrWhiteSpace(this.Error); } }

        #region Implementation of IEnumerable

        public IEnumerator<CameraStatusObject> GetEnumerator()
        {
            return camerastatuslist.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return camerastatuslist.GetEnumerator();
        }

        #endregion

        #region Implementation of ICollection<T>

        public bool IsReadOnly
        {
            get { return false; }
        }

        public int Count
        {
            get { return camerastatuslist.Count; }
        }

        public void Add(CameraStatusObject item)
        {
            camerastatuslist.Add(item);
        }

        public bool Remove(CameraStatusObject item)
        {
            return camerastatuslist.Remove(item);
        }

        public void Clear()
        {
            camerastatuslist.Clear();
        }

        public bool Contains(CameraStatusObject item)
        {
            return camerastatuslist.Contains(item);
        }

        public void CopyTo(CameraStatusObject[] array, int arrayIndex)
        {
            camerastatuslist.CopyTo(array, arrayIndex);
        }
        #endregion
    }
}
