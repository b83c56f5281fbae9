/*
 * Tests for MIMICDecoder that build mimic bodies with MimicBytes, decode them and check what comes
 * back. They cover every record type, the error message for each faulty mimic, symbol matching in
 * all four directions, node and busbar finding with an upper-left offset, and a model built with
 * the Add and Set methods. Expected values are traced from the bytes and pixels each test writes.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Xunit;

namespace MIMIC.Tests
{
    public class MIMICDecoderTests
    {
        /// <summary>
        /// Joins node names with spaces, giving strings such as 'Busbar1/1 Node1' to compare.
        /// </summary>
        private static string Names(IEnumerable nodes)
        {
            return string.Join(" ", nodes.Cast<Node>().Select(n => n.m_sNodeName));
        }

        [Fact]
        public void SetDataDecodesEveryRecordOfAMimicBody()
        {
            byte[] body = new MimicBytes()
                .Object(1, 21, 10, 20)
                // an unknown type is kept apart and takes no part in the checks
                .Object(1, 99, 0, 0, 9, 9, 9, 9)
                .DynData(1).Alarm("closed", "open")
                .Icons(6, 5)
                .ToArray();
            MemoryStream stream = new MemoryStream(body);
            MIMICDecoder decoder = new MIMICDecoder();

            decoder.SetData(stream);

            MIMICHeader header = decoder.GetHeader();
            Assert.StartsWith("MIMIC V2", header.m_sVersion);
            // The header counts every Object call, so the type 99 object still makes 2 objects
            // although GetObjects returns one; 160 is the row count MimicBytes writes.
            Assert.Equal(new[] { 2, 2, 4, 1, 1, 1, MimicBytes.ICON_BYTES, 160 },
                         new int[] { header.m_byConfVers, header.m_byObjAmount, header.m_byIconAmount, header.m_byDynAmount, header.m_byAlarmAmount, header.m_byDisplayType, header.m_ui16MaxBitms, header.m_ui16Rows });
            MIMICObject oObject = Assert.Single(decoder.GetObjects().Cast<MIMICObject>());
            // 7 is the priority MimicBytes writes for every object, and icons 1 to 4 are its
            // defaults.
            Assert.Equal(new[] { 1, 7, 21, 10, 20, 1, 2, 3, 4 },
                         new int[] { oObject.m_byIDMIMIC, oObject.m_byPriority, oObject.m_byObjectType, oObject.m_ui16PlaceX, oObject.m_ui16PlaceY, oObject.m_byOpenIcon, oObject.m_byCloseIcon, oObject.m_byUndefinedIcon1, oObject.m_byUndefinedIcon2 });
            MIMICDynDataObject dynData = Assert.Single(decoder.GetDynDataObjects().Cast<MIMICDynDataObject>());
            // MimicBytes writes height 8 before width 16.
            Assert.Equal(new[] { 1, 5, 8, 16 }, new int[] { dynData.m_byIDMIMIC, dynData.m_byObjectType, dynData.m_byHeight, dynData.m_byWidth });
            MIMICAlarm alarm = Assert.Single(decoder.GetAlarms().Cast<MIMICAlarm>());
            // The texts come back still padded to 16 characters, which is why Program trims them.
            Assert.Equal(new[] { "closed".PadRight(16), "open".PadRight(16) }, new[] { alarm.m_sLedTextGreen, alarm.m_sLedTextRed });
            Assert.Equal(new[] { 2, 3 }, new int[] { alarm.m_byOffColor, alarm.m_byOnColor });
            Assert.Equal(4, decoder.GetIcons().Count);
            // The fourth icon's bitmap holds ICON_BYTES bytes, as its size byte says.
            Assert.Equal(MimicBytes.ICON_BYTES, ((MIMICIcon)decoder.GetIcons()[3]).m_aIcon.Length);
            // the trailer is read to the end
            Assert.Equal(body.Length, stream.Position);
        }

        /// <summary>
        /// Builds, for each expected error message, a mimic that breaks that one rule.
        /// </summary>
        private static MimicBytes Faulty(string sMessage)
        {
            switch (sMessage)
            {
                case "Wrong wallpaper size":
                    // 2559 is one less than the 2560 wallpaper bytes actually written.
                    return new MimicBytes { m_ui16WallpaperSize = 2559 };
                case "Objects don't have unique IDs":
                    return new MimicBytes().Object(3, 1, 0, 0).Object(3, 2, 20, 0).Icons(6, 5);
                case "Dyndataobjects don't have unique IDs":
                    return new MimicBytes().DynData(3).DynData(4).DynData(3);
                case "Needed icon not found":
                    // The last icon reference is 5, but only four icons exist, numbered 1 to 4 by
                    // position.
                    return new MimicBytes().Object(3, 1, 0, 0, 1, 2, 3, 5).Icons(6, 5);
                case "Open and close icons not the same size":
                    // Type 31 whose open icon is 6 high by 5 wide and whose close icon is 5 by 5.
                    return new MimicBytes().Object(3, 31, 0, 0).Icon(1, 6, 5).Icon(2, 5, 5).Icon(3, 6, 5).Icon(4, 6, 5);
                default:
                    // Type 1 whose fourth icon is 6 by 6 against three 6 by 5 icons; the next test
                    // shows that the same icons pass for type 31.
                    return new MimicBytes().Object(3, 1, 0, 0).Icon(1, 6, 5).Icon(2, 6, 5).Icon(3, 6, 5).Icon(4, 6, 6);
            }
        }

        [Theory]
        [InlineData("Wrong wallpaper size")]
        [InlineData("Objects don't have unique IDs")]
        [InlineData("Dyndataobjects don't have unique IDs")]
        [InlineData("Needed icon not found")]
        [InlineData("Open and close icons not the same size")]
        [InlineData("Icons not the same size")]
        public void SetDataRefusesAFaultyMimic(string sMessage)
        {
            Exception ex = Assert.Throws<Exception>(() => Faulty(sMessage).Decode());
            Assert.Equal(sMessage, ex.Message);
        }

        [Fact]
        public void OnOffTypesMayHaveUndefinedIconsOfAnotherSize()
        {
            // Unlike type 1 in Faulty, type 31 accepts a fourth icon of 6 by 6.
            MIMICDecoder decoder = new MimicBytes().Object(3, 31, 0, 0).Icon(1, 6, 5).Icon(2, 6, 5).Icon(3, 6, 5).Icon(4, 6, 6).Decode();
            Assert.Single(decoder.GetObjects());
        }

        [Fact]
        public void GroundSymbolsInEveryDirectionAndTheTriangleAreFound()
        {
            // A position is the middle of the 5-pixel bar: the Down ground drawn at (10, 10) has
            // its bar in row 1, column 3, giving (13, 11), and the Up one at (30, 10) has it in
            // row 4, giving (33, 14).
            MIMICDecoder decoder = new MimicBytes()
                .Draw(10, 10, "...X...", ".XXXXX.", ".......", "..XXX..", ".......", "...X...")
                .Draw(30, 10, "...X...", ".......", "..XXX..", ".......", ".XXXXX.", "...X...")
                .Draw(50, 10, "......", ".X....", ".X.X..", "XX.X.X", ".X.X..", ".X....", "......")
                .Draw(70, 10, "......", "....X.", "..X.X.", "X.X.XX", "..X.X.", "....X.", "......")
                // one pixel too many: no ground
                .Draw(90, 10, "...X...", ".XXXXX.", "......X", "..XXX..", ".......", "...X...")
                .Draw(10, 40, "...X...", "..X.X..", ".XXXXX.", "...X...")
                .Decode();

            string grounds = string.Join(" ", decoder.GetGroundSymbols().Cast<Ground>().Select(g => g.m_eDirection + "@" + g.m_iPosX + "," + g.m_iPosY));
            // Grounds are listed by row, then by column, so Right@51,13 precedes Left@74,13 and
            // Up@33,14 comes last; the drawing at (90, 10) is missing because of its one extra
            // pixel.
            Assert.Equal("Down@13,11 Right@51,13 Left@74,13 Up@33,14", grounds);
            Triangle triangle = decoder.GetTriangleSymbol();
            // The triangle drawn at (10, 40) points up, and its bar lies in row 2, column 3,
            // giving (13, 42).
            Assert.Equal((Direction.Up, 13, 42), (triangle.m_eDirection, triangle.m_iPosX, triangle.m_iPosY));
        }

        [Fact]
        public void NodesAndBusbarsJoinTheObjectsAndMoveWithTheUpperLeftCoordinate()
        {
            // Icons(6, 5) makes icons 6 high and 5 wide, so A's frame runs from (19, 19) to (25,
            // 26); the 70-pixel line at y 10 reaches half of the 128-pixel width, so it becomes a
            // busbar.
            MIMICDecoder decoder = new MimicBytes()
                // busbar, with feeders down to A at (20, 20) and B at (50, 20)
                .Line(10, 10, 79, 10).Line(22, 11, 22, 19).Line(52, 11, 52, 19)
                // from A down to a ground, running on under C at (20, 40)
                .Line(22, 26, 22, 60).Draw(19, 61, "...X...", ".XXXXX.", ".......", "..XXX..", ".......", "...X...")
                // from B down to the triangle
                .Line(52, 26, 52, 40).Draw(49, 41, "...X...", ".XXXXX.", "..X.X..", "...X...")
                .Object(1, 1, 20, 20).Object(2, 1, 50, 20).Object(3, 1, 20, 40)
                .Icons(6, 5)
                .Decode(100, 200);

            string nodes = string.Join(" ", decoder.GetNodes().Cast<Node>().Select(n => n.m_sNodeName + "@" + n.m_iX + "," + n.m_iY));
            // Node1 is where the line below A meets A's bottom frame, (22, 26) plus (100, 200);
            // C's icon covers y 40 to 45 at x 22 and cuts that line in two, so C's top frame
            // reaches Node1 and its bottom frame at y 46 gives Node3; B's line to the triangle
            // gives Node2.
            Assert.Equal("Node1@122,226 Node2@152,226 Node3@122,246", nodes);
            ArrayList objects = decoder.GetObjects();
            Assert.Equal(new[] { "Busbar1/1 Node1", "Busbar1/2 Node2", "Node1 Node3" },
                         objects.Cast<MIMICObject>().Select(o => Names(o.m_aNodes)));
            // A's second node and C's first node are the same instance, taken from the line
            // segment between them.
            Assert.Same(((MIMICObject)objects[0]).m_aNodes[1], ((MIMICObject)objects[2]).m_aNodes[0]);
            Busbar busbar = (Busbar)Assert.Single(decoder.GetBusbars());
            Assert.Equal("Busbar1", busbar.m_sBusbarName);
            Assert.Equal("Busbar1/1 Busbar1/2", Names(busbar.m_aNodes));
            // The first busbar node lies where A's feeder meets A's top frame, (22, 19), shifted
            // by the upper-left coordinate.
            Assert.Equal((122, 219), (((Node)busbar.m_aNodes[0]).m_iX, ((Node)busbar.m_aNodes[0]).m_iY));
            // The triangle's top pixel at (52, 41) continues B's lower line, so the triangle
            // shares Node2.
            Assert.Same(decoder.GetNodes()[1], decoder.GetTriangleSymbol().m_Node);
        }

        [Fact]
        public void AModelBuiltInCodeIsReadBack()
        {
            MIMICDecoder decoder = new MIMICDecoder();
            Hashtable attributes = new Hashtable();
            attributes["Name"] = "Q1";

            // The table is changed after this call, yet the first object keeps Q1, and the second
            // object, added without a table, has an empty one.
            decoder.AddObject(1, 21, attributes, 10, 20, new ArrayList { "N1", "Busbar1/1" });
            attributes["Name"] = "changed";
            decoder.AddObject(2, 1, 10, 40, new ArrayList { "N1", "N2" });
            decoder.AddBusbar("Busbar1", new ArrayList { "1" });
            decoder.SetTriangleSymbol(5, 6, "N2", Direction.Left);
            decoder.SetGroundSymbols(7, 8, "G1", Direction.Up);

            ArrayList objects = decoder.GetObjects();
            MIMICObject first = (MIMICObject)objects[0];
            MIMICObject second = (MIMICObject)objects[1];
            Assert.Equal("Q1", first.m_hAttributes["Name"]);
            Assert.Empty(second.m_hAttributes);
            Assert.Equal((1, 21, 10, 20), (first.m_ui16ID, first.m_byObjectType, first.m_ui16PlaceX, first.m_ui16PlaceY));
            Assert.Equal("N1 Busbar1/1", Names(first.m_aNodes));
            // Nodes are matched by name, so N1 is one instance shared by both objects.
            Assert.Same(first.m_aNodes[0], second.m_aNodes[0]);
            // busbar nodes stay out of the node list
            Assert.Equal("N1 N2 G1", Names(decoder.GetNodes()));
            Busbar busbar = (Busbar)Assert.Single(decoder.GetBusbars());
            Assert.Equal("Busbar1/1", Names(busbar.m_aNodes));
            Triangle triangle = decoder.GetTriangleSymbol();
            Assert.Equal((5, 6, Direction.Left), (triangle.m_iPosX, triangle.m_iPosY, triangle.m_eDirection));
            Assert.Same(second.m_aNodes[1], triangle.m_Node);
            Ground ground = (Ground)Assert.Single(decoder.GetGroundSymbols());
            Assert.Equal((7, 8, Direction.Up), (ground.m_iPosX, ground.m_iPosY, ground.m_eDirection));
            // The ground's node G1 takes the ground's own position, (7, 8).
            Assert.Equal((7, 8), (((Node)decoder.GetNodes()[2]).m_iX, ((Node)decoder.GetNodes()[2]).m_iY));
        }
    }
}
