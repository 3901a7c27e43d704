using System;

namespace CaldaVan.DigitalWatchdog.Driver
{
    /// <summary>
    /// This class is used to pass the CameraState back to the DWcamera on VisioForge events
    /// </summary>
    public class CameraStateEventArgs : EventArgs
    {
        /// <summary>
        /// Get-only with no constructor shown, so State stays at its default unless set by
        /// reflection.
        /// </summary>
        public CameraState State { get; }
    }
}
