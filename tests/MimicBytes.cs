/*
 * Test helper that builds a mimic body in memory. The record methods append tagged records to a
 * buffer and count them, Draw and Line set wallpaper pixels, and ToArray writes the header with
 * those counts, then the wallpaper, the records and a trailer. Calls chain, and the counts and
 * pixels keep accumulating, so ToArray and Decode can be called more than once. Decode sets the
 * upper-left coordinate before calling SetData.
 */
using System.IO;
using System.Text;

namespace MIMIC.Tests
{
    /// <summary>Writes a mimic body, the bytes that SetData(Stream) reads.</summary>
    public class MimicBytes
    {
        public const int ICON_BYTES = 4;
        /// <summary>
        /// Public so that a test can declare a size that differs from the 2560 bytes that are
        /// always written.
        /// </summary>
        public ushort m_ui16WallpaperSize = 2560;
        /// <summary>
        /// 128 columns of 20 bytes each; every byte holds 8 rows with the top row in the high bit,
        /// giving 160 rows.
        /// </summary>
        private readonly byte[] m_aWallpaper = new byte[2560];
        private readonly MemoryStream m_Records = new MemoryStream();
        private readonly BinaryWriter m_Writer;
        private byte m_byObjects, m_byIcons, m_byDynData, m_byAlarms;

        public MimicBytes()
        {
            m_Writer = new BinaryWriter(m_Records);
        }

        /// <summary>Sets the pixels marked X in the rows, whose upper-left lies at (x, y).</summary>
        public MimicBytes Draw(int x, int y, params string[] rows)
        {
            for (int r = 0; r < rows.Length; r++)
            {
                for (int c = 0; c < rows[r].Length; c++)
                {
                    if (rows[r][c] == 'X')
                    {
                        // Example: pixel (22, 19) is byte 22 * 20 + 19 / 8 = 442, with mask 0x80
                        // >> 3 = 0x10.
                        m_aWallpaper[(x + c) * 20 + (y + r) / 8] |= (byte)(0x80 >> ((y + r) % 8));
                    }
                }
            }
            return this;
        }

        /// <summary>Sets the pixels from (x0, y0) to (x1, y1), a horizontal or vertical line.</summary>
        public MimicBytes Line(int x0, int y0, int x1, int y1)
        {
            // Both ends are inclusive; if x0 > x1 or y0 > y1, nothing is drawn.
            for (int x = x0; x <= x1; x++)
            {
                for (int y = y0; y <= y1; y++)
                {
                    this.Draw(x, y, "X");
                }
            }
            return this;
        }

        public MimicBytes Object(byte byID, byte byType, ushort ui16X, ushort ui16Y, byte byOpen = 1, byte byClose = 2, byte byUndefined1 = 3, byte byUndefined2 = 4)
        {
            m_byObjects++;
            // Tag 0x0101 starts an object record, which BinaryWriter writes little-endian; the 7
            // after the ID is the priority the tests read back.
            m_Writer.Write((ushort)0x0101);
            m_Writer.Write(new byte[] { byID, 7, byType });
            m_Writer.Write(ui16X);
            m_Writer.Write(ui16Y);
            m_Writer.Write(new byte[] { byOpen, byClose, byUndefined1, byUndefined2, 0, 0, 0 });
            m_Writer.Write(0);
            return this;
        }

        public MimicBytes DynData(byte byID)
        {
            m_byDynData++;
            // Tag 0x0103 starts a dynamic data record: ID, type 5, four zero bytes, height 8 and
            // width 16.
            m_Writer.Write((ushort)0x0103);
            m_Writer.Write(new byte[] { byID, 5, 0, 0, 0, 0, 8, 16 });
            m_Writer.Write(0);
            return this;
        }

        public MimicBytes Alarm(string sGreen, string sRed)
        {
            m_byAlarms++;
            // Tag 0x0104 starts an alarm record: LED mode 1, two 16-character texts, then off
            // colour 2 and on colour 3.
            m_Writer.Write((ushort)0x0104);
            m_Writer.Write((byte)1);
            m_Writer.Write(Encoding.ASCII.GetBytes(sGreen.PadRight(16) + sRed.PadRight(16)));
            m_Writer.Write(new byte[] { 2, 3, 0, 0 });
            return this;
        }

        public MimicBytes Icon(byte byIconID, byte byHeight, byte byWidth)
        {
            m_byIcons++;
            m_Writer.Write((ushort)0x0102);
            // Tag 0x0102 precedes these fields, in the order ID, height, width and bitmap size,
            // matching the parameter order.
            m_Writer.Write(new byte[] { byIconID, byHeight, byWidth, ICON_BYTES });
            m_Writer.Write(new byte[ICON_BYTES]);
            m_Writer.Write(0);
            return this;
        }

        /// <summary>The four icons that objects refer to by default, 1 to 4 by position.</summary>
        public MimicBytes Icons(byte byHeight, byte byWidth)
        {
            // ID 0 makes the decoder number these icons by position, 1 to 4, which are the default
            // icons of Object.
            return this.Icon(0, byHeight, byWidth).Icon(0, byHeight, byWidth).Icon(0, byHeight, byWidth).Icon(0, byHeight, byWidth);
        }

        public byte[] ToArray()
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);
            writer.Write(Encoding.ASCII.GetBytes("MIMIC V2".PadRight(400)));
            // Configuration version 2, the four counts, then display type 1.
            writer.Write(new byte[] { 2, m_byObjects, m_byIcons, m_byDynData, m_byAlarms, 1 });
            writer.Write((ushort)ICON_BYTES);
            writer.Write(m_ui16WallpaperSize);
            writer.Write((ushort)160);
            writer.Write(m_aWallpaper);
            // A zero int separates the wallpaper from the records.
            writer.Write(0);
            writer.Write(m_Records.ToArray());
            // trailer: a tag that starts no section, and the word after it
            writer.Write((ushort)0);
            writer.Write((ushort)1);
            return body.ToArray();
        }

        public MIMICDecoder Decode(int iUpperLeftX = 0, int iUpperLeftY = 0)
        {
            MIMICDecoder decoder = new MIMICDecoder();
            decoder.SetUpperLeftCoordinate(iUpperLeftX, iUpperLeftY);
            // The offset must be set before SetData for node positions to include it.
            decoder.SetData(new MemoryStream(this.ToArray()));
            return decoder;
        }
    }
}
