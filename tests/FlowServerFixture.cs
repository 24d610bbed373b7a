using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ElectionsPlayer.Tests
{
	/// <summary>
	/// The Flow stand-in (stubs/Flow) run with mono on a free port, reading the test database, with one sample user
	/// (it takes the DatabaseFixture so that the database exists and Globals point at it first)
	/// </summary>
	public class FlowServerFixture : IDisposable
	{
		public const string User = "operator";
		public const string Password = "secret";

		private readonly Process m_objServer;
		private readonly StringBuilder m_sbLog = new StringBuilder();

		public string Url { get; }

		public FlowServerFixture(DatabaseFixture objDatabase)
		{
			// Port 0 has the OS pick a free port. The listener is stopped so the server can bind
			// that port.
			var objPortFinder = new TcpListener(IPAddress.Loopback, 0);
			objPortFinder.Start();
			int nPort = ((IPEndPoint)objPortFinder.LocalEndpoint).Port;
			objPortFinder.Stop();
			Url = "127.0.0.1:" + nPort;

			// Globals were pointed at the test database by DatabaseFixture, which this fixture
			// takes for that reason.
			string strDb = $"Server={Globals.MySQLServer};Database={Globals.DatabaseName};User ID={Globals.MySQLUserid};Password={Globals.MySQLPassword}";
			var objStartInfo = new ProcessStartInfo("mono", $"\"{serverExe()}\" --port {nPort} --db \"{strDb}\" --user {User}:{Password}")
			{
				UseShellExecute = false,
				RedirectStandardOutput = true
			};
			m_objServer = new Process { StartInfo = objStartInfo };
			// Output events come on another thread than Served's reads, so both lock the log.
			m_objServer.OutputDataReceived += (s, e) => { lock (m_sbLog) m_sbLog.AppendLine(e.Data); };
			m_objServer.Start();
			m_objServer.BeginOutputReadLine();
			// The server prints "listening" once it accepts requests. If it does not within 20 s,
			// it is killed and its output is put in the exception.
			if (!Served("listening"))
			{
				Dispose();
				throw new InvalidOperationException("The Flow stand-in did not start: " + m_sbLog);
			}
		}

		/// <summary>Whether the server's log shows this text (it may come a moment after the answer)</summary>
		public bool Served(string strText)
		{
			return SpinWait.SpinUntil(() => { lock (m_sbLog) return m_sbLog.ToString().Contains(strText); }, 20000);
		}

		public void Dispose()
		{
			// Kill on a process that has already exited throws, hence the check.
			if (!m_objServer.HasExited)
				m_objServer.Kill();
			m_objServer.WaitForExit(5000);
			m_objServer.Dispose();
		}

		private static string serverExe()
		{
			DirectoryInfo objDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
			// Walks up from the test output folder to the solution folder.
			while (objDir != null && !File.Exists(Path.Combine(objDir.FullName, "ElectionsPlayer.sln")))
				objDir = objDir.Parent;
			if (objDir == null)
				throw new FileNotFoundException("ElectionsPlayer.sln not found above " + AppDomain.CurrentDomain.BaseDirectory);
			// The newest FlowServer.exe under any build configuration is used. First throws when
			// none has been built.
			return Directory.GetFiles(Path.Combine(objDir.FullName, "stubs", "Flow", "bin"), "FlowServer.exe", SearchOption.AllDirectories)
							.OrderByDescending(File.GetLastWriteTimeUtc).First();
		}
	}
}
