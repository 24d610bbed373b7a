// Stand-in for the Flow (BLCore) server: an HTTP listener on 127.0.0.1 that answers the blade/ endpoints
// ElectionsPlayer's DbBlade requests for Flow sign-in and dynamic playlists, and logs each request to stdout.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FlowServer
{
	public static class Program
	{
		const string USAGE = "usage: mono FlowServer.exe [--port 8090] [--db \"Server=127.0.0.1;Database=elections;User ID=elections;Password=elections\"]" +
							 " --user NAME:PASSWORD [--user NAME:PASSWORD ...] [--apikey KEY]";

		static readonly object s_objLogLock = new object();

		public static int Main(string[] args)
		{
			int nPort = 8090;
			string strDb = "Server=127.0.0.1;Database=elections;User ID=elections;Password=elections";
			string strApiKey = null;
			var dictUsers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			if (args.Length % 2 != 0)
				return usage("each option takes one value");
			for (int i = 0; i < args.Length; i += 2)
			{
				string strValue = args[i + 1];
				int nSep = strValue.IndexOf(':');
				switch (args[i])
				{
					case "--port":
						if (!int.TryParse(strValue, out nPort))
							return usage("--port takes a number");
						break;
					case "--db":
						strDb = strValue;
						break;
					case "--apikey":
						strApiKey = strValue;
						break;
					case "--user":
						if (nSep < 1)
							return usage("--user takes NAME:PASSWORD");
						dictUsers[strValue.Substring(0, nSep)] = strValue.Substring(nSep + 1);
						break;
					default:
						return usage("unknown option '" + args[i] + "'");
				}
			}
			if (dictUsers.Count == 0)
				return usage("give at least one --user NAME:PASSWORD");

			var objEndpoints = new Endpoints(strDb, dictUsers);
			var objListener = new HttpListener();
			objListener.Prefixes.Add($"http://127.0.0.1:{nPort}/");
			objListener.Start();
			log($"Flow stand-in listening on http://127.0.0.1:{nPort}/ for {dictUsers.Count} user(s)" + (strApiKey != null ? ", api key required" : ""));

			while (objListener.IsListening)
			{
				HttpListenerContext objCtx = objListener.GetContext();
				ThreadPool.QueueUserWorkItem(_ => answer(objCtx, objEndpoints, strApiKey));
			}
			return 0;
		}

		static int usage(string strWhy)
		{
			Console.Error.WriteLine(strWhy);
			Console.Error.WriteLine(USAGE);
			return 2;
		}

		static void answer(HttpListenerContext objCtx, Endpoints objEndpoints, string strApiKey)
		{
			string strPath = objCtx.Request.Url.AbsolutePath.Trim('/');
			NameValueCollection nvcQuery = new NameValueCollection(objCtx.Request.QueryString);
			if (objCtx.Request.HasEntityBody) // a posted form (the sign-in) counts as more arguments
				using (var sr = new StreamReader(objCtx.Request.InputStream, Encoding.UTF8))
					nvcQuery.Add(HttpUtility.ParseQueryString(sr.ReadToEnd()));
			JObject jResponse;
			try
			{
				if (strApiKey != null && nvcQuery["api_key"] != strApiKey)
					jResponse = Endpoints.Error("missing or wrong api_key");
				else
					jResponse = objEndpoints.Answer(strPath, nvcQuery);
			}
			catch (Exception exc)
			{
				jResponse = Endpoints.Error(exc.Message);
			}

			// The password and api key stay out of the log
			string strArgs = string.Join("&", nvcQuery.AllKeys.Where(k => k != null && k != "p" && k != "api_key" && k != "format")
															   .Select(k => k + "=" + nvcQuery[k]));
			log($"{objCtx.Request.HttpMethod} /{strPath}" + (strArgs.Length > 0 ? "?" + strArgs : "") + " -> " + shorten(jResponse.ToString(Formatting.None)));

			byte[] data = Encoding.UTF8.GetBytes(jResponse.ToString(Formatting.None));
			try
			{
				objCtx.Response.ContentType = "application/json; charset=utf-8";
				objCtx.Response.ContentLength64 = data.Length;
				objCtx.Response.OutputStream.Write(data, 0, data.Length);
				objCtx.Response.Close();
			}
			catch (Exception exc)
			{
				log("Could not send the answer: " + exc.Message);
			}
		}

		static string shorten(string strText)
		{
			return strText.Length <= 300 ? strText : strText.Substring(0, 300) + "...";
		}

		static void log(string strMsg)
		{
			lock (s_objLogLock)
				Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + strMsg);
		}
	}
}
