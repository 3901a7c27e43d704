using System.Collections.Generic;
using System.Linq;
using Xunit;

using CaldaVan.DigitalWatchdog.Data;
using CaldaVan.ISTree;

namespace CaldaVan.DigitalWatchdog.Tests
{
	public class QuickConfigTests
	{
		private readonly ISProject _project = new ISProject();
		private readonly List<object> _changes = new List<object>();
		private readonly List<object> _adds = new List<object>();
		private readonly List<object> _deletes = new List<object>();

		[Fact]
		public void OnOK_GivesTheEditedRecorderAndCameraAsChanges()
		{
			ISDigitalWatchdogRTU rtu = Host.AddRecorder(_project);
			ISDigitalWatchdogCamera lobby = Host.AddCamera(rtu, "Lobby", "AA-BB-CC-DD-EE-01", "1", "Door");
			Host.AddCamera(rtu, "Yard", "AA-BB-CC-DD-EE-02");
			DigitalWatchdogQuickConfig form = Host.OpenQuickConfig(rtu);
			Assert.Equal(new[] { "Lobby", "Yard" }, form.Cameras.Select(x => x.Name));
			Assert.Equal("Door", form.Cameras[0].Camera.FindNodeByAddress("Presets").FindNodeByAddress("1").Name);

			form.IPAddress = "127.0.0.2";
			form.OnCameraSelectionChange(-1, 0);
			form.DirectConnect = true;
			form.CustomURL = "rtsp://127.0.0.1:8554/lobby";
			// The edits go into the lobby row as the yard row is shown.
			form.OnCameraSelectionChange(0, 1);
			Assert.False(form.DirectConnect);
			form.OnOK(_changes, _adds, _deletes);

			Assert.Empty(_adds);
			Assert.Empty(_deletes);
			Assert.Equal(2, _changes.Count);
			ISDigitalWatchdogRTU changedRTU = Assert.IsType<ISDigitalWatchdogRTU>(_changes[0]);
			Assert.Equal(rtu.ID, changedRTU.ID);
			Assert.Equal("127.0.0.2", changedRTU.IPAddress);
			Assert.Equal("127.0.0.1", rtu.IPAddress);
			ISDigitalWatchdogCamera changedCamera = Assert.IsType<ISDigitalWatchdogCamera>(_changes[1]);
			Assert.Equal(lobby.ID, changedCamera.ID);
			Assert.True(changedCamera.DirectConnect);
			Assert.Equal("rtsp://127.0.0.1:8554/lobby", changedCamera.CustomURL);
			Assert.False(lobby.DirectConnect);
		}

		[Fact]
		public void OnOK_SavesAFirmwareVersionEditedAlone()
		{
			ISDigitalWatchdogRTU rtu = Host.AddRecorder(_project);
			DigitalWatchdogQuickConfig form = Host.OpenQuickConfig(rtu);
			form.FirmwareVersion = "4.2.0.32842";
			form.OnOK(_changes, _adds, _deletes);

			Assert.Equal("4.2.0.32842", Assert.IsType<ISDigitalWatchdogRTU>(Assert.Single(_changes)).FirmwareVersion);
		}

		[Fact]
		public void OnOK_DeletesRemovedCamerasThatNothingReferences_AndAddsNewRows()
		{
			ISDigitalWatchdogRTU rtu = Host.AddRecorder(_project);
			ISDigitalWatchdogCamera unused = Host.AddCamera(rtu, "Unused", "AA-BB-CC-DD-EE-01");
			ISDigitalWatchdogCamera referenced = Host.AddCamera(rtu, "Referenced", "AA-BB-CC-DD-EE-02");
			ISDigitalWatchdogCamera presetReferenced = Host.AddCamera(rtu, "Preset referenced", "AA-BB-CC-DD-EE-03", "1", "Gate");
			ISObject action = new ISObject();
			action.References.Add(referenced);
			action.References.Add(presetReferenced.FindNodeByAddress("Presets").FindNodeByAddress("1"));
			_project.AddChild(_project, action);
			DigitalWatchdogQuickConfig form = Host.OpenQuickConfig(rtu);

			form.Cameras.Clear();
			form.Cameras.Add(new QuickDigitalWatchdogCamera());
			form.OnOK(_changes, _adds, _deletes);

			Assert.Same(unused, Assert.Single(_deletes));
			ISDigitalWatchdogCamera added = Assert.IsType<ISDigitalWatchdogCamera>(Assert.Single(_adds));
			Assert.Same(rtu.Cameras, added.Parent);
			Assert.Equal("New Digital Watchdog Camera", added.Name);
		}
	}
}
