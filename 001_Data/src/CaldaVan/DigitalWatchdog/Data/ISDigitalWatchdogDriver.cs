/*
 * Driver-level node for the Digital Watchdog integration that ties the tree together by name. It
 * points to ISDigitalWatchdogRTU as its RTU type and to the same driver camera class string that
 * cameras store in DriverClass. It cannot be added by the user, loads no comm DLLs and reports
 * itself online exactly when it is enabled.
 */
using System.Collections.Generic;

using CaldaVan.CommonUtil;
using CaldaVan.ISTree;
using CaldaVan.UIFramework;
using CaldaVan.ISMessaging;

namespace CaldaVan.DigitalWatchdog.Data
{
	public class ISDigitalWatchdogDriver : ISDriver
	{
		#region constructors
		public ISDigitalWatchdogDriver()
		{
			Name = "New Digital Watchdog Driver";
		}
		#endregion

		#region properties
		public override bool CanAdd { get { return false; } }
		public override List<string> CommDLLs { get { return null; } }
		public override LicenseInfoMessage.DriverClasses DriverClass { get { return LicenseInfoMessage.DriverClasses.ISAVStreamDecDriver; } }
		/// <summary>
		/// Online state is taken from IsEnabled, and any assignment is ignored.
		/// </summary>
		public override bool IsOnline { get { return IsEnabled; } set { } }
		public override bool HasDriverServiceDriver { get { return false; } }
		public override bool HasMessages { get { return false; } }
		[ControlType(UIControlType.Multi_Selection, Label = "Interface List:", LabelID = "INTERFACELIST")]
		[RuleType(UIRuleType.Layout, DataType = typeof(ISDigitalWatchdogRTU))]
		public override List<ISRTU> RTUList { get; set; }
		#endregion

		#region methods
		public override string GetCameraImplementationName()
		{
			// Has to match the DriverClass string set in ISDigitalWatchdogCamera.
			return "CaldaVan.DigitalWatchdog.Driver.DigitalWatchdogCamera";
		}
		public override string GetDefault(string commType, string name)
		{
			return base.GetDefault(commType, name);
		}
		public override string GetDisplayName()
		{
			return "Digital Watchdog";
		}
		public override string GetRTUName()
		{
			return "CaldaVan.DigitalWatchdog.Data.ISDigitalWatchdogRTU";
		}
		public override bool IsValidAction(ActionType actionType)
		{
			return base.IsValidAction(actionType);
		}

		//called during node load
		public override List<ISObject> UpgradeNecessaryCheck()
		{
			base.UpgradeNecessaryCheck();
			
			List<ISObject> results = new List<ISObject>();

			// The list is always empty here, so the method returns null.
			return (results.Count > 0) ? results : null;
		}
		public override List<PropertyError> Validate()
		{
			// Reports only the base class errors, and returns null rather than an empty list when
			// there are none.
			List<PropertyError> results = base.Validate();
			if (results == null)
				results = new List<PropertyError>();

			if (results.Count > 0)
				return results;

			return null;
		}
		#endregion
	}
}
