/*
 * Holds the twelve figure exports that make up one solved board. It is built from live figures,
 * whose exports are shifted to a common origin, from exports already read, or empty so
 * SolutionData can fill it slot by slot. GetHashFromShape folds the twelve figure shapes into one
 * number for comparing solutions.
 */
namespace Pentamino
{
    class Solution
    {
        private const int NumberOfFigures = 12;
        FigureExp[] m_figExps = new FigureExp[NumberOfFigures];

        public Solution(Figure[] figures)
        {
            int baseX;
            int baseY;
            // The smallest left and top over all figures become the shared origin; top-lefts (3,5)
            // and (2,7) give base (2,5).
            this.GetFiguresBase(figures, out baseX, out baseY);

            for (int i = 0; i < NumberOfFigures; i++)
            {
                this.m_figExps[i] = figures[i].Export(baseX, baseY, true);
            }
        }

        public Solution(FigureExp[] figExports)
        {
            for (int i = 0; i < NumberOfFigures; i++)
            {
                this.m_figExps[i] = figExports[i];
            }
        }

        public Solution()
        {
            for (int i = 0; i < NumberOfFigures; i++)
            {
                this.m_figExps[i] = null;
            }
        }

        public void SetExportAt(int index, FigureExp figExp)
        {
            this.m_figExps[index] = figExp;
        }

        public FigureExp GetExportAt(int index)
        {
            return this.m_figExps[index];
        }

        public void GetFiguresBase(Figure[] figures, out int baseX, out int baseY)
        {
            // Starting at int.MaxValue lets the first figure set both values.
            baseX = int.MaxValue;
            baseY = int.MaxValue;

            foreach (Figure fg in figures)
            {
                int left;
                int top;
                fg.GetTopLeft(out left, out top);
                if (left < baseX)
                    baseX = left;
                if (top < baseY)
                    baseY = top;
            }
        }

        // This is method to detect equality of 2 solutions.
        public int GetHashFromShape()
        {
            // A plain sum, so the same figures in a different array order give the same hash.
            int hash = 0;
            foreach (FigureExp fe in this.m_figExps)
            {
                hash += fe.GetHashFromShape();
            }
            return hash;
        }
    }
}
