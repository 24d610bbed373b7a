// Stand-in for the SocketMessaging library: a TCP client that tells when data has arrived and when the server has gone.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SocketMessaging
{
	public class TcpClient
	{
		public static TcpClient Connect(IPAddress ipAddress, int nPort)
		{
			Socket sockClient = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			sockClient.Connect(ipAddress, nPort);
			return new TcpClient(sockClient);
		}

		public event EventHandler ReceivedRaw;
		public event EventHandler Disconnected;

		public Socket Socket { get; private set; }
		public bool IsConnected { get; private set; }

		/// <summary>Takes the data that has arrived, at most nMaxBytes</summary>
		public byte[] Receive(int nMaxBytes, SocketFlags eFlags)
		{
			byte[] arrBytes = new byte[Math.Min(nMaxBytes, Math.Max(Socket.Available, 1))];
			int nRead = Socket.Receive(arrBytes, 0, arrBytes.Length, eFlags);
			Array.Resize(ref arrBytes, nRead);
			m_evtRead.Set();
			return arrBytes;
		}

		#region Internals
		private AutoResetEvent m_evtRead = new AutoResetEvent(false);

		private TcpClient(Socket sockClient)
		{
			Socket = sockClient;
			IsConnected = true;
			new Thread(watch) { IsBackground = true, Name = "SocketMessaging.TcpClient" }.Start();
		}

		// Raises ReceivedRaw when data waits (then waits for it to be read) and Disconnected when the server closes
		private void watch()
		{
			try
			{
				while (Socket.Poll(-1, SelectMode.SelectRead) && Socket.Available > 0)
				{
					ReceivedRaw?.Invoke(this, EventArgs.Empty);
					m_evtRead.WaitOne();
				}
			}
			catch (ObjectDisposedException) { }
			catch (SocketException) { }
			IsConnected = false;
			Disconnected?.Invoke(this, EventArgs.Empty);
		}
		#endregion
	}
}
