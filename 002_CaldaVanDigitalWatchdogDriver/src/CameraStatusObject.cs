namespace CaldaVan.DigitalWatchdog.Driver
{
    /// <summary>
    /// This the JSON object for camera status responses from DW camera server requests.
    /// Initial JSON query is /ec2/cameraHistory?format=json&amp;cameraId={DIG WD SID}
    /// </summary>
    public class CameraStatusObject
    {
        /// <summary>
        /// Only id and status are read from each status entry.
        /// </summary>
        public string id { get; set; }

        public string status { get; set; }
    }
}
