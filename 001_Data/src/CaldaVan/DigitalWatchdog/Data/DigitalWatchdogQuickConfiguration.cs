/*
 * Provides the quick-configuration form for a Digital Watchdog panel (RTU) and its cameras, and
 * merges cameras found by auto-detection into it. Load copies the RTU's settings and the results
 * of RTU.Project.Clone for each camera into working properties. Edits stay there until OnOK turns
 * them into change, add and delete lists. Auto-detect runs in order: AutoDetect validates and arms
 * a progress dialog, StartAutoDetect loads the driver DLL by reflection and queries it, a
 * one-second timer ends in AutoDetectionComplete, and that method merges the results into Cameras.
 * The camera panel fields mirror whichever camera row is selected and are swapped on selection
 * change.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Timers;
using CaldaVan.UIFramework;
using CaldaVan.ISTree;
using CaldaVan.CommonUtil;

namespace CaldaVan.DigitalWatchdog.Data
{
    public enum ProtocolType : byte
    {
        Http,
        Rtsp
    }

    /// <summary>
    /// Properties with ControlType attributes become form controls and RuleType attributes
    /// constrain them; some string values (OnCameraSelectionChange, DirectConnect, Anonymous) and
    /// the names set on ButtonData in AutoDetect refer to members of this class by name, so
    /// renaming those members means changing the strings too.
    /// </summary>
    [Layout(LayoutType.TabDown, false, HasApply = true)]
    public class DigitalWatchdogQuickConfig
    {

        /// <summary>
        /// Kept by AutoDetect so that StartAutoDetect, which is called later without the
        /// ButtonData, can still report driver errors through it.
        /// </summary>
        private ButtonData _data = null;
        /// <summary>
        /// Starts with an empty handler, so every raise in this class works even when no listener
        /// has subscribed.
        /// </summary>
        public event EventHandler<ProgressArgs> AutoDetectProgress = (e, j) => { };

        /// <summary>
        /// rtu must be an ISDigitalWatchdogRTU; any other object leaves RTU null. Protocol starts
        /// as Rtsp only until Load overwrites it from the RTU.
        /// </summary>
        public DigitalWatchdogQuickConfig(ISObject rtu)
        {
            RTU = rtu as ISDigitalWatchdogRTU;
            Protocol = ProtocolType.Rtsp;
        }

        public string PropertiesFormTitle
        {
            get { return "Configure " + RTU.Name; }
        }

        /// <summary>
        /// Maps to RTU.Name in Load and Unload.
        /// </summary>
        [ControlType(UIControlType.TextBox, Label = "Name:", LabelID = "DIGITALWATCHDOGINTERFACENAME")]
        [RuleType(UIRuleType.ISUnique)]
        public string InterfaceName { get; set; }

        [ControlType(UIControlType.TextBox, Label = "Address:", LabelID = "DIGITALWATCHDOGQUICKADDRESS")]
        public string IPAddress { get; set; }

        [ControlType(UIControlType.ComboBox, Label = "Protocol:", LabelID = "DIGITALWATCHDOGQUICKPROTOCOL")]
        [RuleType(UIRuleType.Combo, StringValue = "HTTP", IntValue = (long)ProtocolType.Http)]
        [RuleType(UIRuleType.Combo, StringValue = "RTSP", IntValue = (long)ProtocolType.Rtsp)]
        public ProtocolType Protocol { get; set; }

        [ControlType(UIControlType.NumericUpDown, Label = "Port:", LabelID = "DIGITALWATCHDOGQUICKPOTPORT")]
        [RuleType(UIRuleType.Minimum, IntValue = (long)0)]
        [RuleType(UIRuleType.Maximum, IntValue = (long)ushort.MaxValue)]
        public ushort Port { get; set; }

        [ControlType(UIControlType.TextBox, Label = "Username:", LabelID = "DIGITALWATCHDOGQUICKUSERNAME")]
        public string Username { get; set; }

        [ControlType(UIControlType.TextBox, Label = "Password:", LabelID = "DIGITALWATCHDOGQUICKPASSWORD")]
        [RuleType(UIRuleType.DisplayType, StringValue = "Masked")]
        public string Password { get; set; }
       
        /// <summary>
        /// Filled from the RTU by Load, overwritten by a successful auto-detect, and written back
        /// to the RTU only through Unload in OnOK.
        /// </summary>
        [ControlType(UIControlType.TextBox, Label = "DW Spectrum Server Version:", LabelID = "DIGITALWATCHDOGVERSION")]
        [RuleType(UIRuleType.MustEnter)]
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// The working camera list. Auto-detect merges into it and panel edits go into its entries;
        /// nothing reaches the project until OnOK.
        /// </summary>
        [ControlType(UIControlType.ObjectTable, Label = "Cameras:", LabelID = "DIGITALWATCHDOGQUICKCAMERAS")]
        [RuleType(UIRuleType.TableClass, DataType = typeof(QuickDigitalWatchdogCamera))]
        [RuleType(UIRuleType.DisplayType, StringValue = "CanAdd")]
        [RuleType(UIRuleType.DisplayType, StringValue = "CanDelete")]
        [RuleType(UIRuleType.TrackSelectChange, StringValue = "OnCameraSelectionChange")]
        public List<QuickDigitalWatchdogCamera> Cameras { get; set; }

        /// <summary>
        /// This field and the camera fields below it are not stored on the RTU. They hold the
        /// selected camera's connection settings and are swapped in and out by LoadFromCamera and
        /// UnloadIntoCamera.
        /// </summary>
        [ControlType(UIControlType.CheckBox, Label = "Connect Directly:", LabelID = "DIGITALWATCHDOGQUICKDIRECTCONNECT")]
        public bool DirectConnect { get; set; }

        /// <summary>
        /// An index into the selected camera's DetectedURLs, matching the item values built in
        /// GetComboValues; 0 is also the value of the "None Detected" item.
        /// </summary>
        [ControlType(UIControlType.ComboBox, Label = "Detected URL:", LabelID = "DIGITALWATCHDOGQUICKDETECTEDURL")]
        [RuleType(UIRuleType.DisplayWhenTrue, StringValue = "DirectConnect", BoolValue = false)]
        public int DetectedURL { get; set; }

        [ControlType(UIControlType.TextBox, Label = "Custom URL:", LabelID = "DIGITALWATCHDOGQUICKCAMERACUSTOMURL")]
        [RuleType(UIRuleType.DisplayWhenTrue, StringValue = "DirectConnect", BoolValue = false)]
        public string CustomURL { get; set; }

        [ControlType(UIControlType.CheckBox, Label = "Use Anonymous Login:", LabelID = "DIGITALWATCHDOGQUICKUSEANONYMOUS")]
        [RuleType(UIRuleType.DisplayWhenTrue, StringValue = "DirectConnect", BoolValue = false)]
        public bool Anonymous { get; set; }

        [ControlType(UIControlType.TextBox, Label = "Username:", LabelID = "DIGITALWATCHDOGQUICKCAMERAUSERNAME")]
        [RuleType(UIRuleType.DisplayWhenTrue, StringValue = "DirectConnect", BoolValue = false)]
        [RuleType(UIRuleType.DisplayWhenTrue, StringValue = "Anonymous", BoolValue = true)]
        public string CameraUsername { get; set; }

        [ControlType(UIControlType.TextBox, Label = "Password:", LabelID = "DIGITALWATCHDOGQUICKCAMERAPASSWORD")]
        [RuleType(UIRuleType.DisplayType, StringValue = "Masked")]
        [RuleType(UIRuleType.DisplayWhenTrue, StringValue = "DirectConnect", BoolValue = false)]
        [RuleType(UIRuleType.DisplayWhenTrue, StringValue = "Anonymous", BoolValue = true)]
        public string CameraPassword { get; set; }

        public ISDigitalWatchdogRTU RTU { get; set; }

        public string DriverDllPath
        {
            // The DLL at this path is loaded with Assembly.LoadFrom in StartAutoDetect, so
            // auto-detect fails into its catch block when the file is absent from the install
            // folder.
            get { return Path.Combine(ProductInfo.Current.InstallPath, "Drivers", "DigitalWatchdog", "DigitalWatchdog.Driver.dll"); }
        }
        /// <summary>
        /// The driver's camera object, created by reflection from the loaded assembly and therefore
        /// typed as object; it is cleared at the end of AutoDetectionComplete.
        /// </summary>
        private object DigitalWatchdogCamera { get; set; }
        /// <summary>
        /// Seconds counts timer ticks and TotalSeconds is the tick count at which detection is
        /// treated as finished.
        /// </summary>
        private int Seconds { get; set; }
        private int TotalSeconds { get; set; }
        private string LastText { get; set; }
        private LoggerBase Logger { get; set; }
        private System.Threading.Timer AutoDetectTimer { get; set; }
        private AutoDetectedCameraManagerCollection AutoDetectedCameras { get; set; }
        /// <summary>
        /// Float division, then truncation toward zero by the int cast. Example: Seconds 1 of
        /// TotalSeconds 1 gives 1.0 * 100 = 100; 1 of 3 gives 33.
        /// </summary>
        private int PercentComplete { get { return (int)(((float)Seconds / (float)TotalSeconds) * 100.0); } }

        [ControlType(UIControlType.Button, Label = "Auto Detect", LabelID = "DIGITALWATCHDOGQUICKAUTODETECT")]
        public object AutoDetect(ButtonData data)
        {
            _data = data;
            // Checks run in order and stop at the first failure, so the user sees one message at a
            // time; pending form changes are checked first because the driver is queried with the
            // RTU's saved values, not the form's.
            if (data.UnsavedChanges)
            {
                data.Error.Invoke("You must save changes before performing this action.");
                return null;
            }

            if (String.IsNullOrEmpty(RTU.IPAddress))
            {
                data.Error.Invoke("This panel does not have an address.");
                return null;
            }

            if (String.IsNullOrEmpty(RTU.Username))
            {
                data.Error.Invoke("This panel does not have a username.");
                return null;
            }

            if (String.IsNullOrEmpty(RTU.Password))
            {
                data.Error.Invoke("This panel does not have a password.");
                return null;
            }

            if (String.IsNullOrEmpty(RTU.Password))
            {
                data.Error.Invoke("This panel does not have a password.");
                return null;
            }

            // The two names set here must match StartAutoDetect and the AutoDetectProgress event.
            data.HasProgressBar = true;
            data.ProgressStartMethodName = "StartAutoDetect";
            data.ProgressBarTitle = "Auto Detecting Cameras";
            data.ProgressEventHandlerName = "AutoDetectProgress";
            return null;
        }

        public void StartAutoDetect(object autoDetectParameters)
        {
            try
            {
                // With Seconds 0 and TotalSeconds 1, the first timer tick raises Seconds to 1,
                // which is not below 1, so detection completes on the first tick.
                Seconds = 0;
                TotalSeconds = 1;

                ISDigitalWatchdogDriver driver = RTU.Driver as ISDigitalWatchdogDriver;
                // Driver log lines are routed to OutputDebug, which forwards each one as progress
                // text at the current percentage.
                Logger = new LoggerBase(OutputDebug, null, false);

                //
                // Load Driver
                //
                Assembly assembly = Assembly.LoadFrom(DriverDllPath);

                //
                // Get Type For DW Camera
                //
                Type DigitalWatchdogCameraType = assembly.GetType("CaldaVan.DigitalWatchdog.Driver.DigitalWatchdogCamera");

                ConstructorInfo constructor = DigitalWatchdogCameraType.GetConstructor(new Type[] { typeof(LoggerBase) });
                // The driver type is resolved by full name from the loaded assembly and built with
                // the Logger as its only constructor argument.
                DigitalWatchdogCamera = Activator.CreateInstance(DigitalWatchdogCameraType, new object[] { Logger });

                MethodInfo initMethod = DigitalWatchdogCameraType.GetMethod("Init");
                // Init is invoked with no arguments before either query below.
                initMethod.Invoke(DigitalWatchdogCamera, new object[] { });

                //
                // Gets Firmware Version for DW
                //
                MethodInfo getFirmwareMethod = DigitalWatchdogCameraType.GetMethod("GetFirmwareVersion");
                // Both queries get the same six RTU values in the same order; the version goes
                // into the form's FirmwareVersion, not onto the RTU.
                FirmwareVersion = (string)getFirmwareMethod.Invoke(DigitalWatchdogCamera, new object[] { RTU.Name, RTU.IPAddress, RTU.Port, RTU.Username, RTU.Password, RTU.Protocol });

                MethodInfo getCameraListMethod = DigitalWatchdogCameraType.GetMethod("GetCameras");
                // If the returned object is not an AutoDetectedCameraManagerCollection, the cast
                // throws and the catch below reports it.
                AutoDetectedCameras = (AutoDetectedCameraManagerCollection)getCameraListMethod.Invoke(DigitalWatchdogCamera, new object[] { RTU.Name, RTU.IPAddress, RTU.Port, RTU.Username, RTU.Password, RTU.Protocol }); ;

                // An error from the driver is reported, but the timer is still started. The merge
                // then runs on whatever collection GetCameras returned, and removes nothing.
                if (AutoDetectedCameras.HasError)
                {
                    string error = AutoDetectedCameras.Error;
                    Logger.Write(error);
                    if(_data != null)
                        _data.Error.Invoke(error);
                }

                // Ticks every 1000 ms from a due time of 0, passing this form as state. Completion
                // is driven by the timer, not by the end of the driver calls above. It is started
                // only once assigned, since the first tick stops it through AutoDetectTimer.
                AutoDetectTimer = new System.Threading.Timer(new System.Threading.TimerCallback(AutoDetectCallback), this, System.Threading.Timeout.Infinite, 1000);
                AutoDetectTimer.Change(0, 1000);
            }
            catch (Exception ex)
            {
                // Any failure ends detection at 100 percent with the full exception text. The
                // timer is not started on this path, so AutoDetectionComplete does not run for
                // this attempt.
                AutoDetectProgress(this, new ProgressArgs(100, ex.ToString()));
            }
        }

        /// <summary>
        /// Takes the camera from a property named "Camera" on the event arguments by reflection,
        /// adds it to AutoDetectedCameras and reports its name as progress text at the current
        /// percentage.
        /// </summary>
        private void AutoDetectedCamera(object sender, EventArgs args)
        {
            PropertyInfo cameraOBJ = args.GetType().GetProperty("Camera");
            ISDigitalWatchdogCamera camanager = (ISDigitalWatchdogCamera)cameraOBJ.GetValue(args, new object[] { });

            AutoDetectedCameras.Add(camanager);
            LastText = camanager.Name;
            AutoDetectProgress(this, new ProgressArgs(PercentComplete, LastText));
        }

        /// <summary>
        /// Runs on a thread-pool thread, as System.Threading.Timer callbacks do. Below TotalSeconds
        /// it only reports progress with the last text; at TotalSeconds it stops the timer and runs
        /// the merge.
        /// </summary>
        private void AutoDetectCallback(object source)
        {
            if (++Seconds < TotalSeconds)
                AutoDetectProgress(this, new ProgressArgs(PercentComplete, LastText));
            else
            {
                // The timer is stopped before it is disposed and the property is cleared, so later
                // ticks do not repeat the merge.
                AutoDetectTimer.Change(-1, -1);
                AutoDetectTimer.Dispose();
                AutoDetectTimer = null;
                AutoDetectionComplete(this, new EventArgs());
            }
        }

        /// <summary>
        /// Merges only when a collection was obtained. The Disconnect attempt at the end runs even
        /// without one; if DigitalWatchdogCamera is null, that call throws inside the try and is
        /// ignored.
        /// </summary>
        public void AutoDetectionComplete(object sender, EventArgs e)
        {
            if (AutoDetectedCameras != null)
            {
                //
                // Check autodetect results for new or changed cameras
                //
                foreach (ISDigitalWatchdogCamera autodetectedcamera in AutoDetectedCameras)
                {
                    // Matches by CameraID, the driver's identifier, not by project ID. Cameras
                    // must already be filled by Load.
                    QuickDigitalWatchdogCamera camera = Cameras.Find(x => x.CameraID == autodetectedcamera.CameraID);
                    if (camera == null)
                        Cameras.Add(new QuickDigitalWatchdogCamera(autodetectedcamera, true));
                    else
                    {
                        //
                        // Update fields which may have been changed by au
                        //
                        camera.Name = autodetectedcamera.Name;
                        // A matched camera's name, PTZ flag and URL list come from the detection,
                        // and NewCamera is cleared; the URL list and its changed flag are also set
                        // on the wrapped project camera.
                        camera.PTZEnabled = autodetectedcamera.PTZEnabled;
                        camera.NewCamera = false;
                        camera.DetectedURLs = autodetectedcamera.DetectedURLs;
                        camera.Camera.DetectedURLs = autodetectedcamera.DetectedURLs;
                        camera.Camera.DetectedURLsChanged = true;

                        //
                        // Check presets
                        //
                        ISGenProtoNode autodetectedpresets = autodetectedcamera.FindNodeByAddress("Presets");
                        // Both the detected camera and the matched camera are expected to have a
                        // "Presets" child node.
                        ISGenProtoNode presets = camera.Camera.FindNodeByAddress("Presets");

                        //
                        // Add / Change
                        //
                        foreach (ISGenProtoNode autodetectedpreset in autodetectedpresets)
                        {
                            // Presets are matched by Address. Example: a detected preset at
                            // address 3 with no local preset at 3 becomes a new Preset node; when
                            // a local one exists under another name, it is renamed. Either case
                            // sets PTZPresetsChanged.
                            ISGenProtoNode preset = presets.FindNodeByAddress(autodetectedpreset.Address);
                            if (preset == null)
                            {
                                ISGenProtoNode newpreset = new ISGenProtoNode();
                                newpreset.Address = autodetectedpreset.Address;
                                newpreset.Name = autodetectedpreset.Name;
                                newpreset.NodeType = GenProtoNodeType.Preset;
                                newpreset.Parent = presets;
                                presets.Add(newpreset);
                                camera.Camera.PTZPresetsChanged = true;
                            }
                            else if (preset.Name != autodetectedpreset.Name)
                            {
                                //
                                // Rename
                                //
                                preset.Name = autodetectedpreset.Name;
                                camera.Camera.PTZPresetsChanged = true;
                            }
                        }

                        //
                        // Delete
                        //
                        List<ISGenProtoNode> presetstodelete = new List<ISGenProtoNode>();
                        // Local presets whose Address is absent from the detection are collected
                        // here and removed afterwards, because the list being iterated cannot be
                        // changed during the loop.
                        foreach (ISGenProtoNode preset in presets)
                        {
                            ISGenProtoNode autodetectedpreset = autodetectedpresets.FindNodeByAddress(preset.Address);
                            if (autodetectedpreset == null)
                                presetstodelete.Add(preset);
                        }

                        // Removal waits on HasError, so a failed detection never clears the
                        // camera's presets.
                        if (presetstodelete.Count > 0 && !AutoDetectedCameras.HasError)
                        {
                            foreach (ISGenProtoNode preset in presetstodelete)
                                presets.Remove(preset);
                            camera.Camera.PTZPresetsChanged = true;
                        }
                    }
                }

                //
                // Check for deletd cameras
                //
                List<QuickDigitalWatchdogCamera> todelete = new List<QuickDigitalWatchdogCamera>();
                //
                // Find Deleted
                //
                foreach (QuickDigitalWatchdogCamera camera in Cameras)
                {
                    //
                    // Look in auto detect list
                    //
                    bool foundautodetect = false;
                    foreach (ISDigitalWatchdogCamera autodetectedcamera in AutoDetectedCameras)
                    {
                        if (autodetectedcamera.CameraID == camera.CameraID)
                        {
                            foundautodetect = true;
                            break;
                        }
                    }

                    // A detection that failed is no list of the recorder's cameras.
                    if (!foundautodetect && !AutoDetectedCameras.HasError)
                    {
                        //
                        // remove unused cameras on auto detect
                        //
                        if (camera.Camera.ID != 0)
                        {
                            ISObject orphanedcam = RTU.Project.FindNodeByID(camera.Camera.ID);
                            if (RTU.Project.FindAllObjectsReferencing(orphanedcam).Count == 0)
                                todelete.Add(camera);
                        }
                    }
                }

                // Removal happens after the scan so the Cameras loop above is not changed while it
                // is being enumerated.
                if (todelete.Count > 0)
                {
                    //
                    // Perform delete
                    //
                    foreach (QuickDigitalWatchdogCamera camera in todelete)
                        Cameras.Remove(camera);
                }

                // Marks the progress dialog complete only when a merge ran; the catch in
                // StartAutoDetect is the other place that reports 100.
                AutoDetectProgress(this, new ProgressArgs(100, "Auto detection complete."));
            }

            try
            {
                // Disconnect is found by name on the driver object and any exception from it is
                // ignored. Both references are then cleared, so the next run creates a new driver
                // object and logger.
                MethodInfo discMethod = DigitalWatchdogCamera.GetType().GetMethod("Disconnect");
                 discMethod.Invoke(DigitalWatchdogCamera, new object[] { });
             }
             catch(Exception)
             {
             }
            DigitalWatchdogCamera = null;
            Logger = null;
        }

        /// <summary>
        /// Reports each driver log message at the current percentage, which is 0 until a tick
        /// completes.
        /// </summary>
        private void OutputDebug(object sender, LogMessageArgs args)
        {
            AutoDetectProgress(this, new ProgressArgs(PercentComplete, args.Message));
        }
        /// <summary>
        /// The per-camera fields are not part of this comparison. Camera changes are checked
        /// separately in Changed.
        /// </summary>
        public bool RTUChanged { get { return RTU.Name != InterfaceName || RTU.IPAddress != IPAddress || RTU.Port != Port || RTU.Protocol != Protocol || RTU.Username != Username || RTU.Password != Password || RTU.FirmwareVersion != FirmwareVersion; } }
        /// <summary>
        /// True when RTU-level fields differ, when any camera is flagged changed or new, or when
        /// the camera count differs from the RTU's; the count check is what catches a camera that
        /// was only removed.
        /// </summary>
        public bool Changed()
        {
            if (RTUChanged)
                return true;

            foreach (QuickDigitalWatchdogCamera camera in Cameras)
            {
                if (camera.Changed || camera.NewCamera)
                    return true;
            }

            if (Cameras.Count != RTU.Cameras.Count)
                return true;

            return false;
        }

        /// <summary>
        /// Fills every RTU-level field, then rebuilds Cameras from RTU.Project.Clone of each RTU
        /// camera with NewCamera false. Called again by NeedRefresh, so any unsaved form edits are
        /// replaced.
        /// </summary>
        public void Load()
        {
            InterfaceName = RTU.Name;
            IPAddress = RTU.IPAddress;
            Username = RTU.Username;
            Password = RTU.Password;
            Port = RTU.Port;
            Protocol = RTU.Protocol;
            FirmwareVersion = RTU.FirmwareVersion;

            Cameras = new List<QuickDigitalWatchdogCamera>();
            foreach (ISDigitalWatchdogCamera camera in RTU.Cameras)
                Cameras.Add(new QuickDigitalWatchdogCamera(RTU.Project.Clone(camera, true) as ISDigitalWatchdogCamera, false));
        }

        /// <summary>
        /// A null rtu is ignored. Only RTU-level fields are written; cameras are handled in OnOK.
        /// </summary>
        public void Unload(ISDigitalWatchdogRTU rtu)
        {
            if (rtu != null)
            {
                rtu.Name = InterfaceName;
                rtu.IPAddress = IPAddress;
                rtu.Username = Username;
                rtu.Password = Password;
                rtu.Port = Port;
                rtu.Protocol = Protocol;
                rtu.FirmwareVersion = FirmwareVersion;
            }
        }

        /// <summary>
        /// Copies one camera's connection settings into the shared panel fields.
        /// </summary>
        public void LoadFromCamera(QuickDigitalWatchdogCamera camera)
        {
            DirectConnect = camera.DirectConnect;
            DetectedURL = camera.SelectedURL;
            CustomURL = camera.CustomURL;
            Anonymous = camera.UseAnonymous;
            CameraUsername = camera.Username;
            CameraPassword = camera.Password;
        }

        /// <summary>
        /// Writes the panel fields back into the given camera; the reverse of LoadFromCamera.
        /// </summary>
        public void UnloadIntoCamera(QuickDigitalWatchdogCamera camera)
        {
            camera.DirectConnect = DirectConnect;
            camera.SelectedURL = DetectedURL;
            camera.CustomURL = CustomURL;
            camera.UseAnonymous = Anonymous;
            camera.Username = CameraUsername;
            camera.Password = CameraPassword;
        }

        /// <summary>
        /// Reloads the form when the refreshed object is an ISObject whose HasParent check against
        /// RTU passes, and reports whether it did.
        /// </summary>
        public bool NeedRefresh(object refreshObj)
        {
            if (refreshObj is ISObject)
            {
                if (((ISObject)refreshObj).HasParent(RTU, false))
                {
                    Load();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The row index into Cameras whose settings the panel shows; it starts at 0.
        /// </summary>
        public int SelectedCamera { get; set; }

        /// <summary>
        /// Both values are row indexes. Example: moving from row 0 to row 2 writes the panel back
        /// into Cameras[0] only when some field differs from it, then loads Cameras[2]. An old
        /// index out of range, such as -1 for no selection, skips the write-back.
        /// </summary>
        public void OnCameraSelectionChange(object oldValue, object newValue)
        {
            int old = (int)oldValue;
            if (old >= 0 && old < Cameras.Count &&
                (DirectConnect != Cameras[old].DirectConnect ||
                 DetectedURL != Cameras[old].SelectedURL ||
                 CustomURL != Cameras[old].CustomURL ||
                 Anonymous != Cameras[old].UseAnonymous ||
                 CameraUsername != Cameras[old].Username ||
                 CameraPassword != Cameras[old].Password      
                ))
            {
                UnloadIntoCamera(Cameras[old]);
            }
            SelectedCamera = (int)newValue;
            LoadFromCamera(Cameras[SelectedCamera]);
        }

        /// <summary>
        /// Fills the three lists the host applies to the project: changed clones go to changes, new
        /// objects to adds and project objects to remove to deletes. Nothing is added when
        /// Changed() is false.
        /// </summary>
        public void OnOK(List<object> changes, List<object> adds, List<object> deletes)
        {
            // Commits the panel to the selected camera first, so its edits are seen by Changed()
            // and by the camera loop below.
            if (Cameras != null && Cameras.Count > 0 && SelectedCamera < Cameras.Count && (
                DirectConnect != Cameras[SelectedCamera].DirectConnect ||
                DetectedURL != Cameras[SelectedCamera].SelectedURL ||
                CustomURL != Cameras[SelectedCamera].CustomURL ||
                Anonymous != Cameras[SelectedCamera].UseAnonymous ||
                CameraUsername != Cameras[SelectedCamera].Username ||
                CameraPassword != Cameras[SelectedCamera].Password))
                UnloadIntoCamera(Cameras[SelectedCamera]);
			
            if (!Changed())
                return;

            if (Changed())
            {
                // The RTU is not edited in place; a clone receives the form values and is queued
                // as a change.
                ISDigitalWatchdogRTU rtu = RTU.Project.Clone(RTU, false) as ISDigitalWatchdogRTU;
                Unload(rtu);
                changes.Add(rtu);
            }

            for (int i = 0; i < Cameras.Count; i++)
            {
                // Handle case where new camera was auto detected before refreshing project
                if (!Cameras[i].NewCamera && Cameras[i].Camera.ID == 0)
                {
                    foreach (ISDigitalWatchdogCamera camera in RTU.Cameras)
                    {
                        if (camera.CameraID == Cameras[i].Camera.CameraID)
                        {
                            // The wrapper now holds the RTU's own camera with the same CameraID,
                            // so it is treated as an existing camera below.
                            Cameras[i].Camera = camera;
                            break;
                        }
                    }
                }

                if (Cameras[i].Changed || Cameras[i].NewCamera)
                {
                    // Wrapper fields are written into its camera before it is either added or
                    // cloned.
                    Cameras[i].Unload(Cameras[i].Camera);

                    if (Cameras[i].NewCamera)
                    {
                        // New
                        ISDigitalWatchdogCamera newCamera = Cameras[i].Camera;
                        // A new camera is parented to the RTU's camera list and added as a whole;
                        // NewCamera is cleared so a second OnOK does not add it again.
                        newCamera.Parent = RTU.Cameras;
                        Cameras[i].Unload(newCamera);
                        adds.Add(newCamera);
                        Cameras[i].NewCamera = false;
                    }
                    else
                    {
                        //Changed
                        ISDigitalWatchdogCamera changedCamera = RTU.Project.Clone(Cameras[i].Camera, false) as ISDigitalWatchdogCamera;
                        Cameras[i].Unload(changedCamera);
                        changes.Add(changedCamera);

                        ISGenProtoNode presets = Cameras[i].Camera.FindNodeByAddress("Presets");

                        // The project's own Presets node is found by the ID of the working
                        // camera's node, and new presets are parented to it.
                        ISGenProtoNode changedPresets = RTU.Project.FindNodeByID(presets.ID) as ISGenProtoNode;

                        //Diff the presets
                        foreach (ISGenProtoNode preset in presets)
                        {
                            ISObject foundpreset = null;
                            // A preset with ID 0 is never looked up and is always queued as new.
                            // Example: a preset added during an auto-detect merge has ID 0 and
                            // goes to adds, while a renamed preset with a project ID is cloned and
                            // queued as a change.
                            if (preset.ID != 0)
                                foundpreset = RTU.Project.FindNodeByID(preset.ID);
                            if (foundpreset == null)
                            {
                                // New
                                ISGenProtoNode newpreset = new ISGenProtoNode();
                                newpreset.NodeType = GenProtoNodeType.Preset;
                                newpreset.Address = preset.Address;
                                newpreset.Name = preset.Name;
                                newpreset.Parent = changedPresets;
                                adds.Add(newpreset);
                            }
                            else if (((ISGenProtoNode)foundpreset).Name != preset.Name)
                            {
                                // change
                                ISGenProtoNode changedpreset = RTU.Project.Clone(foundpreset, false) as ISGenProtoNode;
                                changedpreset.Name = preset.Name;
                                changes.Add(changedpreset);
                            }
                        }
                    }
                }
            }

            // Deletion pass over the project's cameras, matched to form cameras by project ID.
            foreach (ISDigitalWatchdogCamera camera in RTU.Cameras)
            {
                bool found = false;
                ISDigitalWatchdogCamera changedCamera = null;
                foreach (QuickDigitalWatchdogCamera c in Cameras)
                {
                    // Once found is true the loop breaks, and changedCamera holds the form's
                    // matching camera.
                    found |= c.Camera != null && c.Camera.ID == camera.ID;
                    if (found)
                    {
                        changedCamera = c.Camera;
                        break;
                    }
                }

                List<ISObject> references = new List<ISObject>();
                if (!found)
                {
                    // A camera removed from the form is deleted only when nothing references it or
                    // any of its presets; one reference to any preset keeps the whole camera.
                    references = RTU.Project.FindAllObjectsReferencing(camera);
                    if (references.Count == 0)
                    {
                        ISGenProtoNode presets = camera.FindNodeByAddress("Presets");

                        foreach (ISGenProtoNode preset in presets)
                        {
                            references = RTU.Project.FindAllObjectsReferencing(preset);
                            found = references.Count > 0;
                            if (found)
                                break;
                        }

                        if (!found)
                            deletes.Add(camera);
                    }
                }
                else if (changedCamera != null)
                {
                    ISGenProtoNode changedPresetNode = changedCamera.FindNodeByAddress("Presets");
                    ISGenProtoNode presetNode = camera.FindNodeByAddress("Presets");

                    // For a camera still on the form, each project preset whose Address is missing
                    // from the form camera's presets is deleted unless something references it.
                    foreach (ISGenProtoNode preset in presetNode)
                    {
                        found = false;
                        foreach (ISGenProtoNode preset2 in changedPresetNode)
                            found |= preset.Address == preset2.Address;
                        if (!found)
                        {
                            references = RTU.Project.FindAllObjectsReferencing(preset);
                            if (references.Count == 0)
                                deletes.Add(preset);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The list starts empty and nothing is added to it, so the method returns null.
        /// </summary>
        public List<PropertyError> Validate()
        {
            List<PropertyError> errors = new List<PropertyError>();
            if (errors.Count > 0)
                return errors;
            return null;
        }

        /// <summary>
        /// Builds the item list for a combo property. Protocol gets HTTP and RTSP. DetectedURL gets
        /// one item per URL of the selected camera, valued by its index, or a single "None
        /// Detected" item valued 0, and stays empty when SelectedCamera is out of range. Combo is
        /// returned for every property.
        /// </summary>
        public UIRuleType GetComboValues(System.Reflection.PropertyInfo property, UIStringTable stringTable, out List<ComboItem> values)
        {
            values = new List<ComboItem>();

            switch (property.Name)
            {
                case "Protocol":
                    values.Add(new ComboItem("HTTP", ProtocolType.Http));
                    values.Add(new ComboItem("RTSP", ProtocolType.Rtsp));
                    break;
                case "DetectedURL":
                    values.Clear();
                    if (SelectedCamera >= 0 && SelectedCamera < Cameras.Count)
                    {
                        if (Cameras[SelectedCamera].DetectedURLs == null || Cameras[SelectedCamera].DetectedURLs.Count == 0)
                            values.Add(new ComboItem("None Detected", 0));
                        else
                        {
                            for(int i = 0; i < Cameras[SelectedCamera].DetectedURLs.Count; ++i)
                                values.Add(new ComboItem(Cameras[SelectedCamera].DetectedURLs[i], i));
                        }
                    }
                    break;

            }

            return UIRuleType.Combo;
        }
    }
}
