/*
 * Shows a Digital Watchdog recorder's camera stream in a VisioForge capture control, and queries
 * the recorder over HTTP for its version, cameras and PTZ presets. The constructor builds and
 * configures the control once through VideoControlInit. Connect copies the camera's server
 * properties into the _current fields, and Do_Connect turns them into an RTSP, HTTP or direct URL
 * and starts IP preview. Disconnect stops the control and clears the connection flags.
 * GetFirmwareVersion and GetCameras each initialize the shared HttpClientManager before
 * requesting, and AddPresets relies on that state, so it must run after such an Initialize.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using CaldaVan.CommonUtil;
using CaldaVan.DigitalWatchdog.Data;
using CaldaVan.ISTree;
using CaldaVan.VideoCommon;
using CaldaVan.WinForms.VideoView;
using VFVC = VisioForge.Controls.UI.WinForms.VideoCapture;
using VisioForge.Types;
using VisioForge.Types.OutputFormat;
using VisioForge.Types.Sources;

namespace CaldaVan.DigitalWatchdog.Driver
{
    public class DigitalWatchdogCamera : ISCameraBase
    {
        /// <summary>
        /// The single VisioForge control that shows video. It is created by VideoControlInit and
        /// can be replaced or cleared through VideoViewerWinForms.
        /// </summary>
        private VFVC _videoControl;
        /// <summary>
        /// Filled by Connect from camera properties and read by Do_Connect when it builds the URL.
        /// The username and password also serve as fallbacks for direct-connect URLs.
        /// </summary>
        private string _currentAddress = "";
        private string _currentPort = "";
        private Data.ProtocolType _currentProtocol = Data.ProtocolType.Rtsp;
        private string _currentUsername = "";
        private string _currentPassword = "";
        private string _currentCameraID = "";

        /// <summary>
        /// Suppresses the "Disconnected" status in Disconnect while set. Do_Connect clears it
        /// before each start, and Disconnect resets it after use.
        /// </summary>
        private bool _errorEncountered = false;

        /// <summary>
        /// The control starts as null so that VideoControlInit creates a new one.
        /// </summary>
        public DigitalWatchdogCamera(LoggerBase logger = null) : base(logger)
        {
            Logger.Write($"Call DigitalWatchdog.Driver.{nameof(DigitalWatchdogCamera)}.{nameof(DigitalWatchdogCamera)}(logger:{((logger == null) ? "null" : logger.ToString())})");

            _videoControl = null;
            VideoControlInit();
        }

        /// <summary>
        /// Reported as supported for every camera this driver opens. GetCameras still decides
        /// PTZEnabled per camera from ptzCapabilities.
        /// </summary>
        public override bool IsPTZSupported {
            get { return true; }
        }

        /// <summary>
        /// The setter casts to the VisioForge control, so assigning any other Control type throws.
        /// Assigning null makes the next Do_Connect build a fresh control.
        /// </summary>
        public override Control VideoViewerWinForms
        {
            get { return _videoControl; }
            set { _videoControl = (VFVC)value; }
        }

        /// <summary>
        /// Forwards setup text to the OnVideoSetupInfo listeners with this camera as sender.
        /// Failures are logged and rethrown.
        /// </summary>
        private void CameraSetupReceived(object sender, VideoStatusArgs e)
        {
            try
            {
                Logger.Write($"Call DigitalWatchdog.Driver.{nameof(DigitalWatchdogCamera)}.{nameof(CameraSetupReceived)}(sender:{sender.ToString()}, e.Text:{e.Text})");
                OnVideoSetupInfo(this, e);
            }
            catch (Exception ex)
            {
                Logger.Write($"ERROR: {ex.ToString()}");
                throw;
            }
        }

        private void CameraStateChanged(object sender, CameraStateEventArgs e)
        {
            try
            {
                Logger.Write($"Call DigitalWatchdog.Driver.{nameof(DigitalWatchdogCamera)}.{nameof(CameraStateChanged)}(sender:{sender.ToString()}, e.State:{e.State.ToString()})");
                // StreamConnecting gets a readable label with a space. Every other state is shown
                // by its enum name, for example "Streaming".
                string text = e.State == CameraState.StreamConnecting ? "Stream Connecting" : e.State.ToString();

                OnVideoStatus(sender, new VideoStatusArgs(text));

                // Reaching Streaming also raises OnStreaming, in addition to the status text
                // raised above.
                if (e.State == CameraState.Streaming)
                {
                    OnStreaming(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                Logger.Write($"ERROR: {ex.ToString()}");
                throw;
            }
        }

        /// <summary>
        /// Moves the base camera first, then the control. The control must exist, since
        /// _videoControl is used without a null check.
        /// </summary>
        public override void ChangeLocation(Point point)
        {
            try
            {
                Logger.Write($"Call DigitalWatchdog.Driver.{nameof(DigitalWatchdogCamera)}.{nameof(ChangeLocation)}(point.X:{point.X},point.Y:{point.Y})");
                base.ChangeLocation(point);
                _videoControl.Location = point;
            }
            catch (Exception ex)
            {
                Logger.Write($"ERROR: {ex.ToString()}");
                throw;
            }
        }

        /// <summary>
        /// Resizes the base camera first, then the control. Like ChangeLocation, this needs
        /// _videoControl to be non-null.
        /// </summary>
        public override void ChangeSize(Size size)
        {
            try
            {
                Logger.Write($"Call DigitalWatchdog.Driver.{nameof(DigitalWatchdogCamera)}.{nameof(ChangeSize)}(size.Height:{size.Height},size.Width:{size.Width})");
                base.ChangeSize(size);
                _videoControl.Size = size;
            }
            catch (Exception ex)
            {
                Logger.Write($"ERROR: {ex.ToString()}");
                throw;
            }
        }

        /// <summary>
        /// Passes hover events up to the owning view. Parent is the object Connect stored.
        /// </summary>
        private void VideoControl_MouseHover(object sender, EventArgs e)
        {
            Logger.Write($"Call DigitalWatchdog.Driver.{nameof(DigitalWatchdogCamera)}.{nameof(VideoControl_MouseHover)}(sender:{sender.ToString()}, e:{e.ToString()})");
            // Parent, when set, must be a VideoControl; any other type makes the cast throw.
            if (Parent != null)
            {
                ((CaldaVan.WinForms.VideoView.VideoControl)Parent).OnMouseHover(sender, e);
            }
        }

        private void VideoControl_OnError(object sender, ErrorsEventArgs e)
        {
            if (Logger != null)
            {
                // Only the Debug, Error and Warning levels are written. Any other level is
                // dropped.
                switch (e.Level)
                {
                    case DebugLevel.Debug:
                        Logger.Write("Debug: " + e.Message);
                        break;
                    case DebugLevel.Error:
                        Logger.Write("Error: " + e.Message);
                        break;
                    case DebugLevel.Warning:
                        Logger.Write("Warning: " + e.Message);
                        break;
                }
            }
        }

        /// <summary>
        /// Logs the license message along with the SDK state and version, to help diagnose
        /// licensing problems.
        /// </summary>
        private void VideoControl_OnLicenseRequired(object sender, LicenseEventArgs e)
        {
            if (Logger != null)
            {
                Logger.Write("VisioForge License required: " + e.Message);
                Logger.Write("VisioForge SDK state: " + _videoControl.SDK_State);
                Logger.Write("VisioForge SDK version: " + _videoControl.SDK_Version);
            }
        }

        /// <summary>
        /// Builds the control only when none exists, so repeat calls keep the current control and
        /// do not subscribe its handlers twice. It turns off most audio, video and tuner extras,
        /// selects a black letterboxed renderer and video-preview mode, registers the license, and
        /// wires the error, license and hover handlers. Do_Connect later overrides the mode,
        /// renderer, debug settings and camera source.
        /// </summary>
        protected void VideoControlInit()
        {
            Logger.Write($"Call DigitalWatchdog.Driver.{nameof(DigitalWatchdogCamera)}.{nameof(VideoControlInit)}()");
            if (_videoControl == null)
            {
                _videoControl = new VFVC();
                _videoControl.Additional_Audio_CaptureDevice_MixChannels = false;
                _videoControl.Audio_CaptureDevice = "";
                _videoControl.Audio_CaptureDevice_CustomLatency = 0;
                _videoControl.Audio_CaptureDevice_Format = "";
                _videoControl.Audio_CaptureDevice_Format_UseBest = true;
                _videoControl.Audio_CaptureDevice_Line = "";
                _videoControl.Audio_CaptureDevice_MasterDevice = null;
                _videoControl.Audio_CaptureDevice_MasterDevice_Format = null;
                _videoControl.Audio_CaptureDevice_Path = null;
                _videoControl.Audio_CaptureSourceFilter = null;
                _videoControl.Audio_Channel_Mapper = null;
                _videoControl.Audio_Decoder = null;
                _videoControl.Audio_Effects_Enabled = false;
                _videoControl.Audio_Effects_UseLegacyEffects = false;
                _videoControl.Audio_Enhancer_Enabled = false;
                _videoControl.Audio_OutputDevice = "Default DirectSound Device";
                _videoControl.Audio_PCM_Converter = null;
                _videoControl.Audio_PlayAudio = true;
                _videoControl.Audio_RecordAudio = true;
                _videoControl.Audio_Sample_Grabber_Enabled = false;
                _videoControl.Audio_VUMeter_Enabled = false;
                _videoControl.Audio_VUMeter_Pro_Enabled = false;
                _videoControl.Audio_VUMeter_Pro_Volume = 100;
                _videoControl.BackColor = Color.Black;
                _videoControl.Barcode_Reader_Enabled = false;
                _videoControl.Barcode_Reader_Type = VFBarcodeType.Auto;
                _videoControl.BDA_Source = null;
                _videoControl.ChromaKey = null;
                _videoControl.Custom_Source = null;
                _videoControl.Debug_Dir = "";
                _videoControl.Debug_Mode = false;
                _videoControl.Decklink_Input = DecklinkInput.Auto;
                _videoControl.Decklink_Input_Capture_Timecode_Source = DecklinkCaptureTimecodeSource.None;
                _videoControl.Decklink_Input_IREUSA = false;
                _videoControl.Decklink_Input_SMPTE = false;
                _videoControl.Decklink_Output = null;
                _videoControl.Decklink_Source = null;
                _videoControl.DirectCapture_Muxer = null;
                _videoControl.DV_Decoder_Video_Resolution = VFDVVideoResolution.Full;
                _videoControl.Face_Tracking = null;
                _videoControl.IP_Camera_Source = null;
                // This is only the idle mode; Do_Connect switches to IPPreview before starting.
                _videoControl.Mode = VFVideoCaptureMode.VideoPreview;
                _videoControl.Motion_Detection = null;
                _videoControl.Motion_DetectionEx = null;
                _videoControl.MPEG_Audio_Decoder = "";
                _videoControl.MPEG_Demuxer = null;
                _videoControl.MPEG_Video_Decoder = "";
                _videoControl.MultiScreen_Enabled = false;
                _videoControl.Name = "_videoControl";
                _videoControl.Network_Streaming_Audio_Enabled = false;
                _videoControl.Network_Streaming_Enabled = true;
                _videoControl.Network_Streaming_Format = VisioForge.Types.VFNetworkStreamingFormat.WMV;
                _videoControl.Network_Streaming_Network_Port = 10;
                _videoControl.Network_Streaming_Output = null;
                _videoControl.Network_Streaming_URL = "";
                _videoControl.Network_Streaming_WMV_Maximum_Clients = 10;
                _videoControl.Output_Filename = "";
                _videoControl.Output_Format = null;
                _videoControl.PIP_AddSampleGrabbers = false;
                _videoControl.PIP_ChromaKeySettings = null;
                _videoControl.PIP_Mode = VFPIPMode.Off;
                _videoControl.PIP_ResizeQuality = VFPIPResizeQuality.RQ_NN;
                _videoControl.Push_Source = null;
                _videoControl.Screen_Capture_Source = null;
                _videoControl.SeparateCapture_AutostartCapture = false;
                _videoControl.SeparateCapture_Enabled = false;
                _videoControl.SeparateCapture_Filename_Mask = "output %yyyy-%MM-%dd %hh-%mm-%ss.%ext";
                _videoControl.SeparateCapture_FileSizeThreshold = 0;
                _videoControl.SeparateCapture_GMFMode = true;
                _videoControl.SeparateCapture_Mode = VisioForge.Types.VFSeparateCaptureMode.Normal;
                _videoControl.SeparateCapture_TimeThreshold = 0;
                _videoControl.Start_DelayEnabled = false;
                _videoControl.Tags = null;
                _videoControl.Timeshift_Settings = null;
                _videoControl.TVTuner_Channel = 0;
                _videoControl.TVTuner_Country = "";
                _videoControl.TVTuner_FM_Tuning_StartFrequency = 80000000;
                _videoControl.TVTuner_FM_Tuning_Step = 160000000;
                _videoControl.TVTuner_FM_Tuning_StopFrequency = 0;
                _videoControl.TVTuner_Frequency = 0;
                _videoControl.TVTuner_InputType = "";
                _videoControl.TVTuner_Mode = VisioForge.Types.VFTVTunerMode.Default;
                _videoControl.TVTuner_Name = "";
                _videoControl.TVTuner_TVFormat = VFTVTunerVideoFormat.PAL_D;
                _videoControl.Video_CaptureDevice = "";
                _videoControl.Video_CaptureDevice_Format = "";
                _videoControl.Video_CaptureDevice_Format_UseBest = true;
                _videoControl.Video_CaptureDevice_FrameRate = 0;
                _videoControl.Video_CaptureDevice_InternalMPEGEncoder_Name = "";
                _videoControl.Video_CaptureDevice_IsAudioSource = false;
                _videoControl.Video_CaptureDevice_Path = null;
                _videoControl.Video_CaptureDevice_UseClosedCaptions = false;
                _videoControl.Video_CaptureDevice_UseRAWSampleGrabber = false;
                _videoControl.Video_Crop = null;
                _videoControl.Video_Decoder = null;
                _videoControl.Video_Effects_AllowMultipleStreams = false;
                _videoControl.Video_Effects_Enabled = false;

                // A default letterbox renderer with no zoom, flip or rotation. Do_Connect later
                // overwrites only its Video_Renderer choice.
                VideoRendererSettingsWinForms renderer = new VideoRendererSettingsWinForms
                {
                    Aspect_Ratio_Override = false,
                    Aspect_Ratio_X = 0,
                    Aspect_Ratio_Y = 0,
                    BackgroundColor = Color.Black,
                    Deinterlace_EVR_Mode = EVRDeinterlaceMode.Auto,
                    Deinterlace_VMR9_Mode = null,
                    Deinterlace_VMR9_UseDefault = true,
                    Flip_Horizontal = false,
                    Flip_Vertical = false,
                    RotationAngle = 0,
                    StretchMode = VFVideoRendererStretchMode.Letterbox,
                    Video_Renderer = VFVideoRenderer.VideoRenderer,
                    VideoRendererInternal = VFVideoRendererInternal.VideoRenderer,
                    Zoom_Ratio = 0,
                    Zoom_ShiftX = 0,
                    Zoom_ShiftY = 0
                };
                _videoControl.Video_Renderer = renderer;
                _videoControl.Video_Resize = null;
                _videoControl.Video_ResizeOrCrop_Enabled = false;
                _videoControl.Video_Rotation = VFRotateMode.RotateNone;
                _videoControl.Video_Sample_Grabber_Enabled = false;
                _videoControl.Video_Sample_Grabber_UseForVideoEffects = false;
                _videoControl.Video_Still_Frames_Grabber_Enabled = false;
                _videoControl.Virtual_Camera_Output_Enabled = false;
                _videoControl.Virtual_Camera_Output_LicenseKey = null;
                _videoControl.VLC_Path = null;

                // The license is registered on creation and again in Do_Connect just before Start.
                _videoControl.SetLicenseKey("YOUR-VISIOFORGE-LICENSE-KEY", "Example Company", "licensing@example.com");
                _videoControl.OnError += VideoControl_OnError;
                _videoControl.OnLicenseRequired += VideoControl_OnLicenseRequired;
                _videoControl.MouseHover += VideoControl_MouseHover;
            }
        }

        /// <summary>
        /// Wraps any base initialization failure in a driver-specific exception, keeping the
        /// original as the inner exception.
        /// </summary>
        public override void Init()
        {
            try
            {
                Logger.Write($"Call DigitalWatchdog.Driver.{nameof(DigitalWatchdogCamera)}.{nameof(Init)}()");
                base.Init();
            }
            catch (Exception ex)
            {
                Logger.Write($"ERROR: {ex.ToString()}");
                throw new Exception("Digital Watchdog driver failed to initialize.", ex);
            }
        }

        /// <summary>
        /// Builds the stream URL from either direct-connect properties or the _current fields set
        /// by Connect, then configures and starts the control. It returns true only when a URL was
        /// built and Start returned. When no URL results, it returns false and leaves the control
        /// untouched. Connect stores the result as IsConnected.
        /// </summary>
        private bool Do_Connect()
        {
            bool funcResult = false;

            try
            {
                // An existing stream is stopped first so the control can take the new source
                // below.
                if (IsConnected)    // Note that calling Disconnect() changes formerCameraName set
                    Disconnect();

                // Disconnect keeps the control, but VideoViewerWinForms can set it to null, so it
                // is rebuilt here if needed.
                if (_videoControl == null)
                    VideoControlInit();

                string cameraURL = null;
                // When DirectConnect is true, the URL comes from the camera's stored URLs.
                // Otherwise it is built from the recorder's address, port and camera ID.
                if (System.Convert.ToBoolean(CameraProperty("DirectConnect")))
                {
                    // direct connect
                    cameraURL = CameraProperty("CustomURL");
                    // CustomURL takes priority. Otherwise SelectedURL names which detected URL to
                    // use; for example, SelectedURL "2" reads the property "DetectedURL2".
                    if (string.IsNullOrWhiteSpace(cameraURL))
                    {
                        string selectedURL = CameraProperty("SelectedURL");
                        cameraURL = CameraProperty("DetectedURL" + selectedURL);
                    }

                    // A URL that already contains '@' is treated as carrying its own credentials
                    // and is not changed.
                    if (!cameraURL.Contains("@"))
                    {
                        if (!System.Convert.ToBoolean(CameraProperty("UseAnonymous")))
                        {
                            // append username and password if UseAnonymous=False

                            string username = CameraProperty("Username");
                            // An empty camera username falls back to the recorder username read in
                            // Connect. The password below does the same.
                            if (string.IsNullOrWhiteSpace(username))
                                username = _currentUsername;

                            string password = CameraProperty("Password");
                            if (string.IsNullOrWhiteSpace(password))
                                password = _currentPassword;

                            int iSlashes = cameraURL.IndexOf("//") + 2;
                            cameraURL = cameraURL.Insert(iSlashes, username + ":" + password + "@");
                        }
                    }
                }
                else
                {
                    // rtsp connect
                    if (_currentProtocol == Data.ProtocolType.Rtsp)
                        cameraURL = "rtsp://" + _currentUsername + ":" + _currentPassword + "@" + _currentAddress + ":" +
                                    _currentPort + "/" + _currentCameraID;
                    else if (_currentProtocol == Data.ProtocolType.Http)
                    {
                        cameraURL = "http://" + _currentUsername + ":" + _currentPassword + "@" + _currentAddress + ":" +
                                    _currentPort + "/media/" + _currentCameraID + ".webm";
                    }
                }

                // A null or empty URL skips all control setup, and the method returns false.
                if (!string.IsNullOrEmpty(cameraURL))
                {
                    // The URL is logged with its user:password part masked.
                    Logger.Write("    cameraURL: " + HideCredentials(cameraURL));
                    _errorEncountered = false;

                    // A new settings object replaces any source from an earlier connection.
                    _videoControl.IP_Camera_Source = new IPCameraSourceSettings { URL = cameraURL };
                    _videoControl.IP_Camera_Source.Type = VFIPSource.RTSP_Live555;

                    _videoControl.IP_Camera_Source.AudioCapture = true;

                    // Picks the best renderer available: EVR first, then VMR9, then the basic
                    // video renderer.
                    if (VFVC.Filter_Supported_EVR())
                    {
                        _videoControl.Video_Renderer.Video_Renderer = VFVideoRenderer.EVR;
                    }
                    else if (VFVC.Filter_Supported_VMR9())
                    {
                        _videoControl.Video_Renderer.Video_Renderer = VFVideoRenderer.VMR9;
                    }
                    else
                    {
                        _videoControl.Video_Renderer.Video_Renderer = VFVideoRenderer.VideoRenderer;
                    }

                    _videoControl.Video_Sample_Grabber_Enabled = true;
                    // IP preview replaces the VideoPreview mode set in VideoControlInit, so the
                    // control reads from IP_Camera_Source.
                    _videoControl.Mode = VFVideoCaptureMode.IPPreview;
                    // Credentials travel inside the URL built above, so the source's separate
                    // login fields are left empty.
                    _videoControl.IP_Camera_Source.Login = string.Empty;
                    _videoControl.IP_Camera_Source.Password = string.Empty;
                    _videoControl.Debug_Mode = true;
                    // VisioForge debug output goes to a VisioForge folder under the user's
                    // Personal (documents) folder.
                    _videoControl.Debug_Dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\VisioForge\\";
                    _videoControl.SetLicenseKey("YOUR-VISIOFORGE-LICENSE-KEY", "Example Company", "licensing@example.com");
                    // Start is called after every setting above is in place, including the source,
                    // mode and license.
                    _videoControl.Start(false);

                    // Streaming is announced as soon as Start returns, without waiting for a
                    // camera state change.
                    OnStreaming(this, new EventArgs());
                    funcResult = true;

                    // Marks the camera as showing live video rather than playback.
                    this.InPlaybackMode = false;
                }

                return funcResult;

            }
            catch (Exception ex)
            {
                Logger.Write($"ERROR: {ex.ToString()}");
                // Any failure, including one from Disconnect or Start, is logged and rethrown
                // wrapped, with the original as the inner exception.
                throw new Exception("Digital Watchdog driver failed to connect.", ex);

            }
        }

        private static string HideCredentials(string url)
        {
            int slashes = url.IndexOf("//");
            int at = url.IndexOf('@');
            // A URL with no "//", or whose first '@' comes before "//", is returned unchanged. A
            // URL with no '@' at all gives -1, so it is also returned unchanged.
            if (slashes < 0 || at < slashes)
                return url;
            // Keeps the scheme with its slashes, then "***", then the rest starting at '@'.
            return url.Substring(0, slashes + 2) + "***" + url.Substring(at);
        }

        /// <summary>
        /// Connects to the camera server, preps the URL and connects and plays the video via VisioForge video controls
        /// </summary>
        /// <param name="parent">The parent (usually the video control view) that will navigate the drives (currently
        /// set to null)</param>
        /// <returns></returns>
        public override bool Connect(object parent)
        {
            // Connect is the public entry point: it reads the recorder settings into fields and
            // then lets Do_Connect build and start the stream.
            try
            {
                Logger.Write($"Call DigitalWatchdog.Driver.{nameof(DigitalWatchdogCamera)}.{nameof(Connect)}(parent:{((parent == null) ? "null" : parent.ToString())})");
                // Parent is stored before anything else, so hover forwarding uses it even when no
                // connection is made.
                Parent = parent;
                // A camera with no name is never connected, and Connect returns false.
                if (!string.IsNullOrEmpty(CameraName))
                {
                    OnVideoStatus(this, new VideoStatusArgs("Connecting to " + CameraName));

                    // These properties are re-read on every Connect, so changes take effect on the
                    // next connection.
                    _currentAddress = CameraProperty("ServerIPAddress");
                    _currentPort = CameraProperty("ServerPort");
                    _currentUsername = CameraProperty("ServerUsername");
                    _currentPassword = CameraProperty("ServerPassword");
                    _currentCameraID = CameraProperty("CameraID");

                    // Rtsp is set as the default before parsing ServerProtocol. For example,
                    // "Http" selects the HTTP branch in Do_Connect. Enum.TryParse here is
                    // case-sensitive.
                    _currentProtocol = Data.ProtocolType.Rtsp;
                    Enum.TryParse(CameraProperty("ServerProtocol"), out _currentProtocol);

                    // Do_Connect's result, true only when a stream was started, becomes the
                    // connection state.
                    IsConnected = Do_Connect();
                }
                else
                    IsConnected = false;

                return (IsConnected);
            }
            catch (Exception ex)
            {
                Logger.Write($"ERROR: {ex.ToString()}");
                throw new Exception("Digital Watchdog driver failed to connect.", ex);
            }
        }

        /// <summary>
        /// Stops the stream and resets the connection, playback and recording flags, then lets the
        /// base class finish.
        /// </summary>
        public override void Disconnect()
        {
            try
            {
                Logger.Write($"Call DigitalWatchdog.Driver.{nameof(DigitalWatchdogCamera)}.{nameof(Disconnect)}()   Camera Name: {CameraName}");
                if (!this.IsConnected)  // If this camera is already disconnected, just return
                    return;

                // The control is stopped before the flags change, so an exception from Stop leaves
                // the camera marked connected.
                _videoControl.Stop();

                IsConnected = false;
                InPlaybackMode = false;
                IsRecording = false;

                // The "Disconnected" status is skipped when an error was flagged. The flag is then
                // reset, so the next Disconnect announces normally.
                if (!_errorEncountered)
                    OnVideoStatus(this, new VideoStatusArgs("Disconnected"));
                else
                {
                    _errorEncountered = false;
                }

                // The base disconnect runs last, after the local state is cleared.
                base.Disconnect();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so Do_Connect, which calls this before
                // reconnecting, carries on.
                Logger.Write($"ERROR: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Relative API paths passed to HttpClientManager.Get, which resolves them against the
        /// recorder set by Initialize.
        /// </summary>
        private const string API_MODULE_INFORMATION = "api/moduleInformation";
        private const string API_GET_CAMERAS_EX = "ec2/getCamerasEx";

        /// <summary>
        /// Asks the recorder for its server version. The quick configuration calls this by
        /// reflection; an HTTP error gives null and stays in HttpClientManager.Error.
        /// </summary>
        public string GetFirmwareVersion(string rtuName, string address, ushort port, string username, string password, Data.ProtocolType protocol)
        {
            try
            {
                Logger.Write($"Call DigitalWatchdog.Driver.{nameof(DigitalWatchdogCamera)}.{nameof(GetFirmwareVersion)}(rtuName:{rtuName}, address:{address}, port:{port}, username:{username}, password:*****, protocol:{protocol})");
                // Initialize points the shared client at this recorder, replacing whatever an
                // earlier call set.
                HttpClientManager.Initialize(Logger, address, port, username, password, protocol);
                string response = HttpClientManager.Get(API_MODULE_INFORMATION);
                if (HttpClientManager.HasError)
                    return null;
                // Reads the version from the reply object. For example,
                // {"reply":{"version":"5.1"}} gives "5.1", and a missing path gives null.
                return (string)JObject.Parse(response).SelectToken("reply.version");
            }
            catch (Exception ex)
            {
                Logger.Write($"ERROR: {ex.ToString()}");
                throw;
            }
        }

        /// <summary>
        /// Asks the recorder for its cameras, leaving out the dummy ones, each as a new camera node
        /// with its stream URLs and, for a PTZ camera, its presets. The quick configuration calls
        /// this by reflection; an HTTP error goes into the collection's Error.
        /// </summary>
        public AutoDetectedCameraManagerCollection GetCameras(string rtuName, string address, ushort port, string username, string password, Data.ProtocolType protocol)
        {
            try
            {
                Logger.Write($"Call DigitalWatchdog.Driver.{nameof(DigitalWatchdogCamera)}.{nameof(GetCameras)}(rtuName:{rtuName}, address:{address}, port:{port}, username:{username}, password:*****, protocol:{protocol})");
                AutoDetectedCameraManagerCollection results = new AutoDetectedCameraManagerCollection();
                // The shared client must be initialized here because AddPresets, called in the
                // loop below, sends requests through it without initializing it again.
                HttpClientManager.Initialize(Logger, address, port, username, password, protocol);
                string response = HttpClientManager.Get(API_GET_CAMERAS_EX);
                // An HTTP failure returns an empty collection whose Error holds the client's
                // message.
                if (HttpClientManager.HasError)
                {
                    results.Error = HttpClientManager.Error;
                    return results;
                }

                // The response is parsed as a bare JSON array of cameras, then wrapped so it can
                // be enumerated as a collection.
                CameraObjects cameraObjects = new CameraObjects { cameras = JsonConvert.DeserializeObject<List<CameraObject>>(response) };
                // Entries with the dummy MAC are skipped and produce no camera node.
                foreach (CameraObject cameraObject in cameraObjects.Where(x => x.IsValid))
                {
                    ISDigitalWatchdogCamera camera = ISDigitalWatchdogCamera.CreateCamera();
                    camera.Name = cameraObject.name;
                    // The node is keyed by MAC, while the recorder's own id is passed to
                    // AddPresets for the PTZ request.
                    camera.CameraID = cameraObject.mac;
                    string ptzCapabilities = GetAddParam(cameraObject, "ptzCapabilities");
                    // A missing ptzCapabilities value or "0" means no PTZ; any other value, such
                    // as "7", enables it.
                    camera.PTZEnabled = ptzCapabilities != null && ptzCapabilities != "0";
                    // streamUrls holds a JSON object of stream number to URL.
                    string streamUrls = GetAddParam(cameraObject, "streamUrls");
                    camera.DetectedURLs = (streamUrls == null) ? new List<string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(streamUrls).Values.ToList();
                    // Presets are requested only for PTZ cameras, one extra HTTP call per camera.
                    if (camera.PTZEnabled)
                        AddPresets(camera, cameraObject.id, results);
                    // The camera is added even when its preset request failed.
                    results.Add(camera);
                }
                return results;
            }
            catch (Exception ex)
            {
                Logger.Write($"ERROR: {ex.ToString()}");
                throw;
            }
        }

        /// <summary>
        /// Returns the value of the first addParams entry named exactly as given. It returns null
        /// when addParams is null or no entry matches.
        /// </summary>
        private static string GetAddParam(CameraObject camera, string name)
        {
            Addparam param = camera.addParams?.FirstOrDefault(x => x.name == name);
            return param?.value;
        }

        /// <summary>
        /// Puts the camera's presets under its Presets node. A camera the recorder answers with an
        /// error for keeps none.
        /// </summary>
        private void AddPresets(ISDigitalWatchdogCamera camera, string cameraId, AutoDetectedCameraManagerCollection results)
        {
            // Uses the client state from GetCameras. The camera id is URL-escaped; for example,
            // "{ab}" is sent as "%7Bab%7D".
            string response = HttpClientManager.Get(PtzParameters.API_PTZ_COMMAND + "?command=" + PtzParameters.API_PTZ_COMMAND_PARAMETER_GET_PRESETS
                + "&cameraId=" + Uri.EscapeDataString(cameraId));
            // An HTTP failure sets the collection's Error, overwriting any earlier one, and leaves
            // this camera without presets.
            if (HttpClientManager.HasError)
            {
                results.Error = HttpClientManager.Error;
                return;
            }

            PresetObject presetObject = JsonConvert.DeserializeObject<PresetObject>(response);
            // Any error code other than "0" is only logged, so the camera keeps no presets and no
            // collection error is set.
            if (presetObject.error != "0")
            {
                Logger.Write("Presets of " + camera.Name + ": " + presetObject.errorString);
                return;
            }

            // Each preset becomes a Preset node under the camera's "Presets" node, with the
            // recorder's preset id as its address and its name as the node name.
            ISGenProtoNode presets = camera.FindNodeByAddress("Presets");
            foreach (PresetReply reply in presetObject.reply)
            {
                ISGenProtoNode preset = new ISGenProtoNode();
                preset.NodeType = GenProtoNodeType.Preset;
                preset.Address = reply.id;
                preset.Name = reply.name;
                presets.Add(preset);
            }
        }

        private static PtzParameters _ptzParameters = new PtzParameters();
    }
}
