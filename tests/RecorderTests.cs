using System.Collections.Generic;
using Xunit;

using CaldaVan.DigitalWatchdog.Data;
using CaldaVan.ISTree;

namespace CaldaVan.DigitalWatchdog.Tests
{
	public class RecorderTests
	{
		[Fact]
		public void CreateRTU_BuildsTheHoldersForTheSpectrumRecorderOnly()
		{
			ISProject project = new ISProject();
			ISDigitalWatchdogRTU rtu = Host.AddRecorder(project);

			Assert.IsType<ISPlaceholder>(rtu.Cameras);
			Assert.Equal("ISVideoRTU", rtu.PlaceholderImageKey((ISPlaceholder)rtu.Cameras));
			ISGenProtoNode alarm = Assert.IsType<ISGenProtoNode>(Assert.Single(rtu.Alarms));
			Assert.Equal("Panel Status", alarm.Address);
			Assert.Equal(GenProtoNodeType.GenProtoNodeType_AlarmStatus, alarm.NodeType);
			Assert.Equal("ISIOPoint_alarm", rtu.IOPointImageKey(alarm));
			Assert.Null(rtu.CreateRTU("Digital Watchdog", "Other NVR", project));
			Assert.Null(rtu.CreateRTU("Other", "DW Spectrum NVR", project));

			// A camera the host adds under the recorder has its Presets node.
			ISDigitalWatchdogCamera child = Assert.IsType<ISDigitalWatchdogCamera>(rtu.CreateChild());
			Assert.NotNull(child.FindNodeByAddress("Presets"));

			Host.AddCamera(rtu, "Lobby", "AA-BB-CC-DD-EE-01");
			Assert.Equal("IPAddress:127.0.0.1,Port:7001,Protocol:Rtsp,Username:admin,Password:**********,Cameras:1", rtu.ToString());
		}

		[Fact]
		public void UpgradeNecessaryCheck_MovesTheChildrenOfAnOldRecorderIntoNewHolders()
		{
			ISProject project = new ISProject();
			ISDigitalWatchdogRTU rtu = new ISDigitalWatchdogRTU();
			ISGenProtoNode oldCameras = new ISGenProtoNode();
			ISDigitalWatchdogCamera camera = ISDigitalWatchdogCamera.CreateCamera();
			oldCameras.Add(camera);
			ISGenProtoNode oldAlarms = new ISGenProtoNode();
			ISGenProtoNode alarm = new ISGenProtoNode();
			oldAlarms.Add(alarm);
			rtu.Add(oldCameras);
			rtu.Add(oldAlarms);
			project.AddChild(project, rtu);

			rtu.UpgradeNecessaryCheck();

			Assert.Equal(2, rtu.Count);
			Assert.IsType<ISPlaceholder>(rtu.Cameras);
			Assert.Same(camera, Assert.Single(rtu.Cameras));
			Assert.Same(rtu, camera.RTUParent);
			Assert.IsType<ISPlaceholder>(rtu.Alarms);
			Assert.Same(alarm, Assert.Single(rtu.Alarms));

			// A recorder already upgraded is left as it is.
			List<ISObject> children = new List<ISObject>(rtu.Children);
			rtu.UpgradeNecessaryCheck();
			Assert.Equal(children, rtu.Children);
		}
	}
}
