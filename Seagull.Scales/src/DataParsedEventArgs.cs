using System;

namespace Seagull.Scales
{
	/// <summary>
	/// Argument of ProtocolBase.DataParsed.
	/// </summary>
	public class DataParsedEventArgs : EventArgs
	{
	}
}
