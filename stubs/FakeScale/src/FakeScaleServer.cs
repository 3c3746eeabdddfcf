// Device stand-in: a fake scale on loopback TCP. It is not the scale's firmware; it answers one
// protocol's weight, tare and clear-tare commands from the weight it was given. The gross weight
// stays as given; a tare takes the gross as tare (net 0), a clear tare sets the tare back to 0.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using Seagull.Scales;

namespace FakeScale
{
	public class FakeScaleServer
	{
		private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

		private readonly string m_protocol;
		private readonly string m_unit;
		private readonly object m_syncObject = new object();
		private double m_gross;
		private double m_tare;
		private TcpListener m_listener;
		private readonly List<TcpClient> m_clients = new List<TcpClient>();

		public FakeScaleServer(string protocol, double weight, string unit)
		{
			if (protocol != "MT_SICS_0" && protocol != "MT_SICS_1" && protocol != "JannerOnline" && protocol != "Scanvaegt")
			{
				throw new ArgumentException("Unknown protocol: " + protocol);
			}
			m_protocol = protocol;
			m_gross = weight;
			m_unit = unit;
		}

		/// <summary>
		/// Listens on 127.0.0.1 (port 0 picks a free one) and returns the port.
		/// </summary>
		public int Start(int port)
		{
			m_listener = new TcpListener(IPAddress.Loopback, port);
			m_listener.Start();
			Thread acceptThread = new Thread(AcceptClients);
			acceptThread.IsBackground = true;
			acceptThread.Start();
			return ((IPEndPoint)m_listener.LocalEndpoint).Port;
		}

		public void Stop()
		{
			m_listener.Stop();
			lock (m_clients)
			{
				foreach (TcpClient client in m_clients)
				{
					client.Close();
				}
			}
		}

