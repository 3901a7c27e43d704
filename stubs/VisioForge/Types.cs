// Stand-in for the VisioForge SDK's settings and event types, with the values the driver uses.
using System;
using System.Drawing;

namespace VisioForge.Types
{
	/// <summary>
	/// Each enum here holds only the members the driver uses, where the SDK's enums list many more,
	/// such as other barcode types and renderers.
	/// </summary>
	public enum VFBarcodeType { Auto }
	public enum DecklinkInput { Auto }
	public enum DecklinkCaptureTimecodeSource { None }
	public enum VFDVVideoResolution { Full }
	public enum VFVideoCaptureMode { VideoPreview, IPPreview }
	public enum VFNetworkStreamingFormat { WMV }
	public enum VFPIPMode { Off }
	public enum VFPIPResizeQuality { RQ_NN }
	public enum VFSeparateCaptureMode { Normal }
	public enum VFTVTunerMode { Default }
	public enum VFTVTunerVideoFormat { PAL_D }
	public enum VFRotateMode { RotateNone }
	public enum EVRDeinterlaceMode { Auto }
	public enum VFVideoRendererStretchMode { Letterbox }
	public enum VFVideoRenderer { VideoRenderer, VMR9, EVR }
	public enum VFVideoRendererInternal { VideoRenderer }
	public enum DebugLevel { Debug, Error, Warning }

	public class VideoRendererSettingsWinForms
	{
		public bool Aspect_Ratio_Override { get; set; }
		public int Aspect_Ratio_X { get; set; }
		public int Aspect_Ratio_Y { get; set; }
		public Color BackgroundColor { get; set; }
		public EVRDeinterlaceMode Deinterlace_EVR_Mode { get; set; }
		public object Deinterlace_VMR9_Mode { get; set; }
		public bool Deinterlace_VMR9_UseDefault { get; set; }
		public bool Flip_Horizontal { get; set; }
		public bool Flip_Vertical { get; set; }
		public int RotationAngle { get; set; }
		public VFVideoRendererStretchMode StretchMode { get; set; }
		public VFVideoRenderer Video_Renderer { get; set; }
		public VFVideoRendererInternal VideoRendererInternal { get; set; }
		public int Zoom_Ratio { get; set; }
		public int Zoom_ShiftX { get; set; }
		public int Zoom_ShiftY { get; set; }
	}

	public class ErrorsEventArgs : EventArgs
	{
		public ErrorsEventArgs(DebugLevel level, string message)
		{
			Level = level;
			Message = message;
		}

		public DebugLevel Level { get; private set; }
		public string Message { get; private set; }
	}

	public class LicenseEventArgs : EventArgs
	{
		public LicenseEventArgs(string message)
		{
			Message = message;
		}

		public string Message { get; private set; }
	}
}

namespace VisioForge.Types.Sources
{
	public enum VFIPSource { RTSP_Live555 }

	public class IPCameraSourceSettings
	{
		public string URL { get; set; }
		public VFIPSource Type { get; set; }
		public bool AudioCapture { get; set; }
		public string Login { get; set; }
		public string Password { get; set; }
	}
}

namespace VisioForge.Types.OutputFormat
{
	public interface IOutputFormat
	{
	}
}
