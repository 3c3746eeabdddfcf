// Device stand-in: a fake scale on loopback TCP. It is not the scale's firmware; it answers one
// protocol's weight, tare and clear-tare commands from the weight it is started with.
using System;
using System.Globalization;
using System.Threading;

namespace FakeScale
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 3)
			{
				Console.Error.WriteLine("usage: FakeScale.exe <port> <MT_SICS_0|MT_SICS_1|JannerOnline|Scanvaegt> <weight> [unit]");
				return 2;
			}
			int port = int.Parse(args[0], CultureInfo.InvariantCulture);
			double weight = double.Parse(args[2], CultureInfo.InvariantCulture);
			string unit = args.Length > 3 ? args[3] : "kg";

			FakeScaleServer server = new FakeScaleServer(args[1], weight, unit);
			port = server.Start(port);
			Console.WriteLine("Fake scale ({0}, {1} {2}) listening on 127.0.0.1:{3}", args[1], args[2], unit, port);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
