namespace CaldaVan.DigitalWatchdog.Driver
{
    /// <summary> 
    /// This class represents the entire PTZ command found in /ec2/execPtzCommand
    /// </summary>
    public class CommandResult
    {
        /// <summary>
        /// error and errorString carry the server's status; reply holds the position.
        /// </summary>
        public string error { set; get; }

        public string errorString { set; get; }

        public PtzReply reply { set; get; }
    }
}
