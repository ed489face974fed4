using System;
using System.IO;
using System.Collections.Generic;

namespace Pentamino
{
    class SolutionData : BaseFile
    {
        // Returns new solutions or null
        public List<Solution> LoadSolutions(BinaryReader binReader)
        {
            // Null only when the section is missing; an empty list when it holds no readable
            // solution.
            if (!this.FindDataSection(binReader, FCC_Solutions))
                return null;


            // Read only to advance; the number of solutions comes from reading SOL1 chunks until
            // one fails.
            int size = binReader.ReadInt32();
            List<Solution> sols = new List<Solution>();

            Solution sol = null;
            do
            {
                // Stops at the first non-SOL1 tag or read failure; that tag's four bytes are
                // already consumed.
                sol = LoadSolution(binReader);
                if (sol != null)
                    sols.Add(sol);
            }
            while (sol != null);

            return sols;
        }

        private Solution LoadSolution(BinaryReader binReader)
        {
            try
            {
                if (!this.CheckForTag(binReader, FCC_Solution))
                    return null;

                int size = binReader.ReadInt32();
                Solution sol = new Solution();

                for (int i = 0; i < 12; i++)
                {
                    FigureExp figExp = new FigureExp();

                    // Sub-tags are consumed but not matched; fields are taken by position, so the
                    // order must stay as SaveSolution writes it.
                    this.CheckForTag(binReader, FCC_FigExportX);
                    figExp.OffsetX = this.ReadNumber(binReader);

                    this.CheckForTag(binReader, FCC_FigExportY);
                    figExp.OffsetY = this.ReadNumber(binReader);

                    this.CheckForTag(binReader, FCC_FigExportType);
                    figExp.Type = (FigureType)this.ReadNumber(binReader);

                    this.CheckForTag(binReader, FCC_FigExportCells);
                    byte[] cells = this.ReadArray(binReader);

                    // Convert set of indexes of set cells into format used by FigureExp. Format is [x, y][s, t].
                    for (int icell = 0; icell < cells.Length; icell += 2)
                    {
                        // Bytes come in (x, y) pairs, one pair per set cell; an odd length throws
                        // and drops this solution.
                        figExp.SetAt(cells[icell], cells[icell + 1], 1);
                    }
                    sol.SetExportAt(i, figExp);
                }
                return sol;
            }
            catch (Exception)
            {
                // Solutions read before the failing one are kept by LoadSolutions.
                return null;
            }
        }

        public void SaveSolutions(BinaryWriter binWriter, Solution[] sols)
        {
            // 8 covers each SOL1 tag and its size field.
            int length = (8 + this.GetDataSize()) * sols.Length;

            this.WriteTag(binWriter, FCC_Solutions);
            binWriter.Write(length);

            foreach (Solution sol in sols)
            {
                this.SaveSolution(binWriter, sol);
            }
        }

        private void SaveSolution(BinaryWriter binWriter, Solution sol)
        {
            int length = this.GetDataSize();

            this.WriteTag(binWriter, FCC_Solution);
            binWriter.Write(length);

            for (int i = 0; i < 12; i++)
            {
                FigureExp figExp = sol.GetExportAt(i);

                this.WriteTag(binWriter, FCC_FigExportX);
                this.WriteNumber(binWriter, figExp.OffsetX);

                this.WriteTag(binWriter, FCC_FigExportY);
                this.WriteNumber(binWriter, figExp.OffsetY);

                this.WriteTag(binWriter, FCC_FigExportType);
                this.WriteNumber(binWriter, (int)figExp.Type);

                this.WriteTag(binWriter, FCC_FigExportCells);

                // Declares exactly 10 bytes, so every figure must have exactly five set cells in
                // its 5x5 grid.
                int dataLength = 5 * 2; // 5 set cells, each stored as byte indexes (x, y)
                binWriter.Write(dataLength);

                // Row by row, each cell written as (column, row), the (x, y) order LoadSolution
                // passes to SetAt.
                for (int r = 0; r < 5; r++)
                {
                    for (int c = 0; c < 5; c++)
                    {
                        if (figExp.GetAt(c, r) != 0)
                        {
                            binWriter.Write((byte)c);
                            binWriter.Write((byte)r);
                        }
                    }
                }
            }
        }

        private int GetDataSize()
        {
            // 3 * 12 bytes for the X, Y and type triplets plus 18 for cells (4 tag, 4 size, 10
            // data) gives 54.
            int length = 0;
            
            length += 3 * 4; // offset x: tag, size and value

            length += 3 * 4; // offset y: tag, size and value

            length += 3 * 4; // type: tag, size and value
                
            length += 18; // cells: tag, size and 5 cells with two byte indexes (x, y)

            return length;
        }
    }
}
