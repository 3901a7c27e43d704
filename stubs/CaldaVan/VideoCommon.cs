// Stand-in for the host program's CaldaVan.VideoCommon: the base of a camera driver, bound by the
// host to the camera node it shows.
using System;
using System.Drawing;
using System.Windows.Forms;

using CaldaVan.CommonUtil;
using CaldaVan.ISTree;

namespace CaldaVan.VideoCommon
{
	public class VideoStatusArgs : EventArgs
	{
		public VideoStatusArgs(string text)
		{
			Text = text;
		}

		public string Text { get; private set; }
	}

	public abstract class ISCameraBase
	{
		#region constructors
		protected ISCameraBase(LoggerBase logger)
		{
			Logger = logger ?? new LoggerBase(null, null, false);
		}
		#endregion

		#region events
		public event EventHandler<VideoStatusArgs> VideoStatus;
		public event EventHandler<VideoStatusArgs> VideoSetupInfo;
		public event EventHandler Streaming;
		#endregion

		#region properties
		public LoggerBase Logger { get; private set; }
		/// <summary>
		/// The camera node the host binds this driver to.
		/// </summary>
		public ISObject Camera { get; set; }
		public string CameraName { get { return Camera == null ? null : Camera.Name; } }
		public object Parent { get; set; }
		public bool IsConnected { get; protected set; }
		public bool InPlaybackMode { get; protected set; }
		public bool IsRecording { get; protected set; }
		public virtual bool IsPTZSupported { get { return false; } }
		public abstract Control VideoViewerWinForms { get; set; }
		#endregion

		#region methods
		/// <summary>
		/// A setting of the bound camera as text: its public property of that name, else the value
		/// stored under that name; null when it has neither.
		/// </summary>
		public string CameraProperty(string name)
		{
			if (Camera == null)
				return null;
			System.Reflection.PropertyInfo property = Camera.GetType().GetProperty(name);
			if (property != null)
			{
				object value = property.GetValue(Camera);
				return value == null ? null : value.ToString();
			}
			object stored;
			return Camera._properties.TryGetValue(name, out stored) && stored != null ? stored.ToString() : null;
		}

		public virtual void Init()
		{
		}
		public abstract bool Connect(object parent);
		public virtual void Disconnect()
		{
		}
		public virtual void ChangeLocation(Point point)
		{
		}
		public virtual void ChangeSize(Size size)
		{
		}

		protected void OnVideoStatus(object sender, VideoStatusArgs e)
		{
			if (VideoStatus != null)
				VideoStatus(sender, e);
		}
		protected void OnVideoSetupInfo(object sender, VideoStatusArgs e)
		{
			if (VideoSetupInfo != null)
				VideoSetupInfo(sender, e);
		}
		protected void OnStreaming(object sender, EventArgs e)
		{
			if (Streaming != null)
				Streaming(sender, e);
		}
		#endregion
	}
}
