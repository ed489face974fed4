using System;
using System.Collections.Generic;
using System.Drawing;

namespace Pentamino
{
    /// <summary>
    /// One pentomino in a 5x5 cell grid whose top-left corner stands at X, Y, in pixels of the pad
    /// field. A docked figure holds the outline cells it covers on the sketch.
    /// </summary>
    class Figure
    {
        private const int GridSize = 5;

        // The five rows of each type's grid, in FigureType order; '#' is a filled cell.
        private static readonly string[] Shapes =
        {
            "..... ..##. .##.. ..#.. .....",     // F
            "..#.. ..#.. ..#.. ..#.. ..#..",     // I
            ".#... .#... .#... .##.. .....",     // L
            "..#.. ..#.. .##.. .#... .....",     // N
            "..... .##.. .##.. .#... .....",     // P
            "..... .###. ..#.. ..#.. .....",     // T
            "..... .#.#. .###. ..... .....",     // U
            "..... .#... .#... .###. .....",     // V
            "..... .#... .##.. ..##. .....",     // W
            "..... ..#.. .###. ..#.. .....",     // X
            "..#.. .##.. ..#.. ..#.. .....",     // Y
            "..... .##.. ..#.. ..##. ....."      // Z
        };

        private static readonly Color[] Colors =
        {
            Color.Firebrick, Color.RoyalBlue, Color.ForestGreen, Color.DarkOrange,
            Color.MediumPurple, Color.Teal, Color.Sienna, Color.DeepPink,
            Color.Olive, Color.SteelBlue, Color.Goldenrod, Color.SeaGreen
        };

        private static Figure m_selectedFigure;

        private FigureType m_type;
        private int m_cellWidth;
        /// <summary>
        /// Indexed [x, y]; nonzero is a filled cell.
        /// </summary>
        private int[,] m_cells = new int[GridSize, GridSize];
        private int m_x;
        private int m_y;
        private int m_level;
        private bool m_docked;
        // The sketch of the last drop, the one whose cells a dock holds
        private Sketch m_sketch;
        // The point IsClicked found, relative to X and Y
        private int m_clickedX;
        private int m_clickedY;
        private SolidBrush m_brush;

        public Figure(FigureType type, int cellWidth)
        {
            m_type = type;
            m_cellWidth = cellWidth;
            m_level = 1;
            m_brush = new SolidBrush(Colors[(int)type]);

            string shape = Shapes[(int)type];
            for (int y = 0; y < GridSize; y++)
            {
                for (int x = 0; x < GridSize; x++)
                {
                    if (shape[y * (GridSize + 1) + x] == '#')
                        m_cells[x, y] = 1;
                }
            }
        }

        /// <summary>
        /// The mirror of Export: with inCells the offsets count cells, else pixels.
        /// </summary>
        public Figure(FigureExp figExp, int baseX, int baseY, int cellWidth, bool inCells)
            : this(figExp.Type, cellWidth)
        {
            for (int y = 0; y < GridSize; y++)
            {
                for (int x = 0; x < GridSize; x++)
                {
                    m_cells[x, y] = figExp.GetAt(x, y);
                }
            }
            int scale = inCells ? cellWidth : 1;
            m_x = baseX + figExp.OffsetX * scale;
            m_y = baseY + figExp.OffsetY * scale;
        }

        public static Figure SelectedFigure
        {
            get { return m_selectedFigure; }
        }

        public static void SelectFigure(Figure figure)
        {
            m_selectedFigure = figure;
        }

        public int Level
        {
            get { return m_level; }
        }

        public bool Docked
        {
            get { return m_docked; }
        }

        public int X
        {
            get { return m_x; }
        }

        public int Y
        {
            get { return m_y; }
        }

        public void SetLevel(int level)
        {
            m_level = level;
        }

        public void MoveTo(int x, int y)
        {
            m_x = x;
            m_y = y;
        }

        // Drag: the point found by IsClicked follows the stylus
        public void MoveToRel(int x, int y)
        {
            m_x = x - m_clickedX;
            m_y = y - m_clickedY;
        }

        public bool IsClicked(int x, int y)
        {
            int dx = x - m_x;
            int dy = y - m_y;
            if (dx < 0 || dy < 0 || dx >= GridSize * m_cellWidth || dy >= GridSize * m_cellWidth)
                return false;
            if (m_cells[dx / m_cellWidth, dy / m_cellWidth] == 0)
                return false;

            m_clickedX = dx;
            m_clickedY = dy;
            return true;
        }

        public void Draw(Graphics g, int xOffset, int yOffset)
        {
            foreach (Point cell in GetFilledCells())
            {
                g.FillRectangle(m_brush, xOffset + m_x + cell.X * m_cellWidth,
                    yOffset + m_y + cell.Y * m_cellWidth, m_cellWidth - 1, m_cellWidth - 1);
            }
        }

