/*
 * Command-line tool that decodes one mimic and prints each decoded part to standard output, one
 * line per item. It takes either a mimic body file, optionally shifted by an upper-left
 * coordinate, or an archive together with the ar program that unpacks it and the object type it
 * must match. After decoding, it reads the header, objects, dynamic data fields, alarms, icons,
 * ground symbols, triangle, nodes and busbars back from the same decoder. Exit code 2 means wrong
 * usage, 1 a failure while decoding, and 0 success.
 */
using System;
using System.Collections;
using System.IO;

namespace MIMIC.Example
{
    /// <summary>
    /// Decodes a mimic and prints it. Usage: Example MIMIC-BODY-FILE [UPPER-LEFT-X UPPER-LEFT-Y]
    /// or Example ARCHIVE AR.EXE OBJECT-TYPE.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // One argument is a body file; three are either a body file with two coordinates or an
            // archive, an ar program and an object type.
            if (args.Length != 1 && args.Length != 3)
            {
                Console.Error.WriteLine("usage: Example MIMIC-BODY-FILE [UPPER-LEFT-X UPPER-LEFT-Y]");
                Console.Error.WriteLine("       Example ARCHIVE AR.EXE OBJECT-TYPE");
                return 2;
            }
            MIMICDecoder decoder = new MIMICDecoder();
            int iUpperLeftX = 0;
            try
            {
                // A second argument that is not an integer selects archive mode, so 'Example
                // dev.ar ar.exe ABC100' goes here while 'Example body.bin 100 200' goes to the
                // else branch.
                if (args.Length == 3 && !int.TryParse(args[1], out iUpperLeftX))
                {
                    decoder.SetData(args[0], args[1], args[2]);
                }
                else
                {
                    if (args.Length == 3)
                    {
                        // The offset is set before SetData, the same order MimicBytes.Decode uses;
                        // a non-integer third argument makes int.Parse throw here, which ends with
                        // exit code 1.
                        decoder.SetUpperLeftCoordinate(iUpperLeftX, int.Parse(args[2]));
                    }
                    using (FileStream stream = File.OpenRead(args[0]))
                    {
                        decoder.SetData(stream);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a file that can't be opened, prints only its message and
                // skips all the output below.
                Console.Error.WriteLine(ex.Message);
                return 1;
            }

            MIMICHeader header = decoder.GetHeader();
            // The text fields are fixed width, so trailing NULs and spaces are trimmed before
            // printing.
            Console.WriteLine("Header: version '{0}', configuration {1}, {2} objects, {3} icons, {4} dynamic data fields, {5} alarms, display type {6}, icon bytes {7}, rows {8}",
                              header.m_sVersion.TrimEnd('\0', ' '), header.m_byConfVers, header.m_byObjAmount, header.m_byIconAmount,
                              header.m_byDynAmount, header.m_byAlarmAmount, header.m_byDisplayType, header.m_ui16MaxBitms, header.m_ui16Rows);
            foreach (MIMICObject o in decoder.GetObjects())
            {
                Console.WriteLine("Object {0}: type {1} at ({2}, {3}), icons {4}/{5}/{6}/{7}, nodes: {8}", o.m_byIDMIMIC, o.m_byObjectType,
                                  o.m_ui16PlaceX, o.m_ui16PlaceY, o.m_byOpenIcon, o.m_byCloseIcon, o.m_byUndefinedIcon1, o.m_byUndefinedIcon2, Names(o.m_aNodes));
            }
            foreach (MIMICDynDataObject d in decoder.GetDynDataObjects())
            {
                Console.WriteLine("Dynamic data {0}: type {1} at ({2}, {3}), {4} x {5}", d.m_byIDMIMIC, d.m_byObjectType, d.m_ui16PlaceX, d.m_ui16PlaceY, d.m_byWidth, d.m_byHeight);
            }
            foreach (MIMICAlarm a in decoder.GetAlarms())
            {
                Console.WriteLine("Alarm: LED mode {0}, green '{1}', red '{2}', colours {3}/{4}", a.m_byLedMode, a.m_sLedTextGreen.TrimEnd('\0', ' '),
                                  a.m_sLedTextRed.TrimEnd('\0', ' '), a.m_byOffColor, a.m_byOnColor);
            }
            foreach (MIMICIcon i in decoder.GetIcons())
            {
                Console.WriteLine("Icon {0}: {1} x {2}, size {3}", i.m_byIconID, i.m_byWidth, i.m_byHeight, i.m_bySize);
            }
            foreach (Ground g in decoder.GetGroundSymbols())
            {
                Console.WriteLine("Ground: {0} at ({1}, {2})", g.m_eDirection, g.m_iPosX, g.m_iPosY);
            }
            Triangle t = decoder.GetTriangleSymbol();
            // A mimic may have no triangle, and a found triangle may have no node, hence both null
            // checks.
            if (t != null)
            {
                Console.WriteLine("Triangle: {0} at ({1}, {2}), node {3}", t.m_eDirection, t.m_iPosX, t.m_iPosY, t.m_Node == null ? "none" : t.m_Node.m_sNodeName);
            }
            foreach (Node n in decoder.GetNodes())
            {
                Console.WriteLine("Node {0} at ({1}, {2})", n.m_sNodeName, n.m_iX, n.m_iY);
            }
            foreach (Busbar b in decoder.GetBusbars())
            {
                Console.WriteLine("Busbar {0}: {1}", b.m_sBusbarName, Names(b.m_aNodes));
            }
            return 0;
        }

        /// <summary>
        /// Joins the node names with commas; an empty list prints as an empty string.
        /// </summary>
        private static string Names(ArrayList nodes)
        {
            ArrayList names = new ArrayList();
            foreach (Node n in nodes)
            {
                names.Add(n.m_sNodeName);
            }
            return string.Join(", ", names.ToArray());
        }
    }
}
