namespace CaldaVan.DigitalWatchdog.Driver
{
    /// <summary>
    /// CaldaVan driver "Protocol" types.  
    /// </summary>
    public enum ProtocolType
    : byte
    {
        /// <summary>
        /// Rtsp follows as 1; the byte base keeps both values in a single byte.
        /// </summary>
        Http = 0,
        Rtsp
    }
}
