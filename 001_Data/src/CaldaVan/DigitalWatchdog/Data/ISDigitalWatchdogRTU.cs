/*
 * NVR-level node holding the connection settings (address, port 7001 by default, RTSP,
 * credentials) that cameras read through their Server* properties. Its children are expected in a
 * fixed order: child 0 is the Cameras placeholder and child 1 is the Alarms placeholder holding a
 * "Panel Status" node. CreateRTU builds that layout, and UpgradeNecessaryCheck converts a loaded
 * tree whose first child is not a placeholder. Image keys are chosen by which holder a node is, or
 * sits under.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

using CaldaVan.CommonUtil;
using CaldaVan.ISTree;
using CaldaVan.UIFramework;

namespace CaldaVan.DigitalWatchdog.Data
{
	[Layout(LayoutType.QuickConfig)]
	public class ISDigitalWatchdogRTU : ISVideoRTU
	{
		#region constructors
		public ISDigitalWatchdogRTU()
		{
			Name = "New DW Spectrum NVR";
			Port = 7001;
			Protocol = ProtocolType.Rtsp;
		}
		#endregion

		#region properties
		public override string GetQuickConfigName { get { return "CaldaVan.DigitalWatchdog.Data.DigitalWatchdogQuickConfig"; } }

		[ControlType(UIControlType.Text, Label = "Address:", LabelID = "DIGITALWATCHDOGIPADDRESS")]
		public string IPAddress { get; set; }
		[ControlType(UIControlType.Int, Label = "Port:", LabelID = "DIGITALWATCHDOGPORT")]
		[RuleType(UIRuleType.Lower, IntValue = UInt16.MinValue)]
		[RuleType(UIRuleType.Upper, IntValue = UInt16.MaxValue)]
		public ushort Port { get; set; }
		[ControlType(UIControlType.Text, Label = "Password:", LabelID = "DIGITALWATCHDOGPASSWORD")]
		[RuleType(UIRuleType.Plugin, StringValue = "Masked")]
		public string Password { get; set; }
		[ControlType(UIControlType.Non_Editable_Combo, Label = "Protocol:", LabelID = "DIGITALWATCHDOGPROTOCOL")]
		public ProtocolType Protocol { get; set; }
		[ControlType(UIControlType.Text, Label = "Username:", LabelID = "DIGITALWATCHDOGUSERNAME")]
		public string Username { get; set; }
		/// <summary>
		/// Both accessors work by position, so they depend on the child order set up in CreateRTU
		/// and UpgradeNecessaryCheck.
		/// </summary>
		public ISObject Cameras { get { return Children[0]; } }
		public ISObject Alarms { get { return Children[1]; } }
		public override int CameraCount
		{
			get
			{
				// Returns 0 when there are no children yet; otherwise it counts the nodes under
				// child 0.
				if (Children.Count > 0)
					return Cameras.Count;
				return 0;
			}
		}
		#endregion

		#region methods
		public override string PlaceholderImageKey(ISPlaceholder placeholder)
		{
			if (Cameras == placeholder)
				return "ISVideoRTU";
			else if (Alarms == placeholder)
				return "ISIOPoint_alarm";

			return null;
		}
		public override string IOPointImageKey(ISIOPoint point)
		{
			// A holder or any node inside it gets the holder's key. Other GenProto nodes use their
			// own key, and everything else falls back to "ISIOPoint".
			if (Cameras == point || Cameras.Contains(point))
				return "ISVideoRTU";
			else if (Alarms == point || Alarms.Contains(point))
				return "ISIOPoint_alarm";
			else if (point is ISGenProtoNode)
				return (point as ISGenProtoNode).GenProtoImageKey;
			return "ISIOPoint";
		}


		public string CameraID { get { return "00-00-00-00-00-00"; } }

		public override List<string> Vendors
		{
			get
			{
				List<string> results = new List<string>();
				results.Add("Digital Watchdog");
				return results;
			}
		}
		/// <summary>
		/// The returned camera already carries its Presets child from CreateCamera.
		/// </summary>
		public override ISObject CreateChild()
		{
			//returns a new camera
			ISObject camera = ISDigitalWatchdogCamera.CreateCamera();
			return camera;
		}
		public override ISRTU CreateRTU(string vendor, string device, ISProject project, ISDriver driver = null)
		{
			// Only the exact strings offered by Vendors and GetDevices match; any other vendor or
			// device gives null.
			if (vendor == "Digital Watchdog" && device == "DW Spectrum NVR")
			{
				ISDigitalWatchdogRTU node = new ISDigitalWatchdogRTU();

				ISPlaceholder cameraHolder = new ISPlaceholder("Cameras", PlaceholderType.Cameras, typeof(ISDigitalWatchdogCamera));
				node.Add(cameraHolder);
				// The Alarms holder starts with one "Panel Status" node of the AlarmStatus type.
				ISPlaceholder alarmHolder = new ISPlaceholder("Alarms", PlaceholderType.Cameras, typeof(ISGenProtoNode));
				ISGenProtoNode alarm = new ISGenProtoNode();
				alarm.Name = "Panel Status";
				alarm.Address = "Panel Status";
				alarm.NodeType = GenProtoNodeType.GenProtoNodeType_AlarmStatus;
				alarmHolder.Add(alarm);
				node.Add(alarmHolder);

				return node;
			}
			return null;
		}
		public override List<string> GetDevices(string vendor)
		{
			List<string> results = new List<string>();
			results.Add("DW Spectrum NVR");
			return results;
		}

		public override string ToString()
		{
			// The password is always written as a fixed mask, never as its value.
			return string.Format("IPAddress:{0},Port:{1},Protocol:{2},Username:{3},Password:**********,Cameras:{4}",
                IPAddress,
				Port.ToString(),
                Protocol.ToString(),
                Username,
				CameraCount.ToString());
		}

		//called during node load
		public override List<ISObject> UpgradeNecessaryCheck()
		{
			base.UpgradeNecessaryCheck();
			// When the first child is not a placeholder, the children of the old Cameras and
			// Alarms nodes are copied into new placeholders. The old lists are then cleared before
			// those old nodes are deleted, so the moved children belong only to the new holders.
			if (!(Cameras is ISPlaceholder))
			{
				ISPlaceholder cameraHolder = new ISPlaceholder("Cameras", PlaceholderType.Cameras, typeof(ISDigitalWatchdogCamera));
				Project.AddChild<ISPlaceholder>(this, cameraHolder);
				cameraHolder.Children.AddRange(Cameras.Children);

				ISPlaceholder alarmHolder = new ISPlaceholder("Alarms", PlaceholderType.Cameras, typeof(ISGenProtoNode));
				Project.AddChild<ISPlaceholder>(this, alarmHolder);
				alarmHolder.Children.AddRange(Alarms.Children);

				Cameras.Children.Clear();
				Alarms.Children.Clear();
				Project.DeleteNode(Alarms, true);
				Project.DeleteNode(Cameras, true);
			}
			return null;
		}
		#endregion
	}
}
