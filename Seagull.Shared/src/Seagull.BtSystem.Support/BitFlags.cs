// A set of numbered flags: callers pass the flag number (1, 2, 3 ...), not a mask, so
// flag 3 is its own bit and does not overlap flags 1 and 2 (see DataAccess.DbFlags).
namespace Seagull.BtSystem.Support
{
    public class BitFlags
    {
        private int m_flags;

        public int Flags
        {
            get { return m_flags; }
            set { m_flags = value; }
        }

        public bool Test(int flag)
        {
            return (m_flags & Mask(flag)) != 0;
        }

        public void Toggle(int flag, bool bOnOff)
        {
            if (bOnOff)
                m_flags |= Mask(flag);
            else
                m_flags &= ~Mask(flag);
        }

        public void Clear()
        {
            m_flags = 0;
        }

        private static int Mask(int flag)
        {
            return 1 << flag;
        }
    }
}
