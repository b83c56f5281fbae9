namespace MIMIC
{
    /// <summary>This class contains a node that joins objects, symbols or a busbar</summary>
    public class Node
    {
        public string m_sNodeName = "";
        /// <summary>
        /// Position on the display: the wallpaper pixel plus the upper-left offset.
        /// </summary>
        public int m_iX = 0;
        public int m_iY = 0;
    }
}
