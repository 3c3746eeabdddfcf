using System;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace Seagull.Scales
{
	/// <summary>
	/// A scale on a serial port (System.IO.Ports): opened from SerialPortSettings, read by one
	/// background thread that raises DataReceived for each nonempty read.
	/// </summary>
	public class SerialConnection : IScaleConnection
	{
		private SerialPort m_serialPort;
		private Thread m_receiveThread;
		private volatile bool m_stopReceivingData;
		private object m_portSyncObject = new object();

		public event EventHandler<ScaleDataReceivedEventArgs> DataReceived;

		public void OpenConnection(PortSettings settings)
		{
			lock (m_portSyncObject)
			{
				SerialPortSettings serialPortSettings = (SerialPortSettings)settings;
				m_serialPort = new SerialPort(serialPortSettings.PortName, serialPortSettings.BaudRate, serialPortSettings.Parity, serialPortSettings.DataBits, serialPortSettings.StopBits);
				m_serialPort.Handshake = serialPortSettings.Handshake;
				m_serialPort.ReadTimeout = 100;
				m_serialPort.Open();

				m_stopReceivingData = false;
				m_receiveThread = new Thread(DoReceiveScaleData);
				m_receiveThread.IsBackground = true;
				m_receiveThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
				m_receiveThread.Start(m_serialPort);
			}
		}

		public void CloseConnection()
		{
			lock (m_portSyncObject)
			{
				m_stopReceivingData = true;
				if (m_serialPort != null)
				{
					m_serialPort.Close();
					m_serialPort = null;
				}
			}
		}

		public void Send(byte[] data, int startIndex, int count)
		{
			lock (m_portSyncObject)
			{
				if (m_serialPort != null)
				{
					m_serialPort.Write(data, startIndex, count);
				}
			}
		}

		private void DoReceiveScaleData(object port)
		{
			SerialPort serialPort = (SerialPort)port;
			byte[] bytes = new byte[4096];
			while (!m_stopReceivingData)
			{
				int numberOfBytesReceived;
				try
				{
					numberOfBytesReceived = serialPort.Read(bytes, 0, bytes.Length);
				}
				catch (TimeoutException)
				{
					continue;
				}
				catch (Exception e)
				{
					if (e is IOException || e is InvalidOperationException || e is ObjectDisposedException)
					{
						// The port was closed or lost; CloseConnection stops the thread this way.
						break;
					}
					throw;
				}

				EventHandler<ScaleDataReceivedEventArgs> handler = DataReceived;
				if (numberOfBytesReceived > 0 && handler != null)
				{
					handler(this, new ScaleDataReceivedEventArgs(bytes, numberOfBytesReceived));
				}
			}
		}
	}
}
