// Stand-in for the VisioForge video-capture SDK's WinForms control, which needs Windows and is
// not served by any package registry here. It takes the settings the driver gives it and
// remembers the source it is started on; no video is decoded. It accepts no licence key: every
// Start raises OnLicenseRequired, as an unlicensed SDK does, and plays on.
using System;
using System.Windows.Forms;

using VisioForge.Types;
using VisioForge.Types.OutputFormat;
using VisioForge.Types.Sources;

namespace VisioForge.Controls.UI.WinForms
{
	public class VideoCapture : Control
	{
		#region events
		public event EventHandler<ErrorsEventArgs> OnError;
		public event EventHandler<LicenseEventArgs> OnLicenseRequired;
		#endregion

		#region properties
		public IPCameraSourceSettings IP_Camera_Source { get; set; }
		public VideoRendererSettingsWinForms Video_Renderer { get; set; }
		public IOutputFormat Output_Format { get; set; }
		public VFVideoCaptureMode Mode { get; set; }
		public string Debug_Dir { get; set; }
		public bool Debug_Mode { get; set; }
		public bool Video_Sample_Grabber_Enabled { get; set; }
		public bool Additional_Audio_CaptureDevice_MixChannels { get; set; }
		public string Audio_CaptureDevice { get; set; }
		public int Audio_CaptureDevice_CustomLatency { get; set; }
		public string Audio_CaptureDevice_Format { get; set; }
		public bool Audio_CaptureDevice_Format_UseBest { get; set; }
		public string Audio_CaptureDevice_Line { get; set; }
		public object Audio_CaptureDevice_MasterDevice { get; set; }
		public object Audio_CaptureDevice_MasterDevice_Format { get; set; }
		public object Audio_CaptureDevice_Path { get; set; }
		public object Audio_CaptureSourceFilter { get; set; }
		public object Audio_Channel_Mapper { get; set; }
		public object Audio_Decoder { get; set; }
		public bool Audio_Effects_Enabled { get; set; }
		public bool Audio_Effects_UseLegacyEffects { get; set; }
		public bool Audio_Enhancer_Enabled { get; set; }
		public string Audio_OutputDevice { get; set; }
		public object Audio_PCM_Converter { get; set; }
		public bool Audio_PlayAudio { get; set; }
		public bool Audio_RecordAudio { get; set; }
		public bool Audio_Sample_Grabber_Enabled { get; set; }
		public bool Audio_VUMeter_Enabled { get; set; }
		public bool Audio_VUMeter_Pro_Enabled { get; set; }
		public int Audio_VUMeter_Pro_Volume { get; set; }
		public bool Barcode_Reader_Enabled { get; set; }
		public VFBarcodeType Barcode_Reader_Type { get; set; }
		public object BDA_Source { get; set; }
		public object ChromaKey { get; set; }
		public object Custom_Source { get; set; }
		public DecklinkInput Decklink_Input { get; set; }
		public DecklinkCaptureTimecodeSource Decklink_Input_Capture_Timecode_Source { get; set; }
		public bool Decklink_Input_IREUSA { get; set; }
		public bool Decklink_Input_SMPTE { get; set; }
		public object Decklink_Output { get; set; }
		public object Decklink_Source { get; set; }
		public object DirectCapture_Muxer { get; set; }
		public VFDVVideoResolution DV_Decoder_Video_Resolution { get; set; }
		public object Face_Tracking { get; set; }
		public object Motion_Detection { get; set; }
		public object Motion_DetectionEx { get; set; }
		public string MPEG_Audio_Decoder { get; set; }
		public object MPEG_Demuxer { get; set; }
		public string MPEG_Video_Decoder { get; set; }
		public bool MultiScreen_Enabled { get; set; }
		public bool Network_Streaming_Audio_Enabled { get; set; }
		public bool Network_Streaming_Enabled { get; set; }
		public VFNetworkStreamingFormat Network_Streaming_Format { get; set; }
		public int Network_Streaming_Network_Port { get; set; }
		public object Network_Streaming_Output { get; set; }
		public string Network_Streaming_URL { get; set; }
		public int Network_Streaming_WMV_Maximum_Clients { get; set; }
		public string Output_Filename { get; set; }
		public bool PIP_AddSampleGrabbers { get; set; }
		public object PIP_ChromaKeySettings { get; set; }
		public VFPIPMode PIP_Mode { get; set; }
		public VFPIPResizeQuality PIP_ResizeQuality { get; set; }
		public object Push_Source { get; set; }
		public object Screen_Capture_Source { get; set; }
		public bool SeparateCapture_AutostartCapture { get; set; }
		public bool SeparateCapture_Enabled { get; set; }
		public string SeparateCapture_Filename_Mask { get; set; }
		public int SeparateCapture_FileSizeThreshold { get; set; }
		public bool SeparateCapture_GMFMode { get; set; }
		public VFSeparateCaptureMode SeparateCapture_Mode { get; set; }
		public int SeparateCapture_TimeThreshold { get; set; }
		public bool Start_DelayEnabled { get; set; }
		public object Tags { get; set; }
		public object Timeshift_Settings { get; set; }
		public int TVTuner_Channel { get; set; }
		public string TVTuner_Country { get; set; }
		public int TVTuner_FM_Tuning_StartFrequency { get; set; }
		public int TVTuner_FM_Tuning_Step { get; set; }
		public int TVTuner_FM_Tuning_StopFrequency { get; set; }
		public int TVTuner_Frequency { get; set; }
		public string TVTuner_InputType { get; set; }
		public VFTVTunerMode TVTuner_Mode { get; set; }
		public string TVTuner_Name { get; set; }
		public VFTVTunerVideoFormat TVTuner_TVFormat { get; set; }
		public string Video_CaptureDevice { get; set; }
		public string Video_CaptureDevice_Format { get; set; }
		public bool Video_CaptureDevice_Format_UseBest { get; set; }
		public int Video_CaptureDevice_FrameRate { get; set; }
		public string Video_CaptureDevice_InternalMPEGEncoder_Name { get; set; }
		public bool Video_CaptureDevice_IsAudioSource { get; set; }
		public object Video_CaptureDevice_Path { get; set; }
		public bool Video_CaptureDevice_UseClosedCaptions { get; set; }
		public bool Video_CaptureDevice_UseRAWSampleGrabber { get; set; }
		public object Video_Crop { get; set; }
		public object Video_Decoder { get; set; }
		public bool Video_Effects_AllowMultipleStreams { get; set; }
		public bool Video_Effects_Enabled { get; set; }
		public object Video_Resize { get; set; }
		public bool Video_ResizeOrCrop_Enabled { get; set; }
		public VFRotateMode Video_Rotation { get; set; }
		public bool Video_Sample_Grabber_UseForVideoEffects { get; set; }
		public bool Video_Still_Frames_Grabber_Enabled { get; set; }
		public bool Virtual_Camera_Output_Enabled { get; set; }
		public object Virtual_Camera_Output_LicenseKey { get; set; }
		public object VLC_Path { get; set; }

