using System.Collections;

namespace MIMIC
{
    /// <summary>
    /// Finds the nodes that join objects and symbols, and the busbars. The set pixels outside
    /// every object's icon form components, each pixel joined to its 8 neighbours; a component
    /// holding a horizontal run of at least half the wallpaper's width is a busbar. Each object
    /// gets a node for every component that touches the one-pixel frame around its icon.
    /// </summary>
    public class NodeFinder
    {
        private ArrayList m_aNodes = null;
        private ArrayList m_aBusbars = new ArrayList();
        /// <summary>
        /// Component number of each pixel [x, y], 0 for a clear pixel.
        /// </summary>
        private int[,] m_aComponents = null;
        private bool[] m_aIsBusbar = null;
        /// <summary>
        /// The Node, or for a busbar the Busbar, that each component was given; null until touched.
        /// </summary>
        private object[] m_aComponentTargets = null;
        private int m_iUpperLeftX = 0;
        private int m_iUpperLeftY = 0;

        /// <summary>
        /// Adds to each object's m_aNodes the nodes it touches, sets the triangle's node and
        /// returns the node list, which holds no busbar nodes.
        /// </summary>
        public ArrayList FindNodes(byte[,] wallpaper, int width, int height, ref ArrayList objects, ArrayList icons, ArrayList groundSymbols, Triangle triangle, int upperLeftX, int upperLeftY)
        {
            m_aNodes = new ArrayList();
            m_iUpperLeftX = upperLeftX;
            m_iUpperLeftY = upperLeftY;

            // each object's frame { left, top, right, bottom } lies just outside its open icon,
            // and the icons cover the pixels inside the frames
            ArrayList aFrames = new ArrayList();
            bool[,] aCovered = new bool[width, height];
            foreach (MIMICObject oObject in objects)
            {
                MIMICIcon icon = FindIcon(icons, oObject.m_byOpenIcon);
                int[] aFrame = { oObject.m_ui16PlaceX - 1, oObject.m_ui16PlaceY - 1,
                                 oObject.m_ui16PlaceX + icon.m_byWidth, oObject.m_ui16PlaceY + icon.m_byHeight };
                aFrames.Add(aFrame);
                for (int x = aFrame[0] + 1; x < aFrame[2] && x < width; x++)
                {
                    for (int y = aFrame[1] + 1; y < aFrame[3] && y < height; y++)
                    {
                        aCovered[x, y] = true;
                    }
                }
            }

            int iComponents = this.FindComponents(wallpaper, width, height, aCovered);

            m_aIsBusbar = new bool[iComponents + 1];
            for (int y = 0; y < height; y++)
            {
                int iRun = 0;
                for (int x = 0; x < width; x++)
                {
                    iRun = (m_aComponents[x, y] != 0) ? iRun + 1 : 0;
                    if (iRun >= width / 2)
                    {
                        m_aIsBusbar[m_aComponents[x, y]] = true;
                    }
                }
            }

            m_aComponentTargets = new object[iComponents + 1];
            for (int i = 0; i < objects.Count; i++)
            {
                MIMICObject oObject = (MIMICObject)objects[i];
                int[] aFrame = (int[])aFrames[i];
                ArrayList aTouched = new ArrayList();
                for (int y = aFrame[1]; y <= aFrame[3]; y++)
                {
                    for (int x = aFrame[0]; x <= aFrame[2]; x++)
                    {
                        bool bOnFrame = (y == aFrame[1] || y == aFrame[3] || x == aFrame[0] || x == aFrame[2]);
                        if (!bOnFrame || x < 0 || y < 0 || x >= width || y >= height)
                        {
                            continue;
                        }
                        int iComponent = m_aComponents[x, y];
                        if (iComponent != 0 && !aTouched.Contains(iComponent))
                        {
                            aTouched.Add(iComponent);
                            oObject.m_aNodes.Add(this.Touch(iComponent, x, y));
                        }
                    }
                }
            }

            foreach (Ground ground in groundSymbols)
            {
                this.TouchAt(ground.m_iPosX, ground.m_iPosY);
            }
            if (triangle != null)
            {
                triangle.m_Node = this.TouchAt(triangle.m_iPosX, triangle.m_iPosY);
            }
            return m_aNodes;
        }

