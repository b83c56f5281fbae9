/*
 * Holds one icon record: ID, height, width, a size byte and a bitmap whose length is the header's
 * m_ui16MaxBitms.
 */
using System;

namespace MIMIC
{
    public class MIMICIcon
    {
        public UInt16 m_ui16ID = 0;
        public byte m_byIconID = 0;
        public byte m_byHeight = 0;
        public byte m_byWidth = 0;
        public byte m_bySize = 0;
        public byte[] m_aIcon;
        public UInt16 m_ui16Reserved = 0;
        public UInt16 m_ui16Reserved2 = 0;
    }
}