		/// <summary>
		/// The URL of the source playing since the last Start, or null when stopped.
		/// </summary>
		public string PlayingURL { get; private set; }
		public string SDK_State { get { return PlayingURL == null ? "Stopped, unlicensed" : "Playing, unlicensed"; } }
		public string SDK_Version { get { return GetType().Assembly.GetName().Version.ToString(); } }
		#endregion

		#region methods
		/// <summary>
		/// No DirectShow renderer is found on this machine.
		/// </summary>
		public static bool Filter_Supported_EVR()
		{
			// Always false here, so the driver sees neither EVR nor VMR9 as available, where the
			// SDK checks whether the renderer is usable on the machine.
			return false;
		}
		public static bool Filter_Supported_VMR9()
		{
			return false;
		}

		/// <summary>
		/// The key is ignored here, unlike the SDK, which uses it to license the control.
		/// </summary>
		public void SetLicenseKey(string licenseKey, string userName, string email)
		{
		}

		/// <summary>
		/// The async flag is ignored and nothing is captured or drawn: only IPPreview with a source
		/// set counts as playing, and any other call raises OnError, where the SDK starts the
		/// chosen capture.
		/// </summary>
		public void Start(bool async)
		{
			if (OnLicenseRequired != null)
				OnLicenseRequired(this, new LicenseEventArgs("No licence key is accepted; playing unlicensed."));
			if (Mode == VFVideoCaptureMode.IPPreview && IP_Camera_Source != null)
				PlayingURL = IP_Camera_Source.URL;
			else if (OnError != null)
				OnError(this, new ErrorsEventArgs(DebugLevel.Error, "No IP camera source to play in " + Mode + " mode."));
		}

		public void Stop()
		{
			// Only forgets the URL, where the SDK stops the running capture.
			PlayingURL = null;
		}
		#endregion
	}
}
