/*
 * Holds the header read from the start of a mimic stream, including a 400-byte version text and
 * the packed wallpaper.
 */
using System;

namespace MIMIC
{
    public class MIMICHeader
    {
        public const int VERSION_TEXTSIZE = 400;
        /// <summary>
        /// 2560 bytes = 128 columns × 20 bytes, each byte holding 8 of the 160 rows.
        /// </summary>
        public const ushort WALLPAPER_SIZE = 2560;

        public int GetVersionTextSize()
        {
            return VERSION_TEXTSIZE;
        }

        public ushort GetWallpaperSize()
        {
            return WALLPAPER_SIZE;
        }

        public string m_sVersion = "";
        public byte m_byConfVers = 0;
        public byte m_byObjAmount = 0;
        public byte m_byIconAmount = 0;
        public byte m_byDynAmount = 0;
        public byte m_byAlarmAmount = 0;
        public byte m_byDisplayType = 0;
        /// <summary>
        /// Byte length of every icon bitmap that follows.
        /// </summary>
        public UInt16 m_ui16MaxBitms = 0;
        /// <summary>
        /// The stream's size word is only compared with WALLPAPER_SIZE; this field sets how many
        /// bytes are read.
        /// </summary>
        public UInt16 m_ui16WallpaperSize = WALLPAPER_SIZE;
        public UInt16 m_ui16Rows = 0;
        public byte[] m_aWallpaper;
        public UInt16 m_ui16Reserved = 0;
        public UInt16 m_ui16Reserved2 = 0;
    }
}
