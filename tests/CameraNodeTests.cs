using System.Collections.Generic;
using System.Linq;
using Xunit;

using CaldaVan.DigitalWatchdog.Data;
using CaldaVan.ISTree;
using CaldaVan.UIFramework;

namespace CaldaVan.DigitalWatchdog.Tests
{
	public class CameraNodeTests
	{
		private static List<ComboItem> SelectedURLCombo(ISDigitalWatchdogCamera camera)
		{
			List<ComboItem> values;
			camera.GetComboValues(typeof(ISDigitalWatchdogCamera).GetProperty("SelectedURL"), new UIStringTable(), out values);
			return values;
		}

		[Fact]
		public void CameraNode_StoresDetectedURLsAndReadsTheServerFromItsRecorder()
		{
			ISDigitalWatchdogRTU rtu = Host.AddRecorder(new ISProject());
			rtu.Port = 7443;
			rtu.Protocol = ProtocolType.Http;
			ISDigitalWatchdogCamera camera = Host.AddCamera(rtu, "Lobby", "AA-BB-CC-DD-EE-01");
			Assert.Equal("127.0.0.1:7443 admin secret Http",
				camera.ServerIPAddress + ":" + camera.ServerPort + " " + camera.ServerUsername + " " + camera.ServerPassword + " " + camera.ServerProtocol);

			ComboItem none = Assert.Single(SelectedURLCombo(camera));
			Assert.Equal("<None Detected>", none.Text);
			Assert.Equal(0, none.Value);

			camera.DetectedURLs = new List<string> { "rtsp://127.0.0.1:8554/s0", "rtsp://127.0.0.1:8554/s1" };
			Assert.Equal("rtsp://127.0.0.1:8554/s1", camera.GetPropertyValue("DetectedURL1", null));

			// A copy made from the stored properties reads the list back.
			ISDigitalWatchdogCamera stored = (ISDigitalWatchdogCamera)rtu.Project.Clone(camera, true);
			Assert.Equal(camera.DetectedURLs, stored.DetectedURLs);
			Assert.Equal(new[] { "rtsp://127.0.0.1:8554/s0", "rtsp://127.0.0.1:8554/s1" }, SelectedURLCombo(stored).Select(x => x.Text));
			Assert.Equal(new object[] { 0, 1 }, SelectedURLCombo(stored).Select(x => x.Value));

			// A shorter list leaves none of the longer one's URLs stored.
			camera.DetectedURLs = new List<string> { "rtsp://127.0.0.1:8554/s2" };
			Assert.Equal(new[] { "rtsp://127.0.0.1:8554/s2" }, ((ISDigitalWatchdogCamera)rtu.Project.Clone(camera, true)).DetectedURLs);
			camera.DetectedURLs = new List<string>();
			Assert.Empty(((ISDigitalWatchdogCamera)rtu.Project.Clone(camera, true)).DetectedURLs);
			Assert.Null(camera.GetPropertyValue("DetectedURL1", null));
		}
	}
}
