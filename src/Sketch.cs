/*
 * Holds a puzzle outline as a SizeX × SizeY grid of bytes indexed [x, y], where any nonzero cell
 * belongs to the shape, with a name and author. It counts and clears cells and paints the filled
 * ones as khaki squares, either at a given cell size and offset or scaled to fit a rectangle.
 * Cells must be allocated to at least SizeX × SizeY before any of these are called.
 */
using System.Drawing;

namespace Pentamino
{
    public class Sketch
    {
        public string Name;
        public string Author;
        public int SizeX;
        public int SizeY;
        public byte[,] Cells;
        private SolidBrush m_brush;

        public Sketch()
        {
            m_brush = new SolidBrush(Color.Khaki);
        }

        public void ClearSketch()
        {
            for (int y = 0; y < SizeY; y++)
            {
                for (int x = 0; x < SizeX; x++)
                {
                    Cells[x, y] = 0;
                }
            }
        } // ClearSketch

        public void Reset()
        {
            Name = null;
            Author = null;
            ClearSketch();
        } // Reset

        public int GetNumberOfCells()
        {
            int num = 0;

            for (int y = 0; y < SizeY; y++)
            {
                for (int x = 0; x < SizeX; x++)
                {
                    if (Cells[x, y] != 0)
                    {
                        num++;
                    }
                }
            }

            return num;
        } // GetNumberOfCells

        public void Draw(Graphics g, int xOffset, int yOffset, int cellWidth)
        {
            int cw = cellWidth;
            // Outside puzzle editing each square is one pixel smaller while positions still step
            // by the full width, leaving a one-pixel gap between neighbouring cells.
            if (Program.Manager.GetActiveViewMode() != ActiveViewMode.EditingPuzzle)
            {
                cw--;
            }

            for (int y = 0; y < SizeY; y++)
            {
                for (int x = 0; x < SizeX; x++)
                {
                    if (Cells[x, y] != 0)
                    {
                        int rx = xOffset + x * cellWidth;
                        int ry = yOffset + y * cellWidth;
                        DrawCell(g, rx, ry, cw);
                    }
                }
            }
        } // Draw

        // Draw stretched to fit rectangle with cells equal scale
        public void Draw(Graphics g, int width, int height)
        {
            // Takes the smaller whole cell size of the two axes and centres the grid. Example: 200
            // × 100 with an 8 × 5 sketch gives cells of 20, x offset 20 and y offset 0.
            int cellX = width / SizeX;
            int cellY = height / SizeY;

            int cellWidth = cellX < cellY ? cellX : cellY;

            int xOffset = (width - cellWidth * SizeX) / 2;
            int yOffset = (height - cellWidth * SizeY) / 2;

            Draw(g, xOffset, yOffset, cellWidth);
        } // Draw


        private void DrawCell(Graphics g, int x, int y, int cellWidth)
        {
            g.FillRectangle(m_brush, x, y, cellWidth, cellWidth);
        }
    } // Sketch
} // Pentamino
