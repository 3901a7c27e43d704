/*
 * Flat, editable copy of one camera's settings for the quick-config tab. Load copies values from
 * Camera, Unload writes them back to the camera passed in, and Changed compares the two. Only
 * Name, CameraID and PTZEnabled carry UI attributes; the other fields are carried along so Unload
 * can write them back.
 */
using System.Collections.Generic;

using CaldaVan.CommonUtil;
using CaldaVan.ISTree;
using CaldaVan.UIFramework;

namespace CaldaVan.DigitalWatchdog.Data
{
	[Layout(LayoutType.Tab)]
	public class QuickDigitalWatchdogCamera
	{
		#region constructors
		/// <summary>
		/// Creates a fresh camera with its Presets child but does not call Load. Only Name,
		/// CameraID and NewCamera are set; the other fields keep their type defaults.
		/// </summary>
		public QuickDigitalWatchdogCamera()
		{
			Name = "New Digital Watchdog Camera";
			CameraID = "00-00-00-00-00-00";
			NewCamera = true;
			Camera = ISDigitalWatchdogCamera.CreateCamera();
		}
		public QuickDigitalWatchdogCamera(ISDigitalWatchdogCamera camera, bool newCamera = true)
		{
			Camera = camera;
			NewCamera = newCamera;
			Load();
		}
		#endregion

		#region properties
		public ISDigitalWatchdogCamera Camera { get; set; }
		public bool NewCamera { get; set; }

		public bool Changed
		{
			get
			{
				// With no camera this always reports a change. With a camera, a set
				// PTZPresetsChanged or DetectedURLsChanged flag reports a change even when every
				// field matches.
				if (Camera != null)
				{
					if (Name != Camera.Name ||
						CameraID != Camera.CameraID ||
						PTZEnabled != Camera.PTZEnabled ||
						Camera.PTZPresetsChanged ||
						DirectConnect != Camera.DirectConnect ||
						CustomURL != Camera.CustomURL ||
						SelectedURL != Camera.SelectedURL ||
						Camera.DetectedURLsChanged ||
						UseAnonymous != Camera.UseAnonymous ||
						Username != Camera.Username ||
						Password != Camera.Password)
						return true;
					return false;
				}
				return true;
			}
		}

		[ControlType(UIControlType.Text, Label = "Name", LabelID = "DIGITALWATCHDOGQUICKNAME")]
		[RuleType(UIRuleType.QuickConfigGroup, IntValue = 0)]
		[RuleType(UIRuleType.QuickConfigOrder, IntValue = 215)]
		public string Name { get; set; }
		[ControlType(UIControlType.Text, Label = "Camera ID", LabelID = "DIGITALWATCHDOGQUICKCAMERAID")]
		[RuleType(UIRuleType.QuickConfigGroup, IntValue = 1)]
		[RuleType(UIRuleType.QuickConfigOrder, IntValue = 230)]
		public string CameraID { get; set; }
		[ControlType(UIControlType.Check, Label = "PTZ Enabled", LabelID = "DIGITALWATCHDOGQUICKPTZENABLED")]
		[RuleType(UIRuleType.QuickConfigGroup, IntValue = 2)]
		[RuleType(UIRuleType.QuickConfigOrder, IntValue = 95)]
		public bool PTZEnabled { get; set; }
		public bool DirectConnect { get; set; }
		public List<string> DetectedURLs { get; set; }
		public int SelectedURL { get; set; }
		public string CustomURL { get; set; }
		public bool UseAnonymous { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
		#endregion

		#region methods
		public void Load()
		{
			if (Camera != null)
			{
				Name = Camera.Name;
				CameraID = Camera.CameraID;
				PTZEnabled = Camera.PTZEnabled;
				DirectConnect = Camera.DirectConnect;
				SelectedURL = Camera.SelectedURL;
				UseAnonymous = Camera.UseAnonymous;
				Username = Camera.Username;
				Password = Camera.Password;
				// Takes the same list object the camera caches, so edits to it show in the camera
				// before Unload is called.
				DetectedURLs = Camera.DetectedURLs;
				CustomURL = Camera.CustomURL;
			}
		}
		/// <summary>
		/// DetectedURLs is written last through the camera's setter, which rewrites the numbered
		/// entries. A null list leaves the stored entries untouched.
		/// </summary>
		public void Unload(ISDigitalWatchdogCamera camera)
		{
			if (camera != null)
			{
				camera.Name = Name;
				camera.CameraID = CameraID;
				camera.PTZEnabled = PTZEnabled;
				camera.DirectConnect = DirectConnect;
				camera.SelectedURL = SelectedURL;
				camera.UseAnonymous = UseAnonymous;
				camera.Username = Username;
				camera.Password = Password;
				camera.CustomURL = CustomURL;
				camera.DetectedURLs = DetectedURLs;
			}
		}
		#endregion
	}
}
