using System;

namespace Seagull.Scales
{
	/// <summary>
	/// Bytes read from or sent to a scale. The bytes are copied, so a reader that reuses its
	/// buffer does not change them under a listener.
	/// </summary>
	public class ScaleDataReceivedEventArgs : EventArgs
	{
		private byte[] m_dataBuffer;
		private int m_count;

		public ScaleDataReceivedEventArgs(byte[] data, int count)
		{
			m_dataBuffer = new byte[count];
			Array.Copy(data, m_dataBuffer, count);
			m_count = count;
		}

		public byte[] DataBuffer
		{
			get { return m_dataBuffer; }
		}

		public int Count
		{
			get { return m_count; }
		}
	}
}
