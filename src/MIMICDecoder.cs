/*
 * Decodes a mimic binary into a header, a 128×160 bit wallpaper, objects, dynamic data objects,
 * alarms and icons, then derives ground, triangle, node and busbar data from them. SetData(string,
 * string, string) copies an archive into a Temp folder, runs the extractor there, builds a file
 * table from the extracted .log listing and feeds the first mimic.bin entry of the extracted .bin
 * file into SetData(Stream). SetData(Stream) reads the header and then record sections in fixed
 * order, validates IDs and icons, and hands the wallpaper to SymbolFinder and NodeFinder. The Add
 * and Set methods let callers build or extend the same lists in code; nodes are shared by exact
 * name through m_aNodes. SetUpperLeftCoordinate only takes effect if called before
 * SetData(Stream).
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Diagnostics;

namespace MIMIC
{
    public class MIMICDecoder
    {
        /// <summary>
        /// One byte per pixel, 0 or 1, indexed [x, y] with x below 128 and y below 160; null until
        /// SetHeaderData fills it.
        /// </summary>
        private byte[,] m_aWallpaper = null;

        private const int WALLPAPER_WIDTH = 128;
        private const int WALLPAPER_HEIGHT = 160;
        
        private MIMICHeader m_Header = null;
        private ArrayList m_aMIMICObjects = null;
        /// <summary>
        /// Objects whose type is outside the accepted set in SetData(Stream); kept apart so
        /// CheckIDs, CheckIcons and node finding never see them.
        /// </summary>
        private ArrayList m_aMIMICUnknownObjects = null;
        private ArrayList m_aMIMICDynDataObjects = null;
        private ArrayList m_aMIMICAlarms = null;
        private ArrayList m_aMIMICIcons = null;
        /// <summary>
        /// Built from the ID word that ended the record sections (low half) and the word after it
        /// (high half).
        /// </summary>
        private uint m_ui32Reserved = 0;

        /// <summary>
        /// Replaced wholesale by SymbolFinder in SetData(Stream); SetGroundSymbols appends to it.
        /// </summary>
        private ArrayList m_aGroundSymbols = null;
        /// <summary>
        /// Only one triangle is kept; null until found in the wallpaper or set by
        /// SetTriangleSymbol.
        /// </summary>
        private Triangle m_TriangleSymbol = null;
        /// <summary>
        /// Nodes shared by exact name between objects, grounds and the triangle; SetData(Stream)
        /// replaces the whole list with the node finder's result.
        /// </summary>
        private ArrayList m_aNodes = null;
        private ArrayList m_aBusbars = null;
        /// <summary>
        /// True when the Temp folder was there before unpacking; in that case it is left in place
        /// instead of deleted.
        /// </summary>
        private bool m_bTempFolderExisted = false;
        /// <summary>
        /// Passed to NodeFinder.FindNodes together with m_iUpperLeftY; both keep their value until
        /// set again.
        /// </summary>
        private int m_iUpperLeftX = 0;
        private int m_iUpperLeftY = 0;
        


        /// <summary>
        /// Every list starts empty so the Add and Set methods work without any decoding first; the
        /// wallpaper and triangle stay null.
        /// </summary>
        public MIMICDecoder()
        {
            m_Header = new MIMICHeader();
            m_aMIMICObjects = new ArrayList();
            m_aMIMICUnknownObjects = new ArrayList();
            m_aMIMICDynDataObjects = new ArrayList();
            m_aMIMICAlarms = new ArrayList();
            m_aMIMICIcons = new ArrayList();
            m_aGroundSymbols = new ArrayList();
            m_aNodes = new ArrayList();
            m_aBusbars = new ArrayList();
        }

        public void SetUpperLeftCoordinate(int iX, int iY)
        {
            m_iUpperLeftX = iX;
            m_iUpperLeftY = iY;
        }

        /// <summary>
        /// Unpacks the archive, reads its file table, picks the first mimic.bin row and decodes
        /// from that row's offset in the extracted .bin file. The finally block removes the Temp
        /// folder only if this call created it, and ignores any error while deleting.
        /// </summary>
        public void SetData(string sARFile, string sAR_EXE, string sObjectTypeName)
        {
            ArrayList arFilesTable = new ArrayList();

            string sTempDirectory = this.UnpackARFile(sARFile, sAR_EXE);
            // UnpackARFile returns an empty string for every failure, including the case where a
            // .prj file appears after extraction.
            if (sTempDirectory == "")
            {
                throw new Exception("Couldn't unpack ar file");
            }
            try
            {
                // The archive is read under its own file name inside the Temp folder.
                this.ReadARFileReferences(Path.Combine(sTempDirectory, Path.GetFileName(sARFile)), sObjectTypeName, ref arFilesTable);
                if (arFilesTable.Count == 0)
                {
                    // Reached when the .log listing has no valid "path,size" line.
                    throw new Exception("Ar file doesn't contain files");
                }

                int iMimicSize = 0;
                int iMimicOffset = 0;
                // The name match ignores case; if no row is named mimic.bin, offset and size stay
                // 0 and decoding starts at the beginning of the .bin file.
                foreach (string[] asFile in arFilesTable)
                {
                    if (asFile[1].ToLower() == "mimic.bin")
                    {
                        // take the first mimic-bin
                        if (iMimicSize != 0)
                        {
                            // A later mimic.bin row stops the scan once one was taken; a first row
                            // with size 0 leaves iMimicSize at 0, so a later row replaces it.
                            break;
                        }
                        else
                        {
                            // The table row is { path, name, offset, size }.
                            iMimicOffset = int.Parse(asFile[2]);
                            iMimicSize = int.Parse(asFile[3]);
                        }
                    }
                }

                // The offset is the running sum of the sizes of the files listed before it in the
                // .log, taken as a position in this one .bin file.
                StreamReader reader = new StreamReader(Path.Combine(sTempDirectory, Path.GetFileNameWithoutExtension(sARFile) + ".bin"));
                try
                {
                    reader.BaseStream.Seek(iMimicOffset, SeekOrigin.Begin);
                    // Only the start position is set; reading then goes as far as the record
                    // layout in SetData(Stream) needs, and iMimicSize is not consulted.
                    this.SetData(reader.BaseStream);
                }
                finally
                {
                    reader.Close();
                }
            }
            finally
            {
                try
                {
                    // The whole folder is deleted recursively only when UnpackARFile created it.
                    if (m_bTempFolderExisted)
                    {
                    }
                    else
                    {
                        Directory.Delete(sTempDirectory, true);
                    }
                }
                catch
                {}
            }
        }

        /// <summary>
        /// Scans the given text file for OBJTYPE lines and throws on a type mismatch, then reads
        /// the sibling .log file, whose lines look like "path,size", into rows { path, name,
        /// offset, size } with offsets as running sums of the sizes.
        /// </summary>
        private void ReadARFileReferences(string sARFile, string sObjectTypeName, ref ArrayList arFilesTable)
        {
            string sARFileName = sARFile;
            // A missing file that isn't a .txt falls back to the first .bin file in the same
            // folder; with no .bin file, "renamedAR" is thrown.
            if (!File.Exists(sARFileName) && Path.GetExtension(sARFileName) != ".txt")
            {
                //This happens if the ar file is renamed because of an older ar version
                string[] asBinFiles = Directory.GetFiles(Directory.GetParent(sARFileName).FullName, "*.bin");
                if (asBinFiles.Length > 0)
                {
                    sARFileName = asBinFiles[0];
                }
                else
                {
                    throw new Exception("renamedAR");
                }
            }
            StreamReader reader = new StreamReader(sARFileName);
            string sLine;
            try
            {
                while ((sLine = reader.ReadLine()) != null)
                {
                    // Matches OBJTYPE anywhere in the line, ignoring case.
                    if (sLine.ToUpper().IndexOf("OBJTYPE") >= 0)
                    {
                        // Lines of 9 characters or fewer hold no type to compare and are skipped.
                        if (sLine.Length > 9)
                        {
                            // Compares up to three characters starting at column 10 with the first
                            // three characters of the type name; a shorter part on either side
                            // differs from a longer one.
                            if (string.Compare(sLine.ToUpper(), 10, sObjectTypeName.ToUpper(), 0, 3, StringComparison.Ordinal) != 0)
                            {
                                reader.Close();
                                // A single mismatching OBJTYPE line aborts the whole load.
                                throw new Exception("incompatibleIEDTypes");
                            }
                        }
                    }
                }
                reader.Close();
            }
            finally
            {
                reader.Dispose();
            }

            // The .log name comes from whichever file was actually read, so the .bin fallback also
            // changes which .log is opened.
            sARFileName = Path.Combine(Path.GetDirectoryName(sARFileName), Path.GetFileNameWithoutExtension(sARFileName) + ".log");
            reader = new StreamReader(sARFileName);
            try
            {
                string[] asFileData;
                string sFile, sFilePath;
                int iFileSize;
                int iOffset = 0;

                while ((sLine = reader.ReadLine()) != null)
                {
                    asFileData = sLine.Split(',');
                    // Lines without exactly one comma, or with an empty size, are skipped and do
                    // not advance the offset.
                    if (asFileData.Length != 2)
                    {
                        continue;
                    }
                    if (asFileData[1].Length <= 0)
                    {
                        continue;
                    }
                    // A size that isn't a whole number makes int.Parse throw, and the exception
                    // leaves SetData.
                    iFileSize = int.Parse(asFileData[1]);
                    // Example: "a\b\mimic.bin" splits into {a, b, mimic.bin}; the name is the last
                    // part and the path joins every part after the first, giving "b\mimic.bin".
                    asFileData = asFileData[0].Split('\\');
                    sFile = asFileData[asFileData.Length - 1];
                    sFilePath = string.Join("\\", asFileData, 1, asFileData.Length - 1);

                    string[] asTableLine = new string[4] { sFilePath, sFile, iOffset.ToString(), iFileSize.ToString() };
                    arFilesTable.Add(asTableLine);
                    // Example: sizes 100 then 50 give offsets 0 and 100 for the two rows.
                    iOffset += iFileSize;
                }
                reader.Close();
            }
            finally
            {
                reader.Dispose();
            }
        }

        /// <summary>
        /// Copies the archive and the given extractor (as AR.EXE) into a Temp folder beside the
        /// archive, runs "ar.exe x &lt;archive name&gt;" there, waits for it to finish and returns
        /// the folder path, or an empty string on failure.
        /// </summary>
        private string UnpackARFile(string sARFile, string sAR_EXE)
        {
            string sTempFolder = Path.Combine(Path.GetDirectoryName(sARFile), "Temp");
            // Recorded before anything is created so cleanup can tell whether the folder belongs
            // to this call.
            if (Directory.Exists(sTempFolder))
            {
                m_bTempFolderExisted = true;
            }
            else
                m_bTempFolderExisted = false;

            if (!m_bTempFolderExisted)
                Directory.CreateDirectory(sTempFolder);

            try
            {
                // Both copies overwrite files of the same name already in the folder.
                File.Copy(sARFile, Path.Combine(sTempFolder, Path.GetFileName(sARFile)), true);
                
                File.Copy(sAR_EXE, Path.Combine(sTempFolder, "AR.EXE"), true);

                Process proc = new Process();
                string sCommandLine = " x \"" + Path.GetFileName(sARFile) + "\"";
                proc.StartInfo.FileName = "ar.exe";
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc.StartInfo.Arguments = sCommandLine;
                proc.StartInfo.WorkingDirectory = sTempFolder;
                proc.Start();
                // Blocks until the extractor exits.
                proc.WaitForExit();
                proc.Dispose();

                string sPrjFile = Path.Combine(sTempFolder, Path.GetFileNameWithoutExtension(Path.GetFileName(sARFile)) + ".prj");
                // A .prj file with the archive's base name after extraction counts as failure: the
                // folder is removed if created here, and the empty string is returned.
                if (File.Exists(sPrjFile))
                {
                    try
                    {
                        if (m_bTempFolderExisted)
                        {
                        }
                        else
                        {
                            Directory.Delete(sTempFolder, true);
                        }
                    }
                    catch
                    {}
                    return "";
                }
            }
            catch (Exception)
            {
                try
                {
                    if (m_bTempFolderExisted)
                    {
                    }
                    else
                    {
                        Directory.Delete(sTempFolder, true);
                    }
                }
                catch
                {}
                return "";
            }
            return sTempFolder;
        }

        /// <summary>
        /// Each record in the stream starts with one of these 16-bit IDs; SetData(Stream) expects
        /// the sections in the order objects, dynamic data objects, alarms, icons.
        /// </summary>
        private const int MIMIC_OBJECT_ID = 257; // 0x0101;
        private const int MIMIC_DYNDATAOBJ_ID = 259; // 0x0103;
        private const int MIMIC_ALARM_ID = 260; // 0x0104;
        private const int MIMIC_ICON_ID = 258; // 0x0102;

        private const int OBJECTS_MAX_AMOUNT = 40;
        private const int DYNDATAOBJECTS_MAX_AMOUNT = 40;
        private const int ALARMS_MAX_AMOUNT = 40;
        private const int ICONS_MAX_AMOUNT = 40;

        /// <summary>
        /// Object types 31 to 34 form the on-off range; CheckIcons skips the undefined-icon size
        /// check for them.
        /// </summary>
        private const int ON_OFF_TYPE_MIN = 31;
        private const int ON_OFF_TYPE_MAX = 34;

        /// <summary>
        /// Each section is a run of records whose ID word matches; the first non-matching ID ends
        /// that section and is tested against the next one. After the icon section, validation runs
        /// and then symbol and node finding.
        /// </summary>
        public void SetData(Stream stream)
        {
            // BinaryReader reads multi-byte values little-endian.
            BinaryReader reader = new BinaryReader(stream);

            this.SetHeaderData(reader);
            
            UInt16 ui16ID = reader.ReadUInt16();
            // An ID that matches no earlier section skips those sections; e.g. a first ID of 258
            // yields no objects, dynamic data or alarms and goes straight to icons.
            while (ui16ID == MIMIC_OBJECT_ID)
            {
                MIMICObject oObject = new MIMICObject();
                this.SetObjectData(oObject, reader);

                Byte byObjectType = oObject.m_byObjectType;
                // Accepted types are 1, 2, 11–15, 21–28, 31–34, 41 and 42; every other type goes
                // to the unknown list.
                if ((byObjectType == 1) || (byObjectType == 2) ||
                     ((byObjectType >= 11) && (byObjectType <= 15)) ||
                     ((byObjectType >= 21) && (byObjectType <= 28)) ||
                     ((byObjectType >= ON_OFF_TYPE_MIN) && (byObjectType <= ON_OFF_TYPE_MAX)) ||
                     (byObjectType == 41) || (byObjectType == 42))
                {
                    m_aMIMICObjects.Add(oObject);
                }
                else
                {
                    m_aMIMICUnknownObjects.Add(oObject);
                }

                ui16ID = reader.ReadUInt16();
            }

            while (ui16ID == MIMIC_DYNDATAOBJ_ID)
            {
                MIMICDynDataObject oDynDataObject = new MIMICDynDataObject();
                this.SetDynDataObjectData(oDynDataObject, reader);
                m_aMIMICDynDataObjects.Add(oDynDataObject);

                ui16ID = reader.ReadUInt16();
            }

            while (ui16ID == MIMIC_ALARM_ID)
            {
                MIMICAlarm oAlarm = new MIMICAlarm();
                this.SetAlarmData(oAlarm, reader);
                m_aMIMICAlarms.Add(oAlarm);

                ui16ID = reader.ReadUInt16();
            }

            while (ui16ID == MIMIC_ICON_ID)
            {
                MIMICIcon oIcon = new MIMICIcon();
                this.SetIconData(oIcon, reader);
                m_aMIMICIcons.Add(oIcon);

                ui16ID = reader.ReadUInt16();
            }
            
            // Example: a loop-ending word 0x0005 followed by 0x0001 gives 0x00010005.
            m_ui32Reserved = (uint) (ui16ID + (reader.ReadUInt16() << 16));

            // Both checks throw on failure, so symbol and node finding never run on a stream with
            // duplicate IDs or missing icons.
            this.CheckIDs();
            this.CheckIcons();


            /////////////////////////////////////////////////
            //// find all ground and zerowire Symbols
            /////////////////////////////////////////////////
            SymbolFinder symbolFinder = new SymbolFinder();
            // The results replace the current ground list and triangle, including any set earlier
            // through SetGroundSymbols or SetTriangleSymbol.
            symbolFinder.FindSymbols(m_aWallpaper,
                                     WALLPAPER_WIDTH,
                                     WALLPAPER_HEIGHT, 
                                     out m_aGroundSymbols, 
                                     out m_TriangleSymbol);


            /////////////////////////////////////////////////
            //// find all nodes
            /////////////////////////////////////////////////
            NodeFinder nodeFinder = new NodeFinder();
            // The object list is passed by ref, so FindNodes may replace it; its result replaces
            // m_aNodes, dropping nodes added earlier through AddObject or the Set methods.
            m_aNodes = nodeFinder.FindNodes(m_aWallpaper, 
                                            WALLPAPER_WIDTH, 
                                            WALLPAPER_HEIGHT, 
                                            ref m_aMIMICObjects,
                                            m_aMIMICIcons, 
                                            m_aGroundSymbols, 
                                            m_TriangleSymbol,
                                            m_iUpperLeftX,
                                            m_iUpperLeftY);

             // Taken from the same NodeFinder instance after FindNodes, replacing any busbars
             // added with AddBusbar.
             m_aBusbars = nodeFinder.GetBusbars();
        } // end setdata

        /// <summary>
        /// Reads the header fields in stream order, checks the wallpaper size word, then unpacks
        /// the packed wallpaper bits into m_aWallpaper.
        /// </summary>
        private void SetHeaderData(BinaryReader Reader)
        {
            ASCIIEncoding enc = new ASCIIEncoding();
            byte[] byArray;
            // The 400 bytes are kept as read, so any trailing zero bytes stay in the string.
            byArray = Reader.ReadBytes(m_Header.GetVersionTextSize());
            m_Header.m_sVersion = enc.GetString(byArray);
            m_Header.m_byConfVers = Reader.ReadByte();
            m_Header.m_byObjAmount = Reader.ReadByte();
            m_Header.m_byIconAmount = Reader.ReadByte();
            m_Header.m_byDynAmount = Reader.ReadByte();
            m_Header.m_byAlarmAmount = Reader.ReadByte();
            m_Header.m_byDisplayType = Reader.ReadByte();
            m_Header.m_ui16MaxBitms = Reader.ReadUInt16();
            // The size word must be 2560 or decoding stops; m_ui16WallpaperSize then sets how many
            // bytes are read.
            if (Reader.ReadUInt16() != m_Header.GetWallpaperSize())
            {
                throw new Exception("Wrong wallpaper size");
            }
            m_Header.m_ui16Rows = Reader.ReadUInt16();
            m_Header.m_aWallpaper = Reader.ReadBytes(m_Header.m_ui16WallpaperSize);
            m_Header.m_ui16Reserved = Reader.ReadUInt16();
            m_Header.m_ui16Reserved2 = Reader.ReadUInt16();

            /////////////////////////////////////////////////
            //// decode wallpaper and save it in 2dim array
            //// only the first 2560 byte are used for the wallpaper
            /////////////////////////////////////////////////
            byte[,] wallpaper = new byte[WALLPAPER_HEIGHT, WALLPAPER_WIDTH];
            // The packed bytes are column-major: each x column has 20 bytes for its 160 rows, most
            // significant bit on top. Example: byte index 45 is x = 2, y = 5, covering rows 40–47,
            // and its bit 7 lands in row 40.
            for (int x = 0; x < WALLPAPER_WIDTH; x++)
            {
                for (int y = 0; y < 20; y++)
                {
                    for (int bit = 0; bit < 8; bit++)
                    {
                        byte b = m_Header.m_aWallpaper[y + x * 20];
                        b >>= (7 - bit);
                        b &= 1;

                        wallpaper[(y * 8) + bit, x] = b;
                    }
                } //end for y
            } //end for x

            //tranlate coordinaten from logical to physical coordinates. 
            // in logical coordinaten the first value is y, an the senond x which is not u-manity like. 
            // 
            // this means that an array[y,x] schould be decleared. 
            // but during the development process the array was declared as array[x,y] and used as array[x,y] (that was exactly the opposite)
            // I changed this so that the whole girl and monkey code works. 
            m_aWallpaper = new byte[WALLPAPER_WIDTH, WALLPAPER_HEIGHT];
            for (int x = 0; x < WALLPAPER_WIDTH; x++)
            {
                for (int y = 0; y < WALLPAPER_HEIGHT; y++)
                {
                    m_aWallpaper[x, y] = wallpaper[y, x];
                }
            }
        }

        /// <summary>
        /// Fields are read in their on-disk order after the ID word; the ID is set from the
        /// constant because SetData(Stream) already consumed it. The same holds for the other three
        /// record readers.
        /// </summary>
        private void SetObjectData(MIMICObject oObject, BinaryReader Reader)
        {
            oObject.m_ui16ID = MIMIC_OBJECT_ID;
            oObject.m_byIDMIMIC = Reader.ReadByte();
            oObject.m_byPriority = Reader.ReadByte();
            oObject.m_byObjectType = Reader.ReadByte();
            oObject.m_ui16PlaceX = Reader.ReadUInt16();
            oObject.m_ui16PlaceY = Reader.ReadUInt16();
            oObject.m_byOpenIcon = Reader.ReadByte();
            oObject.m_byCloseIcon = Reader.ReadByte();
            oObject.m_byUndefinedIcon1 = Reader.ReadByte();
            oObject.m_byUndefinedIcon2 = Reader.ReadByte();
            oObject.m_byIDConnect = Reader.ReadByte();
            oObject.m_byOpenLedInd = Reader.ReadByte();
            oObject.m_byCloseLedInd = Reader.ReadByte();
            oObject.m_ui16Reserved = Reader.ReadUInt16();
            oObject.m_ui16Reserved2 = Reader.ReadUInt16();
        }


        private void SetDynDataObjectData(MIMICDynDataObject oDynDataObject, BinaryReader Reader)
        {
            oDynDataObject.m_ui16ID = MIMIC_DYNDATAOBJ_ID;
            oDynDataObject.m_byIDMIMIC = Reader.ReadByte();
            oDynDataObject.m_byObjectType = Reader.ReadByte();
            oDynDataObject.m_ui16PlaceX = Reader.ReadUInt16();
            oDynDataObject.m_ui16PlaceY = Reader.ReadUInt16();
            oDynDataObject.m_byHeight = Reader.ReadByte();
            oDynDataObject.m_byWidth = Reader.ReadByte();
            oDynDataObject.m_ui16Reserved = Reader.ReadUInt16();
            oDynDataObject.m_ui16Reserved2 = Reader.ReadUInt16();
        }

        private void SetAlarmData(MIMICAlarm Alarm, BinaryReader Reader)
        {
            Alarm.m_ui16ID = MIMIC_ALARM_ID;
            Alarm.m_byLedMode = Reader.ReadByte();
            ASCIIEncoding enc = new ASCIIEncoding();
            byte[] byArray;
            // Each LED text is exactly 16 ASCII bytes, kept with any padding.
            byArray = Reader.ReadBytes(Alarm.GetAlarmTextSize());
            Alarm.m_sLedTextGreen = enc.GetString(byArray);
            byArray = Reader.ReadBytes(Alarm.GetAlarmTextSize());
            Alarm.m_sLedTextRed = enc.GetString(byArray);
            Alarm.m_byOffColor = Reader.ReadByte();
            Alarm.m_byOnColor = Reader.ReadByte();
            Alarm.m_ui16Reserved = Reader.ReadUInt16();
        }

        private void SetIconData(MIMICIcon Icon, BinaryReader Reader)
        {
            Icon.m_ui16ID = MIMIC_ICON_ID;
            Icon.m_byIconID = Reader.ReadByte();
            Icon.m_byHeight = Reader.ReadByte();
            Icon.m_byWidth = Reader.ReadByte();
            Icon.m_bySize = Reader.ReadByte();
            // The bitmap length comes from the header's m_ui16MaxBitms, not from the icon's own
            // size byte, so SetHeaderData must run first.
            Icon.m_aIcon = Reader.ReadBytes(m_Header.m_ui16MaxBitms);
            Icon.m_ui16Reserved = Reader.ReadUInt16();
            Icon.m_ui16Reserved2 = Reader.ReadUInt16();
        }

        /// <summary>
        /// Sorting puts equal IDs side by side, so one pass over neighbours finds any duplicate;
        /// e.g. 3, 1, 3 sorts to 1, 3, 3 and throws. Empty and single-item lists pass, and
        /// unknown-type objects are not checked.
        /// </summary>
        private void CheckIDs()
        {
            // no two objects may have the same ID!
            // because else they can be wrongly assigned!
            ArrayList aIDs = new ArrayList();
            for (int iIndex = 0; iIndex < m_aMIMICObjects.Count; iIndex++)
            {
                aIDs.Add(((MIMICObject)(m_aMIMICObjects[iIndex])).m_byIDMIMIC);
            }
            aIDs.Sort();
            for (int iIndex = 0; iIndex < (aIDs.Count - 1); iIndex++)
            {
                if ((byte)(aIDs[iIndex]) == (byte)(aIDs[iIndex + 1]))
                {
                    throw new Exception("Objects don't have unique IDs");
                }
            }
            aIDs.Clear();
            for (int iIndex = 0; iIndex < m_aMIMICDynDataObjects.Count; iIndex++)
            {
                aIDs.Add(((MIMICDynDataObject)(m_aMIMICDynDataObjects[iIndex])).m_byIDMIMIC);
            }
            aIDs.Sort();
            for (int iIndex = 0; iIndex < (aIDs.Count - 1); iIndex++)
            {
                if ((byte)(aIDs[iIndex]) == (byte)(aIDs[iIndex + 1]))
                {
                    throw new Exception("Dyndataobjects don't have unique IDs");
                }
            }
        }

        /// <summary>
        /// For each accepted object, looks up its four referenced icons and requires all four to
        /// exist, open and close icons to share one size and, outside the on-off range, both
        /// undefined icons to share that size too.
        /// </summary>
        private void CheckIcons()
        {
            for (int iIndex = 0; iIndex < m_aMIMICObjects.Count; iIndex++)
            {
                MIMICObject oObject = ((MIMICObject)(m_aMIMICObjects[iIndex]));
                byte byOpenIcon = oObject.m_byOpenIcon;
                byte byCloseIcon = oObject.m_byCloseIcon;
                byte byUndefinedIcon1 = oObject.m_byUndefinedIcon1;
                byte byUndefinedIcon2 = oObject.m_byUndefinedIcon2;
                byte byOpenIconHeight = 0, byOpenIconWidth = 0;
                byte byCloseIconHeight = 0, byCloseIconWidth = 0;
                byte byUndefinedIcon1Height = 0, byUndefinedIcon1Width = 0;
                byte byUndefinedIcon2Height = 0, byUndefinedIcon2Width = 0;
                bool bOpenIconFound = false;
                bool bCloseIconFound = false;
                bool bUndefinedIcon1Found = false;
                bool bUndefinedIcon2Found = false;

                for (int i = 0; i < m_aMIMICIcons.Count; i++)
                {
                    MIMICIcon Icon = (MIMICIcon)(m_aMIMICIcons[i]);
                    byte byIconID = Icon.m_byIconID;
                    // An icon with ID 0 takes its 1-based position as ID; e.g. the third icon with
                    // ID 0 matches references to 3.
                    if (byIconID == 0)
                    {
                        byIconID = (byte)(i + 1);
                    }
                    // The four tests are independent, so one icon can satisfy several references;
                    // a later icon with the same ID overwrites the stored size unless all four
                    // were already found.
                    if (byIconID == byOpenIcon)
                    {
                        bOpenIconFound = true;
                        byOpenIconHeight = Icon.m_byHeight;
                        byOpenIconWidth = Icon.m_byWidth;
                    }

                    if (byIconID == byCloseIcon)
                    {
                        bCloseIconFound = true;
                        byCloseIconHeight = Icon.m_byHeight;
                        byCloseIconWidth = Icon.m_byWidth;
                    }
                    if (byIconID == byUndefinedIcon1)
                    {
                        bUndefinedIcon1Found = true;
                        byUndefinedIcon1Height = Icon.m_byHeight;
                        byUndefinedIcon1Width = Icon.m_byWidth;
                    }
                    if (byIconID == byUndefinedIcon2)
                    {
                        bUndefinedIcon2Found = true;
                        byUndefinedIcon2Height = Icon.m_byHeight;
                        byUndefinedIcon2Width = Icon.m_byWidth;
                    }
                    if (bOpenIconFound && bCloseIconFound && bUndefinedIcon1Found
                         && bUndefinedIcon2Found)
                    {
                        break;
                    }
                } // end for i to m_aMIMICIcons.Count
                if (!bOpenIconFound || !bCloseIconFound || !bUndefinedIcon1Found
                     || !bUndefinedIcon2Found)
                {
                    throw new Exception("Needed icon not found");
                }
                else
                {
                    if ((byOpenIconHeight != byCloseIconHeight)
                         || (byOpenIconWidth != byCloseIconWidth))
                    {
                        throw new Exception("Open and close icons not the same size");
                    }

                    // check only for on-off icons!
                    if ((oObject.m_byObjectType >= ON_OFF_TYPE_MIN)
                         && (oObject.m_byObjectType <= ON_OFF_TYPE_MAX))
                    {
                    }
                    else
                    {
                        if ((byOpenIconHeight != byUndefinedIcon1Height)
                             || (byOpenIconHeight != byUndefinedIcon2Height)
                             || (byOpenIconWidth != byUndefinedIcon1Width)
                             || (byOpenIconWidth != byUndefinedIcon2Width))
                        {
                            throw new Exception("Icons not the same size");
                        }
                    }
                } // end if !... else ...
            } // end for iIndex to m_aMIMICObjects.Count
        } // end checkicons

        public MIMICHeader GetHeader()
        {
            return m_Header;
        }

        /// <summary>
        /// Returns the live list rather than a copy, as the other getters do; changes by the caller
        /// affect the decoder.
        /// </summary>
        public ArrayList GetObjects()
        {
            return m_aMIMICObjects;
        }

        /// <summary>
        /// adds an object to the Mimic Decoder
        /// </summary>
        /// <param name="iID">ID of the object</param>
        /// <param name="bType">object type</param>
        /// <param name="iPlaceX">horizontal position of the object</param>
        /// <param name="iPlaceY">vertical position of the object</param>
        /// <param name="aNodeNames">names of the nodes on which this object is connected</param>
        public void AddObject(ushort iID,
                              byte bType,
                              ushort iPlaceX,
                              ushort iPlaceY,
                              ArrayList aNodeNames)
        {
            // Forwards with no attributes.
            this.AddObject(iID, bType, null, iPlaceX, iPlaceY, aNodeNames);
        }

        /// <summary>
        /// adds an object to the Mimic Decoder
        /// </summary>
        /// <param name="iID">ID of the object</param>
        /// <param name="bType">object type</param>
        /// <param name="hAttributes">attributes of the object</param>
        /// <param name="iPlaceX">horizontal position of the object</param>
        /// <param name="iPlaceY">vertical position of the object</param>
        /// <param name="aNodeNames">names of the nodes on which this object is connected</param>
        public void AddObject(ushort iID,
                              byte bType,
                              Hashtable hAttributes,
                              ushort iPlaceX,
                              ushort iPlaceY,
                              ArrayList aNodeNames)
        {
            // Only the given values are set: priority, icon references and m_byIDMIMIC stay 0, iID
            // goes to m_ui16ID, and the object bypasses the type filter and checks of
            // SetData(Stream).
            MIMICObject oObject = new MIMICObject();
            oObject.m_ui16ID = iID;
            oObject.m_byObjectType = bType;
            oObject.m_ui16PlaceX = iPlaceX;
            oObject.m_ui16PlaceY = iPlaceY;
            if (hAttributes != null)
                oObject.m_hAttributes = (Hashtable)hAttributes.Clone();

            if (aNodeNames != null)
            {
                // to add a node to a busbar, the name must start with "Busbar"
                foreach (string sName in aNodeNames)
                {
                    // check if the node has already been created
                    bool bNodeFound = false;
                    // Names match exactly and case-sensitively; the first match is reused so
                    // objects naming the same node share one instance.
                    foreach (Node node in m_aNodes)
                    {
                        if (node.m_sNodeName == sName)
                        {
                            // add already existing node
                            bNodeFound = true;
                            oObject.m_aNodes.Add(node);
                            break;
                        }
                    } // end foreach (Node node in m_aNodes)

                    // create new node
                    if (!bNodeFound)
                    {
                        Node node = new Node();
                        node.m_sNodeName = sName;
                        oObject.m_aNodes.Add(node);

                        // only add the node to the node-list if it is not a busbar node, because busbar nodes
                        // are not clickable and the user can't select anything from those nodes.
                        if (sName.Length < 6 || sName.Substring(0, 6) != "Busbar")
                        {
                            m_aNodes.Add(node);
                        }
                    }
                }
            }

            // add object to the object list
            m_aMIMICObjects.Add(oObject);
        }

        public ArrayList GetDynDataObjects()
        {
            return m_aMIMICDynDataObjects;
        }

        public ArrayList GetAlarms()
        {
            return m_aMIMICAlarms;
        }

        public ArrayList GetIcons()
        {
            return m_aMIMICIcons;
        }

        public ArrayList GetNodes()
        {
            return m_aNodes;
        }

        /// <summary>
        /// returns all busbars of the Mimic
        /// </summary>
        public ArrayList GetBusbars()
        {
            return m_aBusbars;
        }

        /// <summary>
        /// add a busbar
        /// </summary>
        public void AddBusbar(string sName, ArrayList aNodeNames)
        {
            // Each node name gets the busbar name and a slash in front: busbar "Busbar1" with
            // names A and B yields "Busbar1/A" and "Busbar1/B". These nodes are new instances and
            // are not added to m_aNodes.
            Busbar oBusbar = new Busbar();
            oBusbar.m_sBusbarName = sName;
            oBusbar.m_aNodes = new ArrayList();
            if (aNodeNames != null)
            {
                foreach (string s in aNodeNames)
                {
                    Node n = new Node();
                    n.m_sNodeName = sName + '/' + s;
                    oBusbar.m_aNodes.Add(n);
                }
            }

            // create Busbar array if not done yet
            if (m_aBusbars == null)
            {
                m_aBusbars = new ArrayList();
            }
            // add Busbar
            m_aBusbars.Add(oBusbar);
        }

        /// <summary>
        /// Get a triangle symbol
        /// </summary>
        public Triangle GetTriangleSymbol()
        {
            return m_TriangleSymbol;
        }

        /// <summary>
        /// set or update a triangle symbol
        /// </summary>
        public void SetTriangleSymbol(int iPlaceX, int iPlaceY, string sNodeName, Direction dir)
        {
            // Create the Triangle
            Triangle triangle = new Triangle(iPlaceX, iPlaceY, dir);

            // Check if the node is already existing. If not create it.
            bool bNodeFound = false;
            // Exact, case-sensitive name match; the first matching node is shared with the
            // triangle, and any earlier triangle is replaced.
            foreach (Node node in m_aNodes)
            {
                if (node.m_sNodeName == sNodeName)
                {
                    bNodeFound = true;
                    // Assign the node to the triangle
                    triangle.m_Node = node;
                    break;
                }
            } // end foreach (Node node in m_aNodes)

            // create new node and add it to the node-list
            if (!bNodeFound)
            {
                // The new node gets no position here, unlike the node SetGroundSymbols creates.
                Node node = new Node();
                node.m_sNodeName = sNodeName;
                // Assign the node to the triangle
                triangle.m_Node = node;
                m_aNodes.Add(node);
            }

            // Set the Triangle symbol
            m_TriangleSymbol = triangle;
        }

        /// <summary>
        /// returns all ground symbols
        /// </summary>
        public ArrayList GetGroundSymbols()
        {
            return m_aGroundSymbols;
        }

        /// <summary>
        /// set or update a ground symbol
        /// </summary>
        public void SetGroundSymbols(int iPlaceX, int iPlaceY, string sNodeName, Direction dir)
        {
            // Create the Ground
            Ground ground = new Ground(iPlaceX, iPlaceY, dir);

            // Check if the node is already existing. If not create it.
            bool bNodeFound = false;
            // The ground keeps no reference to the node; an existing node is left unchanged, and
            // every call appends a ground even for a repeated position.
            foreach (Node node in m_aNodes)
            {
                if (node.m_sNodeName == sNodeName)
                {
                    bNodeFound = true;
                    break;
                }
            }

            // create new node and add it to the node-list
            if (!bNodeFound)
            {
                Node node = new Node();
                node.m_sNodeName = sNodeName;
                // Only a newly created node takes the ground's coordinates.
                node.m_iX = iPlaceX;
                node.m_iY = iPlaceY;
                // Add the Node to the Node-list
                m_aNodes.Add(node);
            }

            // Add the Ground to the Ground-list
            m_aGroundSymbols.Add(ground);
        }
    }
}