		private void AcceptClients()
		{
			try
			{
				while (true)
				{
					TcpClient client = m_listener.AcceptTcpClient();
					lock (m_clients)
					{
						m_clients.Add(client);
					}
					Thread clientThread = new Thread(Serve);
					clientThread.IsBackground = true;
					clientThread.Start(client);
				}
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private void Serve(object state)
		{
			TcpClient client = (TcpClient)state;
			try
			{
				NetworkStream stream = client.GetStream();
				StringBuilder pending = new StringBuilder();
				byte[] buffer = new byte[1024];
				int count;
				while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					pending.Append(Encoding.ASCII.GetString(buffer, 0, count));
					string command;
					while ((command = NextCommand(pending)) != null)
					{
						byte[] reply = Answer(command);
						if (reply != null)
						{
							stream.Write(reply, 0, reply.Length);
						}
					}
				}
			}
			catch (System.IO.IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			finally
			{
				client.Close();
			}
		}

		/// <summary>
		/// Takes one whole command off the front of the input: a CR LF line (MT-SICS), a
		/// "&lt;...&gt;" frame (Janner) or one byte (Scanvaegt).
		/// </summary>
		private string NextCommand(StringBuilder pending)
		{
			string text = pending.ToString();
			int length;
			if (m_protocol == "Scanvaegt")
			{
				length = text.Length > 0 ? 1 : 0;
			}
			else if (m_protocol == "JannerOnline")
			{
				length = text.IndexOf('>') + 1;
			}
			else
			{
				length = text.IndexOf("\r\n", StringComparison.Ordinal);
				length = length < 0 ? 0 : length + 2;
			}
			if (length == 0)
			{
				return null;
			}
			pending.Remove(0, length);
			return text.Substring(0, length);
		}

		private byte[] Answer(string command)
		{
			lock (m_syncObject)
			{
				switch (m_protocol)
				{
					case "JannerOnline":
						return Encoding.ASCII.GetBytes(AnswerJanner(command));
					case "Scanvaegt":
						return command == "P" ? ScanvaegtFrame(m_gross, m_tare, m_unit) : null;
					default:
						return Encoding.ASCII.GetBytes(AnswerSics(command.TrimEnd('\r', '\n')));
				}
			}
		}

		private string AnswerSics(string command)
		{
			bool level1 = m_protocol == "MT_SICS_1";
			switch (command)
			{
				case "S":
				case "SI":
					return string.Format(Invariant, "S S {0,10:0.000} {1}\r\n", m_gross - m_tare, m_unit);
				case "T":
					if (!level1) break;
					m_tare = m_gross;
					return string.Format(Invariant, "T S {0,10:0.000} {1}\r\n", m_tare, m_unit);
				case "TA":
					if (!level1) break;
					return string.Format(Invariant, "TA A {0,10:0.000} {1}\r\n", m_tare, m_unit);
				case "TAC":
					if (!level1) break;
					m_tare = 0;
					return "TAC A\r\n";
			}
			return "ES\r\n";
		}

		private string AnswerJanner(string command)
		{
			switch (command)
			{
				case "<RM1>":
				case "<RN1>":
					return JannerFrame(m_gross, m_tare, m_unit) + "\r\n";
				case "<TA1>":
					m_tare = m_gross;
					return "<00>\r\n";
				case "<TC1>":
					m_tare = 0;
					return "<00>\r\n";
				case "<SS1>":
					return "<00>\r\n";
			}
			return "<01>\r\n";
		}

		/// <summary>
		/// 64 characters: '&lt;', code 00, '0' (stable), 18 filler digits, '1' (valid), gross, tare
		/// and net in 8 characters each, a 2-character unit, 6 filler digits, the CRC-16/MODBUS of
		/// characters 1..54 as 8 decimal digits, '&gt;'.
		/// </summary>
		public static string JannerFrame(double gross, double tare, string unit)
		{
			string body = string.Format(Invariant, "000{0}1{1,8:0.000}{2,8:0.000}{3,8:0.000}{4}000000",
				new string('0', 18), gross, tare, gross - tare, unit.PadRight(2).Substring(0, 2));
			CRCTool crcTool = new CRCTool();
			crcTool.Init(CRCTool.CRCCode.CRC16_Modus);
			ulong crc = crcTool.crctable(Encoding.ASCII.GetBytes(body));
			return "<" + body + crc.ToString("D8", Invariant) + ">";
		}

		/// <summary>
		/// 18 bytes: STX, status (0x20 stable, 0x08 net, 0x01 lb), '0', 5 weight digits, exponent
		/// digit, sign ('1' negative), 5 tare digits, XOR of bytes 1..14 as two nibbles + 64, ETX.
		/// A value is digits * 10^exponent / 1000.
		/// </summary>
		public static byte[] ScanvaegtFrame(double gross, double tare, string unit)
		{
			double net = gross - tare;
			int exponent = 0;
			while (Math.Round(Math.Max(Math.Abs(net), tare) * 1000 / Math.Pow(10, exponent)) > 99999)
			{
				exponent++;
			}
			byte status = (byte)(0x20 | 0x08 | (unit == "lb" ? 0x01 : 0x00));
			string text = string.Format(Invariant, "{0}{1}{2}{3}{4}",
				'0',
				Digits(Math.Abs(net), exponent),
				(char)('0' + exponent),
				net < 0 ? '1' : '0',
				Digits(tare, exponent));
			byte[] frame = new byte[18];
			frame[0] = 0x02;
			frame[1] = status;
			Encoding.ASCII.GetBytes(text, 0, text.Length, frame, 2);
			byte checkSum = frame[1];
			for (int i = 2; i < 15; i++)
			{
				checkSum ^= frame[i];
			}
			frame[15] = (byte)((checkSum >> 4) + 64);
			frame[16] = (byte)((checkSum & 0x0F) + 64);
			frame[17] = 0x03;
			return frame;
		}

		private static string Digits(double value, int exponent)
		{
			return ((long)Math.Round(value * 1000 / Math.Pow(10, exponent))).ToString("D5", Invariant);
		}
	}
}
