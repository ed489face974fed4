/*
 * Holds a figure as a 5×5 grid of cell values indexed [x, y], with a type and an x/y offset, and
 * packs the filled-cell layout plus both offsets into one int key. Cells are read and written one
 * at a time through GetAt/SetAt or through the array returned by GetCells, and Clear zeroes them.
 */
using System;

namespace Pentamino
{
    class FigureExp
    {
        private int m_offsetX;
        private int m_offsetY;
        private FigureType m_type;
        
        public int OffsetX
        {
            get { return m_offsetX; }
            set { m_offsetX = value; }
        }

        public int OffsetY
        {
            get { return m_offsetY; }
            set { m_offsetY = value; }
        }

        public FigureType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        int[,] m_cells = new int[5,5];

        public FigureExp()
        {
        }

        public int[,] GetCells()
        {
            // Hands out the array itself, so writes through it change this figure's cells.
            return m_cells;
        } // GetCells

        public void Clear()
        {
            for (int y = 0; y < 5; y++)
            {
                for (int x = 0; x < 5; x++)
                {
                    m_cells[x, y] = 0;
                }
            }
        } // Clear

        public int GetAt(int x, int y)
        {
            return m_cells[x,y];
        } // GetAt

        public void SetAt(int x, int y, int value)
        {
            m_cells[x,y] = value;
        } // SetAt

        // Create hash value from the figure with shifting bit sequence for every element
        public int GetHashFromShape()
        {
            // Scans row by row, x fastest, putting for each filled cell the count of empty cells
            // since the previous filled one into its own 3-bit group; empties after the last
            // filled cell add nothing. Example: filled (1,0) and (0,1) give 1, then (1<<3)+3 = 11;
            // with OffsetX 2 and OffsetY 1 this becomes (11<<6)+2 = 706, then (706<<6)+1 = 45185.
            int hash = 0;
            int fillCount = 0;
            bool first = true;

            for (int y = 0; y < 5; y++)
            {
                for (int x = 0; x < 5; x++)
                {
                    if (m_cells[x, y] != 0)
                    {
                        if (first)
                        {
                            hash = fillCount;
                            first = false;
                        }
                        else
                            hash = (hash << 3) + fillCount;
                        fillCount = 0;
                    }
                    else
                        fillCount++;
                }
            }

            // Add left offset and top offset to hash
            hash = (hash << 6) + OffsetX;
            hash = (hash << 6) + OffsetY;

            return hash;
        } // GetHashFromShape
    } // FigureExp
} // Pentamino
