// Example of the scales library: connects to a scale over TCP, prints each weight it reports,
// and optionally tares after the first reading.
// usage: ScaleExample.exe <host> <port> <protocol> [tare] [seconds]
// The protocol is a catalogue name ("Mettler Toledo (MT-SICS Level 1)") or its class (MT_SICS_1).
using System;
using System.Globalization;
using System.Linq;
using System.Threading;

using Seagull.Scales;

namespace ScaleExample
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 3)
			{
				Console.Error.WriteLine("usage: ScaleExample.exe <host> <port> <protocol> [tare] [seconds]");
				return 2;
			}
			string name = args[2];
			if (!ProtocolHelper.SupportedProtocols.ContainsKey(name))
			{
				name = ProtocolHelper.SupportedProtocols.Where(p => p.Value.GetType().Name == name).Select(p => p.Key).FirstOrDefault();
				if (name == null)
				{
					Console.Error.WriteLine("Unknown protocol. Known: " + string.Join(", ", ProtocolHelper.SupportedProtocols.Keys));
					return 2;
				}
			}
			IScale protocol = (IScale)ProtocolHelper.SupportedProtocols[name].Clone();
			bool tare = args.Contains("tare");
			int seconds = args.Skip(3).Where(a => a != "tare").Select(a => int.Parse(a, CultureInfo.InvariantCulture)).DefaultIfEmpty(3).First();

			ScaleDefinition definition = new ScaleDefinition();
			definition.PortSettings = new TcpPortSettings { HostNameOrIpAddress = args[0], PortNumber = int.Parse(args[1], CultureInfo.InvariantCulture) };
			// A scale without a tare command is tared in software.
			definition.ProtocolSettings.TareMethod = protocol.HasTareCommand ? TareMethod.Default : TareMethod.Simulate;

			ManualResetEvent firstReading = new ManualResetEvent(false);
			ScaleCommunicator communicator = new ScaleCommunicator();
			communicator.WeightUpdated += (sender, e) =>
			{
				if (e.Weight == null)
				{
					Console.WriteLine("no weight");
					return;
				}
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "net {0} {1}, tare {2} {3}, {4}",
					e.Weight.Value, Weight.GetLocalizedUnitName(e.Weight.Units),
					e.TareWeight.Value, Weight.GetLocalizedUnitName(e.TareWeight.Units),
					e.Stable ? "stable" : "unstable"));
				firstReading.Set();
			};

			Console.WriteLine("Protocol: {0}; tare method: {1}", name, communicator.StartConnection(protocol, definition, false));
			if (tare && firstReading.WaitOne(seconds * 1000))
			{
				Console.WriteLine("tare");
				communicator.Tare();
			}
			Thread.Sleep(seconds * 1000);
			communicator.StopConnection();
			return 0;
		}
	}
}
