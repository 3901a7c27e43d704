using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

using CaldaVan.DigitalWatchdog.Data;
using CaldaVan.DigitalWatchdog.Driver;
using CaldaVan.ISTree;
using CaldaVan.WinForms.VideoView;
using VisioForge.Controls.UI.WinForms;
using ProtocolType = CaldaVan.DigitalWatchdog.Data.ProtocolType;

namespace CaldaVan.DigitalWatchdog.Tests
{
	public class LiveViewTests
	{
		private readonly ISDigitalWatchdogRTU _rtu = Host.AddRecorder(new ISProject());
		private readonly ISDigitalWatchdogCamera _node;
		private readonly DigitalWatchdogCamera _camera = new DigitalWatchdogCamera();
		private readonly List<string> _statuses = new List<string>();

		public LiveViewTests()
		{
			_node = Host.AddCamera(_rtu, "Lobby", "AA-BB-CC-DD-EE-01");
			_camera.Camera = _node;
			_camera.VideoStatus += (sender, e) => _statuses.Add(e.Text);
		}

		private string Play()
		{
			Assert.True(_camera.Connect(null));
			return ((VideoCapture)_camera.VideoViewerWinForms).PlayingURL;
		}

		[Fact]
		public void Connect_PlaysTheCameraThroughTheRecorder()
		{
			Assert.Equal("rtsp://admin:secret@127.0.0.1:7001/AA-BB-CC-DD-EE-01", Play());
			_rtu.Protocol = ProtocolType.Http;
			Assert.Equal("http://admin:secret@127.0.0.1:7001/media/AA-BB-CC-DD-EE-01.webm", Play());
		}

		[Fact]
		public void ConnectDirectly_PutsTheCameraLoginIntoTheSelectedURL()
		{
			_node.DirectConnect = true;
			_node.UseAnonymous = false;
			_node.DetectedURLs = new List<string> { "rtsp://127.0.0.1:8554/s0", "rtsp://127.0.0.1:8554/s1" };
			_node.SelectedURL = 1;
			_node.Username = "viewer";
			_node.Password = "pw";
			Assert.Equal("rtsp://viewer:pw@127.0.0.1:8554/s1", Play());

			// A camera with no login of its own takes the recorder's.
			_node.Username = "";
			_node.Password = "";
			Assert.Equal("rtsp://admin:secret@127.0.0.1:8554/s1", Play());

			_node.UseAnonymous = true;
			Assert.Equal("rtsp://127.0.0.1:8554/s1", Play());

			_node.UseAnonymous = false;
			_node.CustomURL = "rtsp://user:p@127.0.0.1:8554/custom";
			Assert.Equal("rtsp://user:p@127.0.0.1:8554/custom", Play());
		}

		[Fact]
		public void Disconnect_ReportsDisconnectedOnce_AndACameraWithNoNameDoesNotConnect()
		{
			Play();
			_camera.Disconnect();
			_camera.Disconnect();
			Assert.Equal(new[] { "Connecting to Lobby", "Disconnected" }, _statuses);
			Assert.Null(((VideoCapture)_camera.VideoViewerWinForms).PlayingURL);

			_node.Name = "";
			Assert.False(_camera.Connect(null));
			Assert.Equal(2, _statuses.Count);
		}

		[Fact]
		public void HoverOverTheVideo_IsPassedOnToTheHostView()
		{
			VideoControl view = new VideoControl();
			bool hovered = false;
			view.MouseHover += (sender, e) => hovered = true;
			Assert.True(_camera.Connect(view));

			typeof(Control).GetMethod("OnMouseHover", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(_camera.VideoViewerWinForms, new object[] { EventArgs.Empty });
			Assert.True(hovered);
		}
	}
}
