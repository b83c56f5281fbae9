using System.Collections;

namespace MIMIC
{
    /// <summary>
    /// Finds the ground symbols and the triangle symbol in the wallpaper. Each symbol is drawn
    /// pointing Down in a box whose top row holds the one pixel of the line that feeds it; a
    /// symbol is found where its box, turned to one of the four directions, lies wholly inside the
    /// wallpaper and matches it exactly.
    /// </summary>
    public class SymbolFinder
    {
        private static readonly string[] GROUND_SYMBOL =
        {
            "...X...",
            ".XXXXX.",
            ".......",
            "..XXX..",
            ".......",
            "...X..."
        };

        private static readonly string[] TRIANGLE_SYMBOL =
        {
            "...X...",
            ".XXXXX.",
            "..X.X..",
            "...X..."
        };

        private static readonly Direction[] DIRECTIONS =
        {
            Direction.Up, Direction.Down, Direction.Left, Direction.Right
        };

        /// <summary>
        /// Lists every ground symbol, ordered by position (top row first, left to right within a
        /// row), and returns the first triangle in the same order, or null. A symbol's position is
        /// the middle pixel of its 5-pixel bar.
        /// </summary>
        public void FindSymbols(byte[,] wallpaper, int width, int height, out ArrayList groundSymbols, out Triangle triangle)
        {
            groundSymbols = new ArrayList();
            triangle = null;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    foreach (Direction eDirection in DIRECTIONS)
                    {
                        if (Matches(GROUND_SYMBOL, wallpaper, width, height, x, y, eDirection))
                        {
                            groundSymbols.Add(new Ground(x, y, eDirection));
                        }
                        if (triangle == null && Matches(TRIANGLE_SYMBOL, wallpaper, width, height, x, y, eDirection))
                        {
                            triangle = new Triangle(x, y, eDirection);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares the symbol, turned to eDirection, with the wallpaper; (iX, iY) is where box
        /// cell column 3, row 1 lies.
        /// </summary>
        private static bool Matches(string[] aSymbol, byte[,] wallpaper, int width, int height, int iX, int iY, Direction eDirection)
        {
            for (int r = 0; r < aSymbol.Length; r++)
            {
                for (int c = 0; c < aSymbol[r].Length; c++)
                {
                    int iAlong = r - 1;
                    int iAcross = c - 3;
                    int x, y;
                    switch (eDirection)
                    {
                        case Direction.Down:
                            x = iX + iAcross;
                            y = iY + iAlong;
                            break;
                        case Direction.Up:
                            x = iX + iAcross;
                            y = iY - iAlong;
                            break;
                        case Direction.Right:
                            x = iX + iAlong;
                            y = iY + iAcross;
                            break;
                        default:
                            x = iX - iAlong;
                            y = iY + iAcross;
                            break;
                    }
                    if (x < 0 || y < 0 || x >= width || y >= height)
                    {
                        return false;
                    }
                    if ((wallpaper[x, y] == 1) != (aSymbol[r][c] == 'X'))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
