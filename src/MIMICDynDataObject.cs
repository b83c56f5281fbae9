/*
 * Holds one dynamic data record read from the stream: MIMIC ID, type, position, height, width and
 * reserved words; CheckIDs requires unique MIMIC IDs.
 */
using System;

namespace MIMIC
{
    public class MIMICDynDataObject
    {
        public UInt16 m_ui16ID = 0;
        public byte m_byIDMIMIC = 0;
        public byte m_byObjectType = 0;
        public UInt16 m_ui16PlaceX = 0;
        public UInt16 m_ui16PlaceY = 0;
        public byte m_byHeight = 0;
        public byte m_byWidth = 0;
        public UInt16 m_ui16Reserved = 0;
        public UInt16 m_ui16Reserved2 = 0;
    }
}