        /// <summary>
        /// returns the busbars in the order FindNodes made them
        /// </summary>
        public ArrayList GetBusbars()
        {
            return m_aBusbars;
        }

        /// <summary>
        /// The icon with the given ID; an icon ID 0 stands for its 1-based position, as in
        /// CheckIcons.
        /// </summary>
        private static MIMICIcon FindIcon(ArrayList icons, byte byIconID)
        {
            for (int i = 0; i < icons.Count; i++)
            {
                MIMICIcon icon = (MIMICIcon)icons[i];
                if ((icon.m_byIconID == 0 ? (byte)(i + 1) : icon.m_byIconID) == byIconID)
                {
                    return icon;
                }
            }
            return null;
        }

        /// <summary>
        /// Numbers the 8-connected components of the set pixels that are not covered; returns how
        /// many there are.
        /// </summary>
        private int FindComponents(byte[,] wallpaper, int width, int height, bool[,] aCovered)
        {
            m_aComponents = new int[width, height];
            int iComponents = 0;
            Stack stack = new Stack();
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (wallpaper[x, y] != 1 || aCovered[x, y] || m_aComponents[x, y] != 0)
                    {
                        continue;
                    }
                    iComponents++;
                    m_aComponents[x, y] = iComponents;
                    stack.Push(new int[] { x, y });
                    while (stack.Count > 0)
                    {
                        int[] aPixel = (int[])stack.Pop();
                        for (int nx = aPixel[0] - 1; nx <= aPixel[0] + 1; nx++)
                        {
                            for (int ny = aPixel[1] - 1; ny <= aPixel[1] + 1; ny++)
                            {
                                if (nx >= 0 && ny >= 0 && nx < width && ny < height
                                    && wallpaper[nx, ny] == 1 && !aCovered[nx, ny] && m_aComponents[nx, ny] == 0)
                                {
                                    m_aComponents[nx, ny] = iComponents;
                                    stack.Push(new int[] { nx, ny });
                                }
                            }
                        }
                    }
                }
            }
            return iComponents;
        }

        /// <summary>
        /// A symbol touches the component that holds its position pixel, at that pixel; null when
        /// the pixel is covered by an icon.
        /// </summary>
        private Node TouchAt(int iX, int iY)
        {
            int iComponent = m_aComponents[iX, iY];
            return (iComponent == 0) ? null : this.Touch(iComponent, iX, iY);
        }

        /// <summary>
        /// Returns the node that a toucher of the component gets at pixel (iX, iY): the
        /// component's one node, made by its first toucher, or on a busbar a new node for each
        /// toucher.
        /// </summary>
        private Node Touch(int iComponent, int iX, int iY)
        {
            if (m_aIsBusbar[iComponent])
            {
                Busbar busbar = (Busbar)m_aComponentTargets[iComponent];
                if (busbar == null)
                {
                    busbar = new Busbar();
                    busbar.m_sBusbarName = "Busbar" + (m_aBusbars.Count + 1);
                    busbar.m_aNodes = new ArrayList();
                    m_aBusbars.Add(busbar);
                    m_aComponentTargets[iComponent] = busbar;
                }
                // busbar nodes are not clickable, so they stay out of the node list
                Node busbarNode = this.NewNode(busbar.m_sBusbarName + "/" + (busbar.m_aNodes.Count + 1), iX, iY);
                busbar.m_aNodes.Add(busbarNode);
                return busbarNode;
            }

            Node node = (Node)m_aComponentTargets[iComponent];
            if (node == null)
            {
                node = this.NewNode("Node" + (m_aNodes.Count + 1), iX, iY);
                m_aNodes.Add(node);
                m_aComponentTargets[iComponent] = node;
            }
            return node;
        }

        private Node NewNode(string sName, int iX, int iY)
        {
            Node node = new Node();
            node.m_sNodeName = sName;
            node.m_iX = iX + m_iUpperLeftX;
            node.m_iY = iY + m_iUpperLeftY;
            return node;
        }
    }
}
