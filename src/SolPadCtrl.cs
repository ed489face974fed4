// Call for SelectFigure method must be proceeded by Draw method!

namespace Pentamino
{
    class SolPadCtrl : GamePadCtrl
    {
        /// <summary>
        /// Count and index of the solution shown; once solutions are loaded, the index stays
        /// between 0 and m_solTotalNum-1.
        /// </summary>
        private int m_solTotalNum;
        private int m_solCurrentIdx;
        private Solution[] m_solutions;

        public SolPadCtrl(int dimX, int dimY, int cellWidth)
            : base(dimX, dimY, cellWidth)
        {
        }

        /// <summary>
        /// True when the file's header records at least one solution; an unreadable header counts
        /// as unsolved.
        /// </summary>
        public bool IsSolved(string path)
        {
           InfoHeader infHdr = Program.Manager.DataFile.LoadInfoHeader(path);
           if (infHdr == null)
           {
               return false;
           }
           if (infHdr.NumSolutions > 0)
               return true;
           return false;
         }

        /// <summary>
        /// Loads the sketch before importing because GetBaseXY reads m_sketch. When no solutions
        /// can be loaded, both counters stay at 0 and false is returned.
        /// </summary>
        public bool LoadSolutions(string path)
        {
            m_solCurrentIdx = 0;
            m_solTotalNum = 0;
            LoadSketch(path);
            m_solutions = Program.Manager.DataFile.LoadSolutions(path);
            if (m_solutions == null)
                return false;
            m_solTotalNum = m_solutions.Length;
            ImportFigures(m_solCurrentIdx);
            return true;
        }

        public bool PrepareNextSolution()
        {
            // Example: with 3 solutions, moving forward stops at index 2; with none, m_solTotalNum
            // - 1 is -1 and nothing moves.
            if (m_solCurrentIdx >= m_solTotalNum - 1)
                return false;
            m_solCurrentIdx++;
            ImportFigures(m_solCurrentIdx);
            return true;
        }

        public bool PreparePrevSolution()
        {
            if (m_solCurrentIdx <= 0)
                return false;
            m_solCurrentIdx--;
            ImportFigures(m_solCurrentIdx);
            return true;
        }

        /// <summary>
        /// Replaces all twelve figures with those of the chosen solution, each built with the
        /// sketch's base point.
        /// </summary>
        private void ImportFigures(int solIndex)
        {
            if (solIndex < 0 || solIndex >= m_solTotalNum)
                return;

            Solution sol = m_solutions[solIndex];
            int baseX, baseY;
            GetBaseXY(out baseX, out baseY);

            for (int i = 0; i < NumberOfFigures; i++ )
            {
                FigureExp fe = sol.GetExportAt(i);
                m_figures[i] = new Figure(fe, baseX, baseY, m_cellWidth, true);
            }
        }

        /// <summary>
        /// Pixel position of the top-left corner of the box around the filled cells. Example:
        /// leftmost column 3, top row 2 and cellWidth 30 give (90, 60).
        /// </summary>
        private void GetBaseXY(out int baseX, out int baseY)
        {
            baseX = int.MaxValue;
            baseY = int.MaxValue;
            for (int j = 0; j < m_sketch.SizeY; j++)
            {
                for (int i = 0; i < m_sketch.SizeX; i++)
                {
                    if (m_sketch.Cells[i, j] != 0)
                    {
                        if (i < baseX)
                            baseX = i;
                        if (j < baseY)
                            baseY = j;
                    }
                }
            }
            baseX = baseX * m_cellWidth;
            baseY = baseY * m_cellWidth;
        }
    }
}
