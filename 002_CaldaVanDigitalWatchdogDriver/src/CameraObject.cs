/*
 * Describes one camera entry in the recorder's camera list, in the form GetCameras deserializes
 * from ec2/getCamerasEx. Properties keep the JSON field names so Json.NET can fill them directly.
 * addParams holds extra name/value pairs, such as the stream URLs and PTZ capabilities the driver
 * reads. IsValid lets callers skip the entries the recorder keeps after a camera is removed.
 */
namespace CaldaVan.DigitalWatchdog.Driver
{
    public class CameraObject
    {
        public Addparam[] addParams { get; set; }

        public bool audioEnabled { get; set; }

        public string backupType { get; set; }

        public bool controlEnabled { get; set; }

        public string dewarpingParams { get; set; }

        public string failoverPriority { get; set; }

        public string groupId { get; set; }

        public string groupName { get; set; }

        public string id { get; set; }

        public bool licenseUsed { get; set; }

        public string mac { get; set; }

        public bool manuallyAdded { get; set; }

        public int maxArchiveDays { get; set; }

        public int minArchiveDays { get; set; }

        public string model { get; set; }

        public string motionMask { get; set; }

        public string motionType { get; set; }

        public string name { get; set; }

        public string parentId { get; set; }

        public string physicalId { get; set; }

        public string preferedServerId { get; set; }

        public bool scheduleEnabled { get; set; }

        public object[] scheduleTasks { get; set; }

        public string secondaryStreamQuality { get; set; }

        public string status { get; set; }

        public string statusFlags { get; set; }

        public string typeId { get; set; }

        public string url { get; set; }

        public string userDefinedGroupName { get; set; }

        public string vendor { get; set; }

        // added to avoid the dummy camera that DW caches when removing cameras
        public bool IsValid
        {
            // The comparison is exact and case-sensitive, so a null mac or a MAC written with
            // colons counts as valid. Only this dash-separated form is filtered out by GetCameras.
            get { return (mac != "00-00-00-00-00-00"); }    // any dummy camera is 00-00-00-00-00-00
        }
    }

    /// <summary>
    /// One name/value pair from addParams. GetAddParam in the driver returns the value of the first
    /// pair whose name matches exactly.
    /// </summary>
    public class Addparam
    {
        public string name { get; set; }

        public string value { get; set; }
    }
}
