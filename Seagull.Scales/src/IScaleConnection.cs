using System;

namespace Seagull.Scales
{
	/// <summary>
	/// A port to a scale (TCP or serial): opened from its settings, written to, and reporting the
	/// bytes it reads.
	/// </summary>
	public interface IScaleConnection
	{
		event EventHandler<ScaleDataReceivedEventArgs> DataReceived;

		void OpenConnection(PortSettings settings);

		void CloseConnection();

		void Send(byte[] data, int startIndex, int count);
	}
}
