// Replacement for the outside CRC helper, written from its callers (JannerOnline): only the
// CRC-16/MODBUS code that they ask for (reflected polynomial 0xA001, initial value 0xFFFF).
namespace Seagull.Scales
{
	public class CRCTool
	{
		public enum CRCCode
		{
			CRC16_Modus
		}

		private ushort[] m_table;
		private ushort m_initialValue;

		public void Init(CRCCode code)
		{
			m_initialValue = 0xFFFF;
			m_table = new ushort[256];
			for (int i = 0; i < 256; i++)
			{
				ushort value = (ushort)i;
				for (int bit = 0; bit < 8; bit++)
				{
					value = (value & 1) != 0 ? (ushort)((value >> 1) ^ 0xA001) : (ushort)(value >> 1);
				}
				m_table[i] = value;
			}
		}

		/// <summary>
		/// Table-driven checksum of the whole array.
		/// </summary>
		public ulong crctable(byte[] data)
		{
			ushort crc = m_initialValue;
			foreach (byte b in data)
			{
				crc = (ushort)((crc >> 8) ^ m_table[(crc ^ b) & 0xFF]);
			}
			return crc;
		}
	}
}
