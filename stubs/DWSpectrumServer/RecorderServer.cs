// Stand-in for the DW Spectrum recorder: its HTTP API as far as the driver asks it, answered from
// a JSON data file read anew at each request, behind HTTP Basic login.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace DWSpectrumServer
{
	public class RecorderServer : IDisposable
	{
		private readonly HttpListener _listener = new HttpListener();
		private readonly string _authorization;
		private readonly string _dataFile;
		private volatile bool _closed;

		/// <param name="dataFile">JSON with "version", "cameras" (as the recorder lists them) and
		/// "presets" (an array of id and name for each camera id).</param>
		public RecorderServer(string address, int port, string username, string password, string dataFile)
		{
			_authorization = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(username + ":" + password));
			_dataFile = dataFile;
			_listener.Prefixes.Add("http://" + address + ":" + port + "/");
			_listener.Start();
			new Thread(Listen) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			_closed = true;
			_listener.Close();
		}

		private void Listen()
		{
			try
			{
				while (!_closed)
					Answer(_listener.GetContext());
			}
			catch (Exception) when (_closed)
			{
			}
		}

		private void Answer(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			string body;
			if (context.Request.Headers["Authorization"] != _authorization)
			{
				response.StatusCode = 401;
				response.AddHeader("WWW-Authenticate", "Basic realm=\"DW Spectrum\"");
				body = "Unauthorized";
			}
			else
			{
				JObject data = JObject.Parse(File.ReadAllText(_dataFile));
				// Only these three paths are answered and any other gets 404, where the real
				// recorder serves a much wider API; the data file is read again at every request.
				switch (context.Request.Url.AbsolutePath)
				{
					case "/api/moduleInformation":
						body = Reply(new JObject { ["version"] = data["version"] });
						break;
					case "/ec2/getCamerasEx":
						body = data["cameras"].ToString();
						break;
					case "/api/ptz":
						body = Ptz(data, context.Request.QueryString);
						break;
					default:
						response.StatusCode = 404;
						body = "Not found";
						break;
				}
			}

			byte[] bytes = Encoding.UTF8.GetBytes(body);
			response.ContentType = "application/json";
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}

		private static string Ptz(JObject data, NameValueCollection query)
		{
			string cameraId = query["cameraId"];
			// GetPresetsPtzCommand is the only PTZ command handled here; the real recorder also
			// takes commands that move the camera.
			if (query["command"] != "GetPresetsPtzCommand")
				return Failure("Unsupported PTZ command: " + query["command"]);
			if (!data["cameras"].Any(x => (string)x["id"] == cameraId))
				return Failure("Camera not found: " + cameraId);
			return Reply(data["presets"]?[cameraId] ?? new JArray());
		}

		private static string Reply(JToken reply)
		{
			return new JObject { ["error"] = "0", ["errorString"] = "", ["reply"] = reply }.ToString();
		}

		private static string Failure(string text)
		{
			return new JObject { ["error"] = "1", ["errorString"] = text, ["reply"] = JValue.CreateNull() }.ToString();
		}
	}
}
