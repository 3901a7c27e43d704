namespace CaldaVan.DigitalWatchdog.Driver
{
    public enum CameraState
    {
        /// <summary>
        /// Camera is in an unknown error state (this sometimes occurs if an authentication or network error occurred): value = 0.
        /// </summary>
        Error = 0,

        /// <summary>
        /// Camera has no open connection: value = 10.
        /// </summary>
        Disconnected = 10,

        /// <summary>
        /// Camera is attempting to contact the endpoint and retrieve the video: value = 20.
        /// </summary>
        Connecting = 20,

        /// <summary>
        /// The a connection has been made with the camera: value = 30.
        /// </summary>
        Connected = 30,

        /// <summary>
        /// The camera is buffering the video to be played: value = 40.
        /// </summary>
        StreamConnecting = 40,

        /// <summary>
        /// The camera is actively streaming the video: value = 50.
        /// </summary>
        Streaming = 50
    }
}
