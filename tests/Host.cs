using System;
using Xunit;

using CaldaVan.DigitalWatchdog.Data;
using CaldaVan.ISTree;

// One WinForms display and one shared HTTP client in the driver: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CaldaVan.DigitalWatchdog.Tests
{
	/// <summary>
	/// The host's part: a project holding the driver, and recorders and cameras added to it as the
	/// host adds them.
	/// </summary>
	internal static class Host
	{
		public static ISDigitalWatchdogRTU AddRecorder(ISProject project)
		{
			ISDigitalWatchdogDriver driver = new ISDigitalWatchdogDriver();
			project.AddChild(project, driver);
			ISRTU rtuType = (ISRTU)Activator.CreateInstance(driver.GetType().Assembly.GetType(driver.GetRTUName()));
			ISDigitalWatchdogRTU rtu = (ISDigitalWatchdogRTU)rtuType.CreateRTU("Digital Watchdog", "DW Spectrum NVR", project, driver);
			project.AddChild(driver, rtu);
			rtu.IPAddress = "127.0.0.1";
			rtu.Username = "admin";
			rtu.Password = "secret";
			return rtu;
		}

		/// <param name="presets">Pairs of preset id and name.</param>
		public static ISDigitalWatchdogCamera AddCamera(ISDigitalWatchdogRTU rtu, string name, string cameraID, params string[] presets)
		{
			ISDigitalWatchdogCamera camera = ISDigitalWatchdogCamera.CreateCamera();
			camera.Name = name;
			camera.CameraID = cameraID;
			for (int i = 0; i < presets.Length; i += 2)
			{
				ISGenProtoNode preset = new ISGenProtoNode();
				preset.NodeType = GenProtoNodeType.Preset;
				preset.Address = presets[i];
				preset.Name = presets[i + 1];
				camera.FindNodeByAddress("Presets").Add(preset);
			}
			rtu.Project.AddChild(rtu.Cameras, camera);
			return camera;
		}

		public static DigitalWatchdogQuickConfig OpenQuickConfig(ISDigitalWatchdogRTU rtu)
		{
			Type formType = rtu.GetType().Assembly.GetType(rtu.GetQuickConfigName);
			DigitalWatchdogQuickConfig form = (DigitalWatchdogQuickConfig)Activator.CreateInstance(formType, rtu);
			form.Load();
			return form;
		}
	}
}
