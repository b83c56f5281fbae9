using System.Collections;

namespace MIMIC
{
    /// <summary>This class contains a busbar and the nodes on it</summary>
    public class Busbar
    {
        public string m_sBusbarName = "";
        public ArrayList m_aNodes;
    }
}
