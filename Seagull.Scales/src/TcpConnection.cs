using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Seagull.Scales
{
	/// <summary>
	/// Owns one TCP socket to a scale and one background thread that reads from it and raises
	/// DataReceived for each nonempty read.
	/// </summary>
	public class TcpConnection : IScaleConnection
	{
		private Socket _socket;
		private Thread _threadDataReceive;
		private volatile bool _stopReceivingData;

		private object _tcpPortSyncObject = new object();
		private object eventSyncObject = new object();
		private object _receiveDataThreadSyncObject = new object();

		private event EventHandler<ScaleDataReceivedEventArgs> _dataReceivedEvent;

		/// <summary>
		/// Stops and waits up to 5 seconds for any previous reader before starting a new one, so at
		/// most one reader is started through this method at a time.
		/// </summary>
		private void CreateReceiveDataThread()
		{
			lock(_receiveDataThreadSyncObject)
			{
				if (_threadDataReceive != null)
				{
					_stopReceivingData = true;
					if (_threadDataReceive.IsAlive)
					{
						_threadDataReceive.Join(5000);
					}
					_threadDataReceive = null;
				}
				// Reset only after the old thread has been joined or timed out, otherwise the new
				// thread could see the stop flag still set and exit at once.
				_stopReceivingData = false;

				_threadDataReceive = new Thread(new ThreadStart(DoReceiveScaleData));
				// A background thread does not keep the process alive if CloseConnection is never
				// called.
				_threadDataReceive.IsBackground = true;

				//	Get the current culture and assign it to the thread so that
				//	the thread knows where to get data resources from.
				_threadDataReceive.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

				_threadDataReceive.Start();
			}
		}

		/// <summary>
		/// Runs until the stop flag is set, the peer closes or the socket throws; closing the
		/// socket is what unblocks Receive.
		/// </summary>
		private void DoReceiveScaleData()
		{
			try
			{
				// One buffer is reused for every read, so a handler that runs after the next
				// Receive may see newer bytes in it.
				var bytes = new byte[4096];
				Socket socket = _socket;
				while (socket != null && !_stopReceivingData)
				{
					// Receive blocks; a zero return means the peer closed, and the loop then ends.
					int numberOfBytesReceived = socket.Receive(bytes, SocketFlags.None);
					if (numberOfBytesReceived == 0)
					{
						break;
					}
					if (numberOfBytesReceived > 0)
					{
						lock(eventSyncObject)
						{
							if (_dataReceivedEvent != null)
							{
								// Each handler is started asynchronously, so a slow listener does
								// not stall the read loop and handlers may run out of order.
								foreach (Delegate handler in _dataReceivedEvent.GetInvocationList())
								{
									var dataReceivedHandler = (EventHandler<ScaleDataReceivedEventArgs>)handler;
									dataReceivedHandler.BeginInvoke(this, new ScaleDataReceivedEventArgs(bytes, numberOfBytesReceived), null, null);
								}
							}
						}
					}
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			catch (SocketException)
			{
				//	Because we close the socket as a means of stopping the data receive thread, we
				//	catch the exception that arises because of this. No logging necessary.
			}
		}

		/// <summary>
		/// Add and remove take the same lock the reader holds while dispatching, so the listener
		/// list is not changed mid-dispatch.
		/// </summary>
		public event EventHandler<ScaleDataReceivedEventArgs> DataReceived
		{
			add
			{
				lock(eventSyncObject)
				{
					_dataReceivedEvent += value;
				}
			}

			remove
			{
				lock(eventSyncObject)
				{
					_dataReceivedEvent -= value;
				}
			}
		}

		/// <summary>
		/// Tries each resolved address in turn and keeps the first socket that connects; throws
		/// TcpPortConnectionException if none does.
		/// </summary>
		public void OpenConnection(PortSettings settings)
		{
			lock(_tcpPortSyncObject)
			{
				// Expects CloseConnection between opens; in release builds the old socket
				// reference is simply overwritten.
				Debug.Assert(_socket == null);

				_socket = null;

				// The settings must be TcpPortSettings; any other type makes this null and the
				// next line throws.
				var tcpPortSettings = settings as TcpPortSettings;

				//  Get all IPAddress objects associated with this host/ip
				IPHostEntry host = Dns.GetHostEntry(tcpPortSettings.HostNameOrIpAddress);
				foreach (IPAddress address in host.AddressList)
				{
					//  Create the endpoint
					IPEndPoint ipe = new IPEndPoint(address, tcpPortSettings.PortNumber);

					//  Create the socket attached to this endpoint
					Socket tempSocket = new Socket(ipe.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

					try
					{
						//  Connect
						tempSocket.Connect(ipe);
					}
					catch
					{
						if (tempSocket != null)
						{
							tempSocket.Close();
						}
						// A failed address is not fatal; the next one in the list is tried.
						continue;
					}

					//  Exit if successful
					if (tempSocket.Connected)
					{
						_socket = tempSocket;
						// The reader starts only after _socket is assigned, since it reads that
						// field.
						CreateReceiveDataThread();
						break;
					}
					else
					{
						tempSocket.Close();
					}
				}

				if (_socket == null)
				{
					string exceptionMessage = string.Format("Cannot connect to host: {0}, port: {1}", tcpPortSettings.HostNameOrIpAddress,
						tcpPortSettings.PortNumber);
					throw new TcpPortConnectionException(exceptionMessage);
				}
			}
		}

		/// <summary>
		/// Sets the stop flag before closing so the SocketException from the blocked Receive ends
		/// the reader quietly.
		/// </summary>
		public void CloseConnection()
		{
			lock(_tcpPortSyncObject)
			{
				_stopReceivingData = true;
				if (_socket != null)
				{
					_socket.Close();
					_socket = null;
				}
			}
		}

		/// <summary>
		/// Does nothing when no connection is open rather than throwing.
		/// </summary>
		public void Send(byte[] data, int startIndex, int count)
		{
			lock(_tcpPortSyncObject)
			{
				if (_socket != null)
				{
					_socket.Send(data, startIndex, count, SocketFlags.None);
				}
			}
		}

		public class TcpPortConnectionException : ApplicationException
		{
			public TcpPortConnectionException(string message) : base(message) { }
		}
	}
}
