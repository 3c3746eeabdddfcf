using System.Diagnostics;

namespace Seagull.Scales
{
	/// <summary>
	/// The trace source of the scale library; its listeners come from the program's config file.
	/// </summary>
	public static class LogUtility
	{
		private static TraceSource m_traceSource = new TraceSource("Seagull.Scales");

		public static TraceSource TraceSource
		{
			get { return m_traceSource; }
		}
	}
}
