/*
 * Sends GET and POST commands to a Digital Watchdog device's HTTP API through one static
 * HttpClient shared by the whole process. Initialize stores the connection settings, replaces any
 * earlier client, and sets the base address with user info and a Basic Authorization header. It
 * then sets the initialized flag, which Get and Post check before sending. The synchronous Get and
 * Post run the async versions on the thread pool and block on the result. GET failures are
 * recorded in the static Error property and never thrown, while POST failures are logged and
 * rethrown wrapped in a driver exception.
 */
using System;
using System.Collections.Specialized;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using CaldaVan.CommonUtil;
using CaldaVan.DigitalWatchdog.Data;

namespace CaldaVan.DigitalWatchdog.Driver
{
    /// <summary>
    /// Instances hold only the disposed flag, so disposing any instance tears down the one static
    /// client that every caller uses.
    /// </summary>
    public class HttpClientManager : IDisposable
    {
        #region Constants (public)
        /// <summary>
        /// Error is set to exactly this text when a 401 is detected, so callers can compare Error
        /// against this constant.
        /// </summary>
        public const string INVALID_USERNAME_OR_PASSWORD = "Invalid username and/or password.";
        #endregion Constants (public)

        #region Variables (private static)
        private static LoggerBase Logger;

        /// <summary>
        /// Becomes true only at the end of a successful Initialize, and TeardownClient clears it;
        /// Get and Post return "" without sending while it is false.
        /// </summary>
        private static bool _isClientInitialized = false;
        private static HttpClient _client = null;

        /// <summary>
        /// Copies of the last settings passed to Initialize; SetupClient receives the same values
        /// as arguments rather than reading these fields.
        /// </summary>
        private static string _address = "";
        private static int _port = 80;
        private static string _username = "";
        private static string _password = "";
        private static Data.ProtocolType _protocol;
        #endregion Variables (static)

        #region IDisposable implementation
        /// <summary>
        /// This flag is per instance, so a second Dispose on the same instance does nothing, but
        /// Dispose on another instance still tears the shared client down.
        /// </summary>
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// The client is torn down only when disposing is true; with false, only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    TeardownClient();
                }

