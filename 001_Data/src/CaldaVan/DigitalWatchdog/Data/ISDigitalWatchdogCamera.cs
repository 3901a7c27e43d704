/*
 * Describes one camera under a DW Spectrum NVR node. Its settings live as named property values
 * through GetPropertyValue and SetPropertyValue. Detected stream URLs are stored as numbered
 * DetectedURL0, DetectedURL1, … entries and cached in _detectedURLs. GetComboValues turns that
 * list into the SelectedURL choices, so SelectedURL is an index into it. The Server* properties
 * read connection details from the parent RTU instead of storing them on the camera.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using CaldaVan.CommonUtil;
using CaldaVan.ISTree;
using CaldaVan.UIFramework;

namespace CaldaVan.DigitalWatchdog.Data
{
	public class ISDigitalWatchdogCamera : ISGenProtoCamera, IComparable<ISDigitalWatchdogCamera>
	{
		#region member data
		/// <summary>
		/// Cache of the detected URL list. Null means it has not been read from the stored entries
		/// yet: the getter fills it on first use, and the setter replaces it and rewrites the
		/// entries.
		/// </summary>
		private List<string>							_detectedURLs;
		#endregion

		#region constructors
		/// <summary>
		/// Stores anonymous login as true, although the UseAnonymous getter falls back to false
		/// when nothing is stored. This constructor adds no Presets child; CreateCamera does that.
		/// </summary>
		public ISDigitalWatchdogCamera()
		{
			Name = "New Digital Watchdog Camera";
			NodeType = GenProtoNodeType.GenProtoNodeType_Device;
			DriverClass = "CaldaVan.DigitalWatchdog.Driver.DigitalWatchdogCamera";
			this.PTZPresetsChanged = false;
			DirectConnect = false;
			UseAnonymous = true;
			CustomURL = "";
			SelectedURL = 0;
		}
		/// <summary>
		/// DetectedURLs is assigned through its setter, so the supplied list is written out as
		/// numbered entries here.
		/// </summary>
		public ISDigitalWatchdogCamera(string name, string cameraId, bool isPtz, bool directConnect, bool useAnonymous, string customURL, int selectedURL, List<string> detectedURLs)
		{
			Name = name;
			NodeType = GenProtoNodeType.GenProtoNodeType_Device;
			DriverClass = "CaldaVan.DigitalWatchdog.Driver.DigitalWatchdogCamera";
			CameraID = cameraId;
			this.PTZEnabled = isPtz;
			this.PTZPresetsChanged = false;
			DirectConnect = directConnect;
			UseAnonymous = useAnonymous;
			CustomURL = customURL;
			SelectedURL = selectedURL;
			DetectedURLs = detectedURLs;
		}
		#endregion

		#region properties
		[ControlType(UIControlType.Text, Label = "Camera ID:", LabelID = "DIGITALWATCHDOGCAMERAID")]
		[DoNotSerialize]
		public string CameraID
		{
			get { return GetPropertyValue("CameraID", "00-00-00-00-00-00"); }
			set { SetPropertyValue("CameraID", value); }
		}

		[ControlType(UIControlType.Check, Label = "Connect Directly:", LabelID = "DIGITALWATCHDOGCAMERADIRECTCONNECT")]
		[RuleType(UIRuleType.Trigger, StringValue = "OnChangeSettings")]
		[DoNotSerialize]
		public bool DirectConnect
		{
			get { return GetPropertyValue("DirectConnect", false); }
			set { SetPropertyValue("DirectConnect", value); }
		}

		[ControlType(UIControlType.Check, Label = "Use Anonymous Login:", LabelID = "DIGITALWATCHDOGCAMERAUSEANONYMOUS")]
		[RuleType(UIRuleType.Hide, StringValue = "DirectConnect", BoolValue = false)]
		[RuleType(UIRuleType.Trigger, StringValue = "OnChangeSettings")]
		[DoNotSerialize]
		public bool UseAnonymous
		{
			get { return GetPropertyValue("UseAnonymous", false); }
			set { SetPropertyValue("UseAnonymous", value); }
		}

		[DoNotSerialize]
		public override bool DisableUsernamePassword { get { return (!DirectConnect || UseAnonymous); } }

		[DoNotSerialize]
		public List<string> DetectedURLs
		{
			get
			{
				// Reads DetectedURL0, DetectedURL1, … and stops at the first missing index, so
				// entries stored after a gap are not loaded.
				if (_detectedURLs == null)
				{
					_detectedURLs = new List<string>();
					// Store them off
					int i = 0;
					string url = GetPropertyValue("DetectedURL" + i.ToString(), null);
					while (url != null)
					{
						_detectedURLs.Add(url);
						i++;
						url = GetPropertyValue("DetectedURL" + i.ToString(), null);
					}
				}
				return _detectedURLs;
			}
			set
			{
				// Assigning null only drops the cache and leaves the stored entries in place, so
				// the next get loads them again.
				_detectedURLs = value;
				// Indices 0..Count-1 are written, and entries left over from a longer earlier list
				// are cleared, so 3 stored URLs replaced by 1 read back as 1.
				if (_detectedURLs != null)
				{
					for (int i = 0; i < _detectedURLs.Count; i++)
						SetPropertyValue("DetectedURL" + i.ToString(), _detectedURLs[i]);
					for (int i = _detectedURLs.Count; GetPropertyValue("DetectedURL" + i.ToString(), null) != null; i++)
						SetPropertyValue("DetectedURL" + i.ToString(), null);
				}
			}
		}

		[DoNotSerialize]
		[ControlType(UIControlType.Non_Editable_Combo, Label = "Detected URL:", LabelID = "DIGITALWATCHDOGCAMERADETECTEDURL")]
		[RuleType(UIRuleType.Hide, StringValue = "DirectConnect", BoolValue = false)]
		public int SelectedURL
		{
			// Value is an index into DetectedURLs, matching the item values GetComboValues builds;
			// 0 is also the value of the "<None Detected>" item.
			get	{ return GetPropertyValue("SelectedURL", 0); }
			set	{ SetPropertyValue("SelectedURL", value); }
		}

		[ControlType(UIControlType.Text, Label = "Custom URL:", LabelID = "DIGITALWATCHDOGCAMERACUSTOMURL")]
		[RuleType(UIRuleType.Hide, StringValue = "DirectConnect", BoolValue = false)]
		[DoNotSerialize]
		public string CustomURL
		{
			get { return GetPropertyValue("CustomURL", ""); }
			set { SetPropertyValue("CustomURL", value); }
		}

		[DoNotSerialize]
		public string ServerIPAddress
		{
			// These properties read from the parent ISDigitalWatchdogRTU (or ISRTU for the
			// firmware version) each time; nothing is stored on the camera.
			get { return (RTUParent as ISDigitalWatchdogRTU).IPAddress; }
		}
		[DoNotSerialize]
		public ushort ServerPort
		{
			get { return (RTUParent as ISDigitalWatchdogRTU).Port; }
		}
		[DoNotSerialize]
		public string ServerUsername
		{
			get { return (RTUParent as ISDigitalWatchdogRTU).Username; }
		}
		[DoNotSerialize]
		public string ServerPassword
		{
			get { return (RTUParent as ISDigitalWatchdogRTU).Password; }
		}
		[DoNotSerialize]
		public ProtocolType ServerProtocol
		{
			get { return (RTUParent as ISDigitalWatchdogRTU).Protocol; }
		}
		[DoNotSerialize]
		public string ServerFirmwareVersion
		{
			get { return (RTUParent as ISRTU).FirmwareVersion; }
		}
		/// <summary>
		/// In-memory flags only, not property values. QuickDigitalWatchdogCamera.Changed reports a
		/// change whenever either flag is true.
		/// </summary>
		[DoNotSerialize]
		public bool PTZPresetsChanged { get; set; }
		[DoNotSerialize]
		public bool DetectedURLsChanged { get; set; }
		#endregion

		#region methods
		/// <summary>
		/// Factory used by the RTU's CreateChild and by QuickDigitalWatchdogCamera. It adds the
		/// non-deletable "Presets" child node that the constructors alone do not create.
		/// </summary>
		public static ISDigitalWatchdogCamera CreateCamera()
		{
			ISDigitalWatchdogCamera camera = new ISDigitalWatchdogCamera();

			ISGenProtoNode presets = new ISGenProtoNode();
			presets.Name = "Presets";
			presets.Address = "Presets";
			presets.SetPropertyValue("CanDelete", false);
			camera.Add(presets);
			return camera;
		}

		//called during node load
		public override List<ISObject> UpgradeNecessaryCheck()
		{
			// Called during node load. It resets DriverClass so that every loaded camera names the
			// driver camera class, then returns no nodes.
			base.UpgradeNecessaryCheck();
            DriverClass = "CaldaVan.DigitalWatchdog.Driver.DigitalWatchdogCamera";
            return null;
		}
		public int CompareTo(ISDigitalWatchdogCamera other)
		{
			// A null other makes this camera compare greater. Otherwise the result is the string
			// comparison of the two names.
			int compare = 1;
			if (other != null)
			{
				compare = this.Name.CompareTo(other.Name);
			}

			return compare;
		}

		#region property control callbacks
		/// <summary>
		/// For SelectedURL it lists each detected URL with its index as the value, or a single
		/// "&lt;None Detected&gt;" item with value 0 when the list is empty. Any other property
		/// gets an empty list, and Enable is returned in every case.
		/// </summary>
		public override UIRuleType GetComboValues(PropertyInfo property, UIStringTable stringTable, out List<ComboItem> values)
		{
			values = new List<ComboItem>();
			switch (property.Name)
			{
				case "SelectedURL":
					values.Clear();
					if (_detectedURLs == null)
						_detectedURLs = DetectedURLs;
					if (_detectedURLs.Count == 0)
						values.Add(new ComboItem("<None Detected>", 0));
					else
					{
						for (int i = 0; i < _detectedURLs.Count; i++)
							values.Add(new ComboItem(_detectedURLs[i], i));
					}
					break;
			}

			return UIRuleType.Enable;
		}
		/// <summary>
		/// Trigger named by the RuleType attributes on DirectConnect and UseAnonymous; it performs
		/// no action here.
		/// </summary>
		public void OnChangeSettings(object value)
		{
		}
		#endregion
		#endregion
	}
}
