/*
 * Holds two plain symbol records taken from the wallpaper or set by MIMICDecoder: ground symbols
 * carry a position and direction, and the triangle symbol also carries the node it is attached to.
 */
namespace MIMIC
{
    /// <summary>This class contains a ground symbol</summary>
    public class Ground
    {
        public int m_iPosX;
        public int m_iPosY;

        public Direction m_eDirection;

        public Ground(int iXpos, int iYpos, Direction eDirection)
        {
            m_iPosX = iXpos;
            m_iPosY = iYpos;
            m_eDirection = eDirection;
        }
    }

    /// <summary>This class contains a triangle symbol</summary>
    public class Triangle
    {
        public int m_iPosX;
        public int m_iPosY;

        public Direction m_eDirection;
        public Node m_Node;

        public Triangle(int iXpos, int iYpos, Direction eDirection)
        {
            m_iPosX = iXpos;
            m_iPosY = iYpos;
            m_eDirection = eDirection;
            // The node starts unset; MIMICDecoder.SetTriangleSymbol assigns an existing or newly
            // created node right after construction.
            m_Node = null;
        }
    }
}
