using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

using FakeScale;
using Xunit;

namespace Seagull.Scales.Tests
{
	/// <summary>
	/// The three jobs through ScaleCommunicator, against the fake scale on a free loopback port.
	/// </summary>
	public class ScaleCommunicatorTests
	{
		/// <summary>
		/// One fake scale and one communicator. Published weights queue up from the event so
		/// WaitFor can take them on the test thread.
		/// </summary>
		private sealed class Session : IDisposable
		{
			private readonly BlockingCollection<WeightUpdatedEventArgs> m_updates = new BlockingCollection<WeightUpdatedEventArgs>();
			private readonly FakeScaleServer m_scale;
			private readonly TcpListener m_silentScale;
			public readonly ScaleCommunicator Communicator = new ScaleCommunicator();
			public readonly TareMethod TareMethod;

			public Session(string protocolName, TareMethod tareMethod = TareMethod.Default, bool silent = false)
			{
				int port;
				if (silent)
				{
					// Port 0 lets the OS pick a free port. The listener never answers, so the
					// communicator gets no reply.
					m_silentScale = new TcpListener(IPAddress.Loopback, 0);
					m_silentScale.Start();
					port = ((IPEndPoint)m_silentScale.LocalEndpoint).Port;
				}
				else
				{
					m_scale = new FakeScaleServer(protocolName, 12.5, "kg");
					port = m_scale.Start(0);
				}
				ProtocolBase protocol = null;
				// The last matching entry wins. An unknown name leaves protocol null, and Clone
				// then throws.
				foreach (ProtocolBase entry in ProtocolHelper.SupportedProtocols.Values)
				{
					if (entry.GetType().Name == protocolName)
					{
						protocol = entry;
					}
				}
				ScaleDefinition definition = new ScaleDefinition();
				definition.PortSettings = new TcpPortSettings { HostNameOrIpAddress = "127.0.0.1", PortNumber = port };
				definition.ProtocolSettings.PollingInterval = 50;
				definition.ProtocolSettings.TareMethod = tareMethod;
				Communicator.WeightUpdated += (sender, e) => m_updates.Add(e);
				// StartConnection reports the tare method it settled on, for example UseScale for
				// JannerOnline with Default.
				TareMethod = Communicator.StartConnection((IScale)protocol.Clone(), definition, false);
			}

			/// <summary>
			/// Waits for a published weight with this net and tare (null net: no weight).
			/// </summary>
			public WeightUpdatedEventArgs WaitFor(double? net, double tare = 0)
			{
				// One 3-second deadline covers all takes. The remaining time is clamped at zero
				// because TryTake throws on a negative timeout.
				DateTime end = DateTime.Now.AddSeconds(3);
				WeightUpdatedEventArgs e;
				while (m_updates.TryTake(out e, end - DateTime.Now > TimeSpan.Zero ? end - DateTime.Now : TimeSpan.Zero))
				{
					// Non-matching updates are skipped, such as those published before a tare
					// takes effect. The values compared (12.5, 0) are exact in binary, so equality
					// holds.
					if (net == null ? e.Weight == null : e.Weight != null && e.Weight.Value == net && e.TareWeight.Value == tare)
					{
						return e;
					}
				}
				throw new TimeoutException("No weight " + net + " with tare " + tare);
			}

			public void Dispose()
			{
				Communicator.StopConnection();
				if (m_scale != null)
				{
					m_scale.Stop();
				}
				if (m_silentScale != null)
				{
					m_silentScale.Stop();
				}
			}
		}

		[Fact]
		public void ReadsTheScaleContinuously()
		{
			using (Session session = new Session("MT_SICS_1"))
			{
				WeightUpdatedEventArgs first = session.WaitFor(12.5);
				Assert.Equal(Weight.WeightUnits.Kilograms, first.Weight.Units);
				Assert.True(first.Stable);
				Assert.Equal(WeightCommandType.ImmediateWeight, first.WeightCommandType);
				session.WaitFor(12.5);
			}
		}

		[Fact]
		public void TaresAndClearsTareWithTheScaleCommands()
		{
			using (Session session = new Session("JannerOnline"))
			{
				Assert.Equal(TareMethod.UseScale, session.TareMethod);
				session.WaitFor(12.5);
				session.Communicator.Tare();
				// The fake scale holds 12.5 kg, so after a tare the net is 0 and the tare 12.5.
				session.WaitFor(0, 12.5);
				session.Communicator.ClearTareWeight();
				session.WaitFor(12.5);
			}
		}

		[Fact]
		public void TaresAndClearsTareInSoftware()
		{
			using (Session session = new Session("Scanvaegt", TareMethod.Simulate))
			{
				Assert.Equal(TareMethod.Simulate, session.TareMethod);
				session.WaitFor(12.5);
				session.Communicator.Tare();
				session.WaitFor(0, 12.5);
				session.Communicator.ClearTareWeight();
				session.WaitFor(12.5);
			}
		}

		[Fact]
		public void SilentScaleGivesNoWeightAfterTheTimeout()
		{
			using (Session session = new Session("MT_SICS_1", silent: true))
			{
				// After the timeout the published weight is null and not stable.
				Assert.False(session.WaitFor(null).Stable);
			}
		}

		[Fact]
		public void ReaderEndsWhenTheScaleClosesTheConnection()
		{
			TcpListener scale = new TcpListener(IPAddress.Loopback, 0);
			scale.Start();
			TcpConnection connection = new TcpConnection();
			connection.OpenConnection(new TcpPortSettings { HostNameOrIpAddress = "127.0.0.1", PortNumber = ((IPEndPoint)scale.LocalEndpoint).Port });
			// The scale accepts and closes at once. The reader thread must see the end of the
			// stream and finish within 2 s. The thread is reached through the private
			// _threadDataReceive field.
			scale.AcceptTcpClient().Close();
			Thread reader = (Thread)typeof(TcpConnection).GetField("_threadDataReceive", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connection);
			Assert.True(reader.Join(2000));
			connection.CloseConnection();
			scale.Stop();
		}
	}
}