        public void RotateCW()
        {
            Rearrange(delegate(int x, int y) { return new Point(GridSize - 1 - y, x); });
        }

        public void RotateCCW()
        {
            Rearrange(delegate(int x, int y) { return new Point(y, GridSize - 1 - x); });
        }

        // Mirrors on a horizontal line: top and bottom change places
        public void MirrorHoriz()
        {
            Rearrange(delegate(int x, int y) { return new Point(x, GridSize - 1 - y); });
        }

        // Mirrors on a vertical line: left and right change places
        public void MirrorVert()
        {
            Rearrange(delegate(int x, int y) { return new Point(GridSize - 1 - x, y); });
        }

        /// <summary>
        /// Snaps the position to the nearest cell; true when every filled cell then lies on a
        /// free outline cell of the sketch.
        /// </summary>
        public bool TryDropOnSketch(Sketch sketch, out int dropX, out int dropY)
        {
            m_sketch = sketch;
            int col = (int)Math.Round((double)m_x / m_cellWidth);
            int row = (int)Math.Round((double)m_y / m_cellWidth);
            dropX = col * m_cellWidth;
            dropY = row * m_cellWidth;

            foreach (Point cell in GetFilledCells())
            {
                int i = col + cell.X;
                int j = row + cell.Y;
                if (i < 0 || j < 0 || i >= sketch.SizeX || j >= sketch.SizeY || sketch.Cells[i, j] != 1)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Docking marks the covered cells of the last dropped-on sketch with this type's mark;
        /// undocking frees only cells that carry it, so a sketch reloaded since keeps its cells.
        /// </summary>
        public void DropOnSketch(bool dock)
        {
            if (m_sketch != null)
            {
                byte mark = (byte)(2 + (int)m_type);
                if (dock)
                {
                    foreach (Point cell in GetFilledCells())
                        m_sketch.Cells[m_x / m_cellWidth + cell.X, m_y / m_cellWidth + cell.Y] = mark;
                }
                else
                {
                    for (int j = 0; j < m_sketch.SizeY; j++)
                        for (int i = 0; i < m_sketch.SizeX; i++)
                            if (m_sketch.Cells[i, j] == mark)
                                m_sketch.Cells[i, j] = 1;
                }
            }
            m_docked = dock;
        }

        public bool IsIntersectWithFigure(Figure figure)
        {
            foreach (Point a in GetFilledCells())
            {
                foreach (Point b in figure.GetFilledCells())
                {
                    int dx = m_x + a.X * m_cellWidth - (figure.m_x + b.X * figure.m_cellWidth);
                    int dy = m_y + a.Y * m_cellWidth - (figure.m_y + b.Y * figure.m_cellWidth);
                    if (Math.Abs(dx) < m_cellWidth && Math.Abs(dy) < m_cellWidth)
                        return true;
                }
            }
            return false;
        }

        // The pixel corner of the filled cells
        public void GetTopLeft(out int left, out int top)
        {
            int minX = GridSize;
            int minY = GridSize;
            foreach (Point cell in GetFilledCells())
            {
                minX = Math.Min(minX, cell.X);
                minY = Math.Min(minY, cell.Y);
            }
            left = m_x + minX * m_cellWidth;
            top = m_y + minY * m_cellWidth;
        }

        /// <summary>
        /// The cells moved to the grid's top-left corner, offset from the base to that corner in
        /// cells or in pixels, so one arrangement always exports alike.
        /// </summary>
        public FigureExp Export(int baseX, int baseY, bool inCells)
        {
            int left, top;
            GetTopLeft(out left, out top);
            int minX = (left - m_x) / m_cellWidth;
            int minY = (top - m_y) / m_cellWidth;

            FigureExp figExp = new FigureExp();
            figExp.Type = m_type;
            foreach (Point cell in GetFilledCells())
                figExp.SetAt(cell.X - minX, cell.Y - minY, 1);

            int scale = inCells ? m_cellWidth : 1;
            figExp.OffsetX = (left - baseX) / scale;
            figExp.OffsetY = (top - baseY) / scale;
            return figExp;
        }

        private List<Point> GetFilledCells()
        {
            List<Point> cells = new List<Point>();
            for (int y = 0; y < GridSize; y++)
            {
                for (int x = 0; x < GridSize; x++)
                {
                    if (m_cells[x, y] != 0)
                        cells.Add(new Point(x, y));
                }
            }
            return cells;
        }

        private delegate Point CellMove(int x, int y);

        private void Rearrange(CellMove move)
        {
            int[,] cells = new int[GridSize, GridSize];
            for (int y = 0; y < GridSize; y++)
            {
                for (int x = 0; x < GridSize; x++)
                {
                    Point to = move(x, y);
                    cells[to.X, to.Y] = m_cells[x, y];
                }
            }
            m_cells = cells;
        }
    } // Figure
} // Pentamino
