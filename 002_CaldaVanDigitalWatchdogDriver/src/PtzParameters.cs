/*
 * Holds a camera's pan, tilt, zoom and speed as decimals kept inside fixed ranges. An instance is
 * built either with defaults or from a JSON command response. Every write goes through a property
 * setter that clamps the value: pan (X) and tilt (Y) to -1..1, zoom (Z) and speed to 0..1. The
 * step methods add or subtract a fixed step and rely on that clamping to stop at the range edges.
 * A parsed response also carries the device's error fields, which HasError reports on.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace CaldaVan.DigitalWatchdog.Driver
{
    public class PtzParameters
    {
        public const string API_PTZ_COMMAND = "api/ptz";
        public const string API_PTZ_COMMAND_PARAMETER_GET_PRESETS = @"GetPresetsPtzCommand";
        public const string API_PTZ_COMMAND_PARAMETER_GET_DEVICE_POSITION = @"GetDevicePositionPtzCommand";

        /// <summary>
        /// Each step method adds or subtracts one of these amounts, and the setter then clamps the
        /// result. For example, pan at 0.95 plus PAN_STEP gives 1.05, which is stored as 1.0.
        /// </summary>
        public static readonly decimal PAN_STEP = 0.1M;
        public static readonly decimal TILT_STEP = 0.1M;
        public static readonly decimal ZOOM_STEP = 0.01M;
        public static readonly decimal SPEED_STEP = 0.01M;

        private decimal _x;
        private decimal _y;
        private decimal _z;
        private decimal _speed;

        /// <summary>
        /// Defaults centre pan and tilt, set zoom to its lower bound, and set speed to its maximum.
        /// </summary>
        public PtzParameters()
        {
            X = 0.0M;
            Y = 0.0M;
            Z = 0.0M;
            Speed = 1.0M;
        }

        /// <summary>
        /// Copies the error fields and, when a reply is present, the position from the deserialized
        /// response. If the JSON yields null or has no reply, X, Y and Z keep their default of 0.
        /// Parsed positions pass through the clamping setters, so a reply x of 1.5 becomes 1.0.
        /// </summary>
        public PtzParameters(string response)
        {
            OriginalMessage = response;

            using (StringReader sr = new StringReader(response))
            {
                try
                {
                    var result = JsonConvert.DeserializeObject<CommandResult>(response);

                    if (result != null)
                    {
                        Error = result.error;
                        ErrorString = result.errorString;

                        if (result.reply != null)
                        {
                            X = result.reply.x;
                            Y = result.reply.y;
                            Z = result.reply.z;
                        }
                    }                    
                    // Speed is not read from the response and is always reset to 1.0 here.
                    Speed = 1.0M;
                }
                catch (Exception ex)
                {
                    // Any parsing failure is rethrown with the raw response text in the message,
                    // and the original exception is kept as the inner exception.
                    throw new ArgumentException(@"JSON parsing error.  See inner exception or check the format of the response: """ + response + @"""", ex);
                }
            }
        }

        #region Properties

        public string Error { get; set; }

        public string ErrorString { get; set; }

        public bool HasError
        {
            get
            {
                bool error = false;

                // Only ErrorString is checked, so a non-empty Error with a blank ErrorString still
                // reports false.
                error = string.IsNullOrWhiteSpace(ErrorString) ? false : true;

                return error;
            }
        }

        public string OriginalMessage { get; set; }

        public decimal Speed
        {
            get { return _speed; }
            set
            {
                // The value is assigned before it is checked, so an out-of-range input is stored
                // as the nearest bound. For example, 1.01 from IncrementSpeed at 1.0 is stored as
                // 1.0.
                _speed = value;
                if (_speed < 0.0M)
                {
                    _speed = 0.0M;
                }
                else if (_speed > 1.0M)
                {
                    _speed = 1.0M;
                }
            }
        }

        public decimal X
        {
            get { return _x; }
            private set
            {
                _x = value;
                if (_x < -1.0M)
                {
                    _x = -1.0M;
                }
                else if (_x > 1.0M)
                {
                    _x = 1.0M;
                }
            }
        }

        public decimal Y
        {
            get { return _y; }
            private set
            {
                _y = value;
                if (_y < -1.0M)
                {
                    _y = -1.0M;
                }
                else if (_y > 1.0M)
                {
                    _y = 1.0M;
                }
            }
        }

        public decimal Z
        {
            get { return _z; }
            private set
            {
                // Zoom has a lower bound of 0, unlike pan and tilt. For example, 0.005 minus
                // ZOOM_STEP gives -0.005, which is stored as 0.0.
                _z = value;
                if (_z < 0.0M)
                {
                    _z = 0.0M;
                }
                else if (_z > 1.0M)
                {
                    _z = 1.0M;
                }
            }
        }        

        #endregion

        #region Methods

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(@"Pan: " + X);
            sb.Append(@", Tilt: " + Y);
            sb.Append(@", Zoom: " + Z);
            sb.Append(@", Speed: " + Speed);

            return sb.ToString();
        }

        public void IncrementPan()
        {
            X += PAN_STEP;
        }

        public void DecrementPan()
        {
            X -= PAN_STEP;
        }

        public void IncrementSpeed()
        {
            Speed += SPEED_STEP;
        }

        public void DecrementSpeed()
        {
            Speed -= SPEED_STEP;
        }

        public void IncrementTilt()
        {
            Y += TILT_STEP;
        }

        public void DecrementTilt()
        {
            Y -= TILT_STEP;
        }

        public void IncrementZoom()
        {
            Z += ZOOM_STEP;
        }

        public void DecrementZoom()
        {
            Z -= ZOOM_STEP;
        }

        #endregion

        
    }
}
