/*
 * Holds one object record, read from the stream or built by MIMICDecoder.AddObject, with its
 * placement, icon references and the nodes it connects to.
 */
using System;
using System.Collections;

namespace MIMIC
{
    public class MIMICObject
    {
        public UInt16 m_ui16ID = 0;
        /// <summary>
        /// Never null after construction; AddObject replaces it with a copy when attributes are
        /// given.
        /// </summary>
        public Hashtable m_hAttributes = new Hashtable();
        public byte m_byIDMIMIC = 0;
        public byte m_byPriority = 0;
        public byte m_byObjectType = 0;
        public UInt16 m_ui16PlaceX = 0;
        public UInt16 m_ui16PlaceY = 0;
        public byte m_byOpenIcon = 0;
        public byte m_byCloseIcon = 0;
        public byte m_byUndefinedIcon1 = 0;
        public byte m_byUndefinedIcon2 = 0;
        public byte m_byIDConnect = 0;
        public byte m_byOpenLedInd = 0;
        public byte m_byCloseLedInd = 0;
        public UInt16 m_ui16Reserved = 0;
        public UInt16 m_ui16Reserved2 = 0;
        /// <summary>
        /// Created empty in the constructor so AddObject can append nodes without a null check.
        /// </summary>
        public ArrayList m_aNodes;

        public MIMICObject()
        {
            m_aNodes = new ArrayList();
        }
    }
}
