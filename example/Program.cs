// The start: an example host. It does the host program's part, and no more, with the driver's
// real classes: it adds a recorder, auto-detects its cameras through the quick configuration, and
// shows the first camera added live.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

using CaldaVan.CommonUtil;
using CaldaVan.DigitalWatchdog.Data;
using CaldaVan.ISTree;
using CaldaVan.UIFramework;
using CaldaVan.VideoCommon;

namespace CaldaVan.DigitalWatchdog.Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			// Exactly four arguments are taken; any other count prints the usage and exits with
			// code 1 before anything is made.
			if (args.Length != 4)
			{
				Console.Error.WriteLine("usage: DigitalWatchdog.Example.exe <address> <port> <username> <password>");
				return 1;
			}

			#region add a recorder
			ISDigitalWatchdogDriver driver = new ISDigitalWatchdogDriver();
			Console.WriteLine("Driver: " + driver.GetDisplayName());
			ISProject project = new ISProject();
			project.AddChild(project, driver);
			// The instance made from the type named by GetRTUName serves only as a factory, and
			// CreateRTU below makes the recorder that is actually used.
			ISRTU rtuType = (ISRTU)Activator.CreateInstance(driver.GetType().Assembly.GetType(driver.GetRTUName()));
			ISDigitalWatchdogRTU rtu = (ISDigitalWatchdogRTU)rtuType.CreateRTU("Digital Watchdog", "DW Spectrum NVR", project, driver);
			project.AddChild(driver, rtu);
			rtu.IPAddress = args[0];
			// ushort.Parse throws for a port that is not a number or is outside 0 to 65535, so
			// "70000" ends the program with an exception.
			rtu.Port = ushort.Parse(args[1]);
			rtu.Username = args[2];
			rtu.Password = args[3];
			Console.WriteLine("Recorder: " + rtu);
			#endregion

			#region press Auto Detect on the quick configuration
			// The form type is looked up by the name the recorder gives and built with the
			// recorder as its one constructor argument; Load runs before AutoDetect, as when a
			// host opens the form.
			DigitalWatchdogQuickConfig form = (DigitalWatchdogQuickConfig)Activator.CreateInstance(rtu.GetType().Assembly.GetType(rtu.GetQuickConfigName), rtu);
			form.Load();
			bool failed = false;
			// An error reported here sets failed, so the run goes on but exits with code 1.
			ButtonData data = new ButtonData { Error = message => { failed = true; Console.WriteLine("Error: " + message); } };
			form.AutoDetect(data);
			// With a progress bar the detection is left to the host, which subscribes to the event
			// named in data and calls the named start method, both by reflection.
			if (data.HasProgressBar)
			{
				Console.WriteLine(data.ProgressBarTitle + "...");
				ManualResetEventSlim done = new ManualResetEventSlim();
				EventHandler<ProgressArgs> progress = (sender, e) =>
				{
					if (e.Percent == 100 && !done.IsSet)
					{
						Console.WriteLine("Progress 100: " + e.Text);
						done.Set();
					}
				};
				// The handler is attached before the start method is invoked, so a 100 percent
				// report raised during that call is not missed.
				form.GetType().GetEvent(data.ProgressEventHandlerName).AddEventHandler(form, progress);
				form.GetType().GetMethod(data.ProgressStartMethodName).Invoke(form, new object[] { null });
				// Main blocks for at most 60 seconds; if no 100 percent report comes, it exits
				// with code 1.
				if (!done.Wait(TimeSpan.FromSeconds(60)))
				{
					Console.WriteLine("Error: auto detection did not finish.");
					return 1;
				}
			}
			#endregion

			#region show what was detected, then OK
			Console.WriteLine("Firmware version: " + form.FirmwareVersion);
			foreach (QuickDigitalWatchdogCamera row in form.Cameras)
			{
				Console.WriteLine("Camera: " + row.Name + ", ID " + row.CameraID + ", PTZ " + row.PTZEnabled);
				foreach (string url in row.DetectedURLs ?? new List<string>())
					Console.WriteLine("  URL: " + url);
				foreach (ISGenProtoNode preset in row.Camera.FindNodeByAddress("Presets"))
					Console.WriteLine("  Preset " + preset.Address + ": " + preset.Name);
			}

			// OnOK fills these three lists; a host would apply them to the project, and this
			// example only prints them.
			List<object> changes = new List<object>(), adds = new List<object>(), deletes = new List<object>();
			form.OnOK(changes, adds, deletes);
			Console.WriteLine("OnOK: " + changes.Count + " changes, " + adds.Count + " adds, " + deletes.Count + " deletes");
			foreach (ISObject change in changes)
				Console.WriteLine("  change: " + change.GetType().Name + " " + change.Name);
			foreach (ISObject add in adds)
				Console.WriteLine("  add: " + add.GetType().Name + " " + add.Name);
			foreach (ISObject delete in deletes)
				Console.WriteLine("  delete: " + delete.GetType().Name + " " + delete.Name);
			#endregion

			#region live view of the first camera added
			ISDigitalWatchdogCamera camera = adds.Count > 0 ? adds[0] as ISDigitalWatchdogCamera : null;
			if (camera == null)
			{
				Console.WriteLine("No camera was added.");
				return failed ? 1 : 0;
			}
			Assembly driverAssembly = Assembly.LoadFrom(form.DriverDllPath);
			// The camera driver type is taken from the assembly at the form's DriverDllPath and
			// built with one null constructor argument.
			ISCameraBase view = (ISCameraBase)Activator.CreateInstance(driverAssembly.GetType(driver.GetCameraImplementationName()), new object[] { null });
			view.Camera = camera;
			// The handlers go on before Init and Connect, so the status and streaming reports
			// these raise are printed.
			view.VideoStatus += (sender, e) => Console.WriteLine("  status: " + e.Text);
			view.Streaming += (sender, e) => Console.WriteLine("  streaming");
			Console.WriteLine("Live view of " + camera.Name + ":");
			view.Init();
			Console.WriteLine("  connected: " + view.Connect(null));
			view.Disconnect();
			#endregion

			return failed ? 1 : 0;
		}
	}
}
