using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

using CaldaVan.CommonUtil;
using CaldaVan.DigitalWatchdog.Data;
using CaldaVan.ISTree;
using CaldaVan.UIFramework;
using DWSpectrumServer;

namespace CaldaVan.DigitalWatchdog.Tests
{
	/// <summary>
	/// Auto Detect pressed as the host presses it, against the recorder stand-in on a free loopback
	/// port with a copy of its sample data.
	/// </summary>
	public class AutoDetectTests : IDisposable
	{
		private const string LobbyID = "{5f1d8c2a-0b6e-4d2f-9a41-3c7e10000001}";
		private readonly string _dataFile = Path.GetTempFileName();
		private readonly RecorderServer _server;
		private readonly ISProject _project = new ISProject();
		private readonly ISDigitalWatchdogRTU _rtu;
		private readonly List<string> _errors = new List<string>();
		private readonly List<ProgressArgs> _progress = new List<ProgressArgs>();

		public AutoDetectTests()
		{
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data.json"), _dataFile, true);
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			_server = new RecorderServer("127.0.0.1", port, "admin", "secret", _dataFile);
			_rtu = Host.AddRecorder(_project);
			_rtu.Port = (ushort)port;
		}

		public void Dispose()
		{
			_server.Dispose();
			File.Delete(_dataFile);
		}

		private ButtonData PressAutoDetect(DigitalWatchdogQuickConfig form, bool unsavedChanges = false)
		{
			ButtonData data = new ButtonData { UnsavedChanges = unsavedChanges, Error = message => _errors.Add(message) };
			form.AutoDetect(data);
			return data;
		}

		/// <summary>
		/// The host's progress dialog: it listens to the event the button names, calls the method it
		/// names and waits for 100.
		/// </summary>
		private ProgressArgs Detect(DigitalWatchdogQuickConfig form)
		{
			ButtonData data = PressAutoDetect(form);
			Assert.True(data.HasProgressBar);
			ProgressArgs end = null;
			ManualResetEventSlim done = new ManualResetEventSlim();
			EventHandler<ProgressArgs> handler = (sender, e) =>
			{
				lock (_progress)
				{
					_progress.Add(e);
					if (e.Percent == 100 && end == null)
					{
						end = e;
						done.Set();
					}
				}
			};
			EventInfo progressEvent = form.GetType().GetEvent(data.ProgressEventHandlerName);
			progressEvent.AddEventHandler(form, handler);
			form.GetType().GetMethod(data.ProgressStartMethodName).Invoke(form, new object[] { null });
			Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
			progressEvent.RemoveEventHandler(form, handler);
			return end;
		}

		private void EditData(Action<JObject> edit)
		{
			JObject data = JObject.Parse(File.ReadAllText(_dataFile));
			edit(data);
			File.WriteAllText(_dataFile, data.ToString());
		}

		private static string[] Presets(QuickDigitalWatchdogCamera row)
		{
			return row.Camera.FindNodeByAddress("Presets").Cast<ISGenProtoNode>().Select(x => x.Address + ":" + x.Name).ToArray();
		}

		[Fact]
		public void AutoDetect_RefusesUnsavedChangesAndARecorderWithNoAddressOrUsername()
		{
			DigitalWatchdogQuickConfig form = Host.OpenQuickConfig(_rtu);
			Assert.False(PressAutoDetect(form, true).HasProgressBar);
			_rtu.Username = "";
			Assert.False(PressAutoDetect(form).HasProgressBar);
			_rtu.IPAddress = null;
			Assert.False(PressAutoDetect(form).HasProgressBar);

			Assert.Equal(new[] { "You must save changes before performing this action.", "This panel does not have a username.",
				"This panel does not have an address." }, _errors);
		}

		[Fact]
		public void Detection_FillsTheVersionAndARowForEachValidCameraWithItsPresets()
		{
			DigitalWatchdogQuickConfig form = Host.OpenQuickConfig(_rtu);
			ProgressArgs end = Detect(form);

			Assert.Equal("Auto detection complete.", end.Text);
			Assert.Empty(_errors);
			Assert.Equal("4.2.0.32842", form.FirmwareVersion);
			Assert.Equal(new[] { "Lobby PTZ", "Yard", "Parking" }, form.Cameras.Select(x => x.Name));
			QuickDigitalWatchdogCamera lobby = form.Cameras[0];
			Assert.True(lobby.NewCamera);
			Assert.Equal("00-1A-2B-3C-4D-01", lobby.CameraID);
			Assert.True(lobby.PTZEnabled);
			Assert.False(form.Cameras[1].PTZEnabled);
			Assert.Equal(new[] { "rtsp://127.0.0.1:8554/lobby/primary", "rtsp://127.0.0.1:8554/lobby/secondary" }, lobby.DetectedURLs);
			Assert.Equal(new[] { "1:Front door", "2:Reception", "3:Elevators" }, Presets(lobby));
			Assert.Empty(Presets(form.Cameras[1]));
		}

		[Fact]
		public void SecondDetection_UpdatesThePresetsAndDropsCamerasGoneFromTheRecorder()
		{
			ISDigitalWatchdogCamera yard = Host.AddCamera(_rtu, "Yard", "00-1A-2B-3C-4D-02");
			ISDigitalWatchdogCamera parking = Host.AddCamera(_rtu, "Parking", "00-1A-2B-3C-4D-03");
			ISObject action = new ISObject();
			action.References.Add(parking);
			_project.AddChild(_project, action);
			DigitalWatchdogQuickConfig form = Host.OpenQuickConfig(_rtu);
			Detect(form);
			Assert.Equal(new[] { "Yard", "Parking", "Lobby PTZ" }, form.Cameras.Select(x => x.Name));

			EditData(data =>
			{
				data["cameras"] = new JArray(data["cameras"].Where(x => (string)x["name"] == "Lobby PTZ"));
				data["presets"][LobbyID] = JArray.Parse("[{\"id\":\"1\",\"name\":\"Main entrance\"},{\"id\":\"3\",\"name\":\"Elevators\"}]");
			});
			Detect(form);

			// Yard is referenced by nothing and goes; Parking is referenced and stays.
			Assert.Equal(new[] { "Parking", "Lobby PTZ" }, form.Cameras.Select(x => x.Name));
			Assert.Equal(new[] { "1:Main entrance", "3:Elevators" }, Presets(form.Cameras[1]));
			Assert.True(form.Cameras[1].Camera.PTZPresetsChanged);
		}

		[Fact]
		public void WrongPassword_IsReportedThroughTheButton_AndDropsNoStoredCamera()
		{
			Host.AddCamera(_rtu, "Yard", "00-1A-2B-3C-4D-02");
			_rtu.Password = "wrong";
			DigitalWatchdogQuickConfig form = Host.OpenQuickConfig(_rtu);
			Detect(form);

			Assert.Equal(new[] { "Invalid username and/or password." }, _errors);
			Assert.Equal(new[] { "Yard" }, form.Cameras.Select(x => x.Name));
			List<object> deletes = new List<object>();
			form.OnOK(new List<object>(), new List<object>(), deletes);
			Assert.Empty(deletes);
		}
	}
}
