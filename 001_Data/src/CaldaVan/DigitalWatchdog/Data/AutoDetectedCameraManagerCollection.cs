using System;
using System.Collections.Generic;

namespace CaldaVan.DigitalWatchdog.Data
{
	/// <summary>
	/// Cameras found on a recorder by auto detection, with the error that stopped the detection, if
	/// any.
	/// </summary>
	public class AutoDetectedCameraManagerCollection : List<ISDigitalWatchdogCamera>
	{
		#region properties
		public string Error { get; set; }
		public bool HasError { get { return !String.IsNullOrWhiteSpace(Error); } }
		#endregion
	}
}
