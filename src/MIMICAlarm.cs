/*
 * Holds one alarm record read from the mimic stream: an LED mode, green and red texts of fixed
 * byte length, and off and on colors.
 */
using System;

namespace MIMIC
{
    public class MIMICAlarm
    {
        /// <summary>
        /// SetAlarmData reads exactly this many ASCII bytes for each of the two LED texts.
        /// </summary>
        private const int MIMIC_ALARM_TEXTSIZE = 16;
        public int GetAlarmTextSize()
        {
            return MIMIC_ALARM_TEXTSIZE;
        }

        public UInt16 m_ui16ID = 0;
        public byte m_byLedMode = 0;
        public string m_sLedTextGreen = "";
        public string m_sLedTextRed = "";
        public byte m_byOffColor = 0;
        public byte m_byOnColor = 0;
        public UInt16 m_ui16Reserved = 0;
    }
}