                this.disposedValue = true;
            }
        }
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }
        #endregion IDisposable support

        #region Public (static)
        public static bool IsInitialized
        {
            get
            {
                return _isClientInitialized;
            }
        }
        #endregion Public (static)

        #region HTTP Client lifecycle management (private static)
        /// <summary>
        /// This must run before any other member, because Logger is only assigned here and every
        /// other method writes to it. Calling it again disposes the previous client and replaces
        /// it.
        /// </summary>
        public static void Initialize(LoggerBase logger, string address, int port, string username, string password, Data.ProtocolType protocol)
        {
            // Logger is assigned before the try block so the catch below can write to it.
            Logger = logger;
            try
            {
                Logger.Write("Call DigitalWatchdog.Driver.HttpClientManager.Initialize(address:" + address + ", port:" + port
                    + ", username:" + username + ", password:*****, protocol:" + protocol + ")");
                _address = address;
                _port = port;
                _username = username;
                _password = password;
                _protocol = protocol;
                // Disposes any previous client and clears the flag; on the first call _client is
                // null, so only the flag is cleared.
                TeardownClient();
                _client = new HttpClient();
                SetupClient(address, port, username, password, protocol);
                // Set last, so a failure in SetupClient leaves the flag false and later Get and
                // Post calls return "" instead of using a half-built client.
                _isClientInitialized = true;
            }
            catch (Exception e)
            {
                Logger.Write("ERROR: " + e.ToString());
                throw new Exception("Digital Watchdog driver failed to initialize.", e);
            }
        }

        /// <summary>
        /// Tears down the HTTP client if it is initialized.
        /// </summary>
        public static void Reset()
        {
            // After Reset, Get and Post return "" until Initialize runs again.
            Logger.Write("Call DigitalWatchdog.Driver.HttpClientManager.Reset()");
            if (_isClientInitialized)
            {
                TeardownClient();
            }
        }

        /// <summary>
        /// Sets up the underlying HttpClient with the given address and basic authentication credentials.
        /// </summary>
        private static void SetupClient(string address, int port, string username, string password, Data.ProtocolType protocol)
        {
            try
            {
                Logger.Write("Call DigitalWatchdog.Driver.HttpClientManager.SetupClient(address:" + address + ", port:" + port
                    + ", username:" + username + ", password:*****, protocol:" + protocol + ")");
                if (_client.BaseAddress == null)
                {
                    UriBuilder baseAddressUriBuilder = new UriBuilder(address);
                    baseAddressUriBuilder.Port = port;
                    baseAddressUriBuilder.UserName = username;
                    baseAddressUriBuilder.Password = password;
                    _client.BaseAddress = baseAddressUriBuilder.Uri;
                }
                // Credentials are sent as a Basic header, e.g. "u:p" is encoded as "dTpw";
                // Encoding.ASCII turns non-ASCII characters into '?', so such characters do not
                // reach the device intact.
                string basicAuthEncodedCredentials = Convert.ToBase64String(Encoding.ASCII.GetBytes(string.Format("{0}:{1}", username, password)));
                AuthenticationHeaderValue basicAuthHeaderValue = new AuthenticationHeaderValue("Basic", basicAuthEncodedCredentials);
                _client.DefaultRequestHeaders.Authorization = basicAuthHeaderValue;
            }
            catch (Exception e)
            {
                Logger.Write("ERROR: " + e.ToString());
                throw new Exception("Digital Watchdog driver failed to set up the HTTP client.", e);
            }
        }

        /// <summary>
        /// Tears down the current HTTP client (if any).
        /// </summary>
        private static void TeardownClient()
        {
            try
            {
                Logger.Write("Call DigitalWatchdog.Driver.HttpClientManager.TeardownClient()");
                // Pending requests are cancelled before disposal; the field still refers to the
                // disposed client afterwards, and only Initialize replaces it.
                if (_client != null)
                {
                    _client.CancelPendingRequests();
                    _client.Dispose();
                }
                // Cleared even when there was no client, so IsInitialized is false after any
                // teardown.
                _isClientInitialized = false;
            }
            catch (Exception e)
            {
                Logger.Write("ERROR: " + e.ToString());
                throw new Exception("Digital Watchdog driver failed to teardown the HTTP client.", e);
            }
        }
        #endregion HTTP Client lifecycle management (private static)

        #region HttpClient instance passthrough methods
        public static string Get(string apiCommand)
        {
            Logger.Write("Call DigitalWatchdog.Driver.HttpClientManager.Get(apiCommand:" + apiCommand + ")");
            if (_isClientInitialized)
            {
                // Task.Run runs GetAsync on the thread pool so that blocking on Result does not
                // wait on the caller's synchronization context; GetAsync catches its own
                // exceptions, so failures show up in Error rather than here.
                return Task.Run<string>((Func<Task<string>>)(() => GetAsync(apiCommand))).Result;
            }

            // When not initialized nothing is sent and Error is left unchanged.
            return "";
        }

        /// <summary>
        /// Not thread safe; only one thread can call this method at a time.
        /// </summary>
        /// <param name="apiCommand"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static string Get(string apiCommand, NameValueCollection parameters)
        {
            Logger.Write("Call DigitalWatchdog.Driver.HttpClientManager.Get(apiCommand:" + apiCommand + 
                ", parameters (count):" + (parameters == null ? "null" : parameters.Count.ToString()) + ")");
            if (_isClientInitialized)
            {
                return Task.Run<string>((Func<Task<string>>)(() => GetAsync(apiCommand, parameters))).Result;
            }

            return "";
        }
        #endregion HttpClient instance passthrough methods

        #region Public error handling methods
        public static bool HasError
        {
            get
            {
                // An Error made only of whitespace counts as no error.
                return !String.IsNullOrWhiteSpace(Error);
            }
        }
        /// <summary>
        /// Shared static state: each GET overwrites it, so with concurrent callers the value
        /// belongs to whichever request wrote last.
        /// </summary>
        public static string Error { get; set; }
        #endregion Error methods (public)

        #region HttpClient instance methods (async, private static)
        private static async Task<string> GetAsync(string apiCommand)
        {
            return await GetAsync(apiCommand, null);
        }

        private static async Task<string> GetAsync(string apiCommand, NameValueCollection parameters)
        {
            string responseString = "";
            try
            {
                // Error is cleared on every GET, so HasError always describes the most recent GET
                // only. A request skipped because its URI is not well formed sets Error and
                // returns "".
                Error = ""; // Clear any errors

                Logger.Write("Call DigitalWatchdog.Driver.HttpClientManager.GetAsync(apiCommand:" + apiCommand + 
                    ", parameters (count):" + (parameters == null ? "null" : parameters.Count.ToString()) + ")");
                // Thrown inside the try, so the catch below turns it into Error and the method
                // returns "".
                if (string.IsNullOrWhiteSpace(apiCommand))
                {
                    throw new ArgumentNullException("apiCommand");
                }

                var requestUri = new Uri(_client.BaseAddress, apiCommand);
                if (parameters != null && parameters.Count > 0)
                {
                    var uriBuilder = new UriBuilder(requestUri);
                    // The query string is whatever parameters.ToString() returns, so the caller
                    // must pass a collection whose ToString yields an encoded query such as
                    // "a=1&b=2".
                    uriBuilder.Query = parameters.ToString();
                    requestUri = uriBuilder.Uri;
                }

                // When this check fails, no request is sent: Error is set and "" is returned.
                if (requestUri.IsWellFormedOriginalString())
                {
                    // The logged URI hides the user name and password taken from the base address.
                    Logger.Write("GET (request): " + MaskUserInfo(requestUri));
                    HttpResponseMessage response = await _client.GetAsync(requestUri);
                    // On a success status the body is returned even when the checks below set
                    // Error, so callers must check HasError as well as the returned text.
                    if (response.IsSuccessStatusCode)
                    {
                        responseString = await response.Content.ReadAsStringAsync();

                        // Write the response to the log (just in case)
                        Logger.Write("GET (response): " + responseString);

                        // Handle any possible errors

                        if (String.IsNullOrWhiteSpace(responseString))
                        {
                            Error = "GET response is empty for API command: " + apiCommand;
                            Logger.Write(Error);
                        }
                        else if (responseString.Contains("<TITLE>Error</TITLE>"))
                        {
                            if (responseString.Contains("401 Unauthorized"))
                            {
                                Error = INVALID_USERNAME_OR_PASSWORD;
                                Logger.Write(Error);
                            }
                            else
                            {
                                Error = responseString;
                                Logger.Write(Error);
                            }
                        }                        
                    }
                    else
                    {
                        // A 401 status, or a reason phrase containing "401 Unauthorized", maps to
                        // the fixed credentials message; any other status stores
                        // response.ToString(), which includes the status line and headers.
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized
                            || (response.ReasonPhrase != null && response.ReasonPhrase.Contains("401 Unauthorized")))
                        {
                            Error = INVALID_USERNAME_OR_PASSWORD;
                        }
                        else
                        {
                            Error = response.ToString();
                        }
                        Logger.Write(Error);
                        response.Dispose();
                    }
                }
                else
                {
                    Error = "GET request URI is not well formed for API command: " + apiCommand;
                    Logger.Write(Error);
                }
            }            
            catch (Exception ex)
            {
                // Error holds the message of the innermost exception in the chain, not the outer
                // wrapper's.
                Error = GetInitialErrorMessage(ex);
                Logger.Write(Error);
            }
            // This is "" on every failure path except a success status whose body signals an
            // error.
            return responseString;
        }

        public static string Post(string apiCommand)
        {
            Logger.Write("Call DigitalWatchdog.Driver.HttpClientManager.Post(apiCommand:" + apiCommand + ")");
            if (_isClientInitialized)
            {
                // PostAsync rethrows, so here Result throws an AggregateException that wraps the
                // driver's exception; unlike GET, Error is not touched.
                return Task.Run<string>((Func<Task<string>>)(() => PostAsync(apiCommand))).Result;
            }

            return "";
        }

        /// <summary>
        /// Not thread safe; only one thread can call this method at a time.
        /// </summary>
        /// <param name="apiCommand"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static string Post(string apiCommand, NameValueCollection parameters)
        {
            Logger.Write("Call DigitalWatchdog.Driver.HttpClientManager.Post(apiCommand:" + apiCommand + 
                ", parameters (count):" + (parameters == null ? "null" : parameters.Count.ToString()) + ")");
            if (_isClientInitialized)
            {
                return Task.Run<string>((Func<Task<string>>)(() => PostAsync(apiCommand, parameters))).Result;
            }

            return "";
        }

        private static async Task<string> PostAsync(string apiCommand)
        {
            return await PostAsync(apiCommand, null);
        }

        private static async Task<string> PostAsync(string apiCommand, NameValueCollection parameters)
        {
            try
            {
                Logger.Write("Call DigitalWatchdog.Driver.HttpClientManager.PostAsync(apiCommand:" + apiCommand + 
                    ", parameters (count):" + (parameters == null ? "null" : parameters.Count.ToString()) + ")");
                if (string.IsNullOrWhiteSpace(apiCommand))
                {
                    throw new ArgumentNullException("apiCommand");
                }

                var requestUri = new Uri(_client.BaseAddress, apiCommand);
                string responseString = "";
                if (parameters != null && parameters.Count > 0)
                {
                    var uriBuilder = new UriBuilder(requestUri);
                    uriBuilder.Query = parameters.ToString();
                    requestUri = uriBuilder.Uri;
                }

                if (requestUri.IsWellFormedOriginalString())
                {
                    Logger.Write("POST (request): " + MaskUserInfo(requestUri));
                    // The POST is sent with no body. The response body is read and returned
                    // whatever the status code, so a device error page comes back as an ordinary
                    // result.
                    HttpResponseMessage response = await _client.PostAsync(requestUri, null);
                    responseString = await response.Content.ReadAsStringAsync();                    
                    Logger.Write("POST (response): " + responseString);
                }
                else
                {
                    // Caught by the handler below and rethrown wrapped, like every other POST
                    // failure.
                    throw new UriFormatException("POST request URI is not well formed for API command: " + apiCommand);
                }
                return responseString;
            }
            catch (Exception e)
            {
                Logger.Write("ERROR: " + e.ToString());
                throw new Exception("Digital Watchdog driver failed to run the HTTP POST (async) command.", e);
            }
        }

        private static string MaskUserInfo(Uri requestUri)
        {
            if (string.IsNullOrEmpty(requestUri.UserInfo))
            {
                return requestUri.AbsoluteUri;
            }
            return requestUri.AbsoluteUri.Replace(requestUri.UserInfo, "<username>:<password>");
        }

        /// <summary>
        /// Follows InnerException recursively and returns the innermost message; a null exception
        /// gives "".
        /// </summary>
        private static string GetInitialErrorMessage(Exception ex)
        {
            string error = "";

            if (ex != null)
            {
                if (ex.InnerException == null)
                {
                    error = ex.Message;
                }
                else if (ex != null)
                {
                    error = GetInitialErrorMessage(ex.InnerException);
                }
            }

            return error;
        }
        #endregion HttpClient instance methods (async, private static)
    }
}
