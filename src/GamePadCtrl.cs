/*
 * Holds the twelve figures on a game board over the sketch kept by the base class and applies
 * moves to them. PlaceFigures scatters the figures mostly over empty 5 by 5 areas of the sketch.
 * DropFigure snaps and stacks the selected figure, and TryDropAllFigures runs it for every figure.
 * Stacking order lives in each figure's Level: selection picks the highest level under the point,
 * CorrectLevels compacts levels when a figure is picked up, and DrawFigures paints in ascending
 * level. Every move acts on the shared Figure.SelectedFigure. Saving and restoring go through
 * Program.Manager.DataFile.
 */
using System.Collections.Generic;
using System.Drawing;

// Call for SelectFigure method must be proceeded by Draw method!

namespace Pentamino
{
    class GamePadCtrl:PadCtrl
    {
        /// <summary>
        /// Also the highest level that gets painted, since DrawFigures walks levels 1 up to this
        /// value.
        /// </summary>
        protected const int NumberOfFigures = 12;

        protected int m_cellWidth;
        protected Figure[] m_figures = new Figure[NumberOfFigures];

        /// <summary>
        /// Seeded from the current millisecond, so the seed is one of 1000 values from 0 to 999.
        /// </summary>
        private System.Random m_random = new System.Random(System.DateTime.Now.Millisecond);

        public GamePadCtrl(int dimX, int dimY, int cellWidth)
        : base(dimX, dimY)
        {
            m_cellWidth = cellWidth;
            CreateFigures();
        }

        /// <summary>
        /// Makes sure there are at least twelve candidate blocks. It then gives each figure, in
        /// array order, a different block drawn at random from the first twelve entries. Free
        /// blocks past index 11 are never used.
        /// </summary>
        public void PlaceFigures()
        {
            // Get skeches free of any figure
            List<Block> freeList = CountFreeBlocks();

            // Add blocks if necessary in order tohave NumberOfFigures Blocks in the list
            if (freeList.Count < NumberOfFigures)
            {
                for (int i = freeList.Count; i < NumberOfFigures; i++)
                {
                    // Padding blocks start at a random cell, columns 0 to SizeX-2, shifted a third
                    // of a cell. Example: cellWidth 30 and column 4 give x = 130.
                    int x = m_cellWidth * m_random.Next(m_sketch.SizeX-1) + m_cellWidth/3;
                    int y = m_cellWidth * m_random.Next(m_sketch.SizeY-1) + m_cellWidth/3;
                    freeList.Add(new Block(x, y));
                }
            }

            // Place the figures into random blocks
            int nFiguresPlaced = 0;
            // Upper bounds for a jittered position, five cells short of the right and bottom
            // edges. Example: SizeX 20 and cellWidth 30 give pX = 450.
            int pX = (m_sketch.SizeX - 5) * m_cellWidth;
            int pY = (m_sketch.SizeY - 5) * m_cellWidth;
            while (nFiguresPlaced < NumberOfFigures)
            {
                // A used block is skipped by drawing again, so the loop ends once all twelve
                // indices have been drawn.
                int nBlock = m_random.Next(NumberOfFigures);
                Block bl = freeList[nBlock];
                if(bl.IsAvailable)
                {
                    int bX = bl.X;
                    int bY = bl.Y;
                    // Shifts by -2 to +2 cells: Next(4w) - 2w lies in [-2w, 2w-1], for example
                    // [-60, 59] when w is 30.
                    bX = bX + m_random.Next(m_cellWidth*4) - m_cellWidth*2;
                    bY = bY + m_random.Next(m_cellWidth*4) - m_cellWidth*2;
                    // A jittered point outside (0, pX) or (0, pY) falls back to the block's own
                    // corner.
                    if(bX > 0 && bX < pX && bY > 0 && bY < pY)
                        m_figures[nFiguresPlaced].MoveTo(bX, bY);
                    else
                        m_figures[nFiguresPlaced].MoveTo(bl.X, bl.Y);
                    bl.IsAvailable = false;
                    nFiguresPlaced++;
                }
            }
        }

        /// <summary>
        /// Drops each figure in array order, snapping those that fit and setting levels. A later
        /// figure lands above any earlier one it overlaps.
        /// </summary>
        public void TryDropAllFigures()
        {
            // The selected figure(if any) will lose its rank of the selected figure
            // and go back to its initial position.
            Figure oldSelected = Figure.SelectedFigure;
            foreach(Figure f in m_figures)
            {
                Figure.SelectFigure(f);
                DropFigure();
            }

            // Restoring the selected figure
            Figure.SelectFigure(oldSelected);
        }

        /// <summary>
        /// Picks the clicked figure with the highest Level. On a tie the first in array order wins,
        /// and a figure at level 0 or below is never chosen. When nothing is hit, the current
        /// selection stays as it was and false is returned.
        /// </summary>
        public bool SelectFigure(int x, int y)
        {
            bool fSelected = false;
            int maxLevel = 0;

            foreach(Figure fig in m_figures)
            {
                if (fig.IsClicked(x, y))
                {
                    if (fig.Level > maxLevel)
                    {
                        maxLevel = fig.Level;
                        Figure.SelectFigure(fig);
                        fSelected = true;
                    }
                }
            }
            return fSelected;
        }

        public void DropFigure()
        {
            if (Figure.SelectedFigure == null)
                return;

            // Undocks the figure and remembers its unsnapped place, so a rejected drop can put it
            // back.
            Figure.SelectedFigure.DropOnSketch(false);
            int prevX = Figure.SelectedFigure.X;
            int prevY = Figure.SelectedFigure.Y;

            int dropX, dropY;
            // A successful snap moves the figure to the returned position before overlaps are
            // tested.
            bool fToBoard = Figure.SelectedFigure.TryDropOnSketch(m_sketch, out dropX, out dropY);
            if(fToBoard)
                Figure.SelectedFigure.MoveTo(dropX, dropY);

            // Tests overlap against every other figure; the highest level among those it overlaps
            // decides its place in the stack.
            bool fIntersectionExists = false;
            int maxLevel = 0;
            foreach(Figure f in m_figures)
            {
                if(!Figure.SelectedFigure.Equals(f))
                if (Figure.SelectedFigure.IsIntersectWithFigure(f))
                {
                    if (f.Level > maxLevel)
                        maxLevel = f.Level;
                    fIntersectionExists = true;
                }
            }
            // DrawFigures paints levels up to twelve only: with a figure beneath already there,
            // the others are renumbered from one in the order they are drawn.
            if (maxLevel >= NumberOfFigures)
            {
                List<Figure> drawOrder = new List<Figure>();
                for (int l = 1; l <= NumberOfFigures; l++)
                    foreach (Figure f in m_figures)
                        if (!Figure.SelectedFigure.Equals(f) && f.Level == l)
                            drawOrder.Add(f);
                maxLevel = 0;
                foreach (Figure f in drawOrder)
                    f.SetLevel(++maxLevel);
            }
            // Example: overlaps at levels 3 and 7 put the figure at 8, and no overlap makes it 1.
            // If a figure at level 12 overlaps and all others hold levels 1 to 12, they become 1
            // to 11 and this one takes 12.
            Figure.SelectedFigure.SetLevel(maxLevel + 1);

            // A snapped figure that overlaps another returns to its unsnapped place undocked; one
            // with no overlap is docked. A figure that did not snap stays where it is, undocked.
            if (fToBoard)
            {
                if (fIntersectionExists)
                    Figure.SelectedFigure.MoveTo(prevX, prevY);
                else
                    Figure.SelectedFigure.DropOnSketch(true);
            }
        }

        /// <summary>
        /// True only when all twelve figures are docked.
        /// </summary>
        public bool IsCompleted()
        {
            int nDocked = 0;
            foreach (Figure f in m_figures)
            {
                if (f.Docked)
                    nDocked++;
            }
            if (nDocked == NumberOfFigures)
                return true;
            return false;
        }

        /// <summary>
        /// False covers a duplicate shape as well as any exception from DataFile.SaveSolution.
        /// </summary>
        public bool SaveSolution()
        {
            try
            {
                return Program.Manager.DataFile.SaveSolution(m_pathToSketch, m_figures);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Any exception while saving becomes false.
        /// </summary>
        public bool SaveGameState()
        {
            try
            {
                // Save the sketch path, the sketch, the figures and their positions.
                string filePath = Program.Manager.GetPathToGameState();
                Program.Manager.DataFile.SaveGameState(filePath,
                                                       m_pathToSketch,
                                                       m_figures);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public void DeleteGameState()
        {
            string filePath = Program.Manager.GetPathToGameState();
            Program.Manager.DataFile.DeleteFile(filePath);
        }

        /// <summary>
        /// Loads the saved sketch path first, then rebuilds the figures by index from the saved
        /// entries. A saved list shorter than twelve raises IndexOutOfRangeException, which ends as
        /// false.
        /// </summary>
        public bool LoadGameState()
        {
            try
            {
                string filePath = Program.Manager.GetPathToGameState();
                GameStateInfo gsInfo = Program.Manager.DataFile.LoadGameState(filePath);

                if (gsInfo == null)
                {
                    return false;
                }
                if (!LoadSketch(gsInfo.PathToSketch))
                {
                    return false;
                }
                // Place the figures to the saved positions
                for (int i = 0; i < NumberOfFigures; i++)
                {
                    m_figures[i] = new Figure(gsInfo.Figures[i], 0, 0, m_cellWidth, false);
                }

                // Clearing the selection first means TryDropAllFigures restores no selection
                // afterwards.
                Figure.SelectFigure(null);
                TryDropAllFigures();
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Does nothing when no figure is selected.
        /// </summary>
        public void MoveFigureRel(int x, int y)
        {
            if (Figure.SelectedFigure != null)
            {
                Figure.SelectedFigure.MoveToRel(x, y);
            }
        }

        /// <summary>
        /// The array index fixes where each type sits. That order breaks ties within a level for
        /// both SelectFigure and DrawFigures.
        /// </summary>
        private void  CreateFigures()
        {
            m_figures[0] = new Figure(FigureType.F, m_cellWidth);
            m_figures[1] = new Figure(FigureType.I, m_cellWidth);
            m_figures[2] = new Figure(FigureType.L, m_cellWidth);
            m_figures[3] = new Figure(FigureType.N, m_cellWidth);
            m_figures[4] = new Figure(FigureType.P, m_cellWidth);
            m_figures[5] = new Figure(FigureType.T, m_cellWidth);
            m_figures[6] = new Figure(FigureType.U, m_cellWidth);
            m_figures[7] = new Figure(FigureType.V, m_cellWidth);
            m_figures[8] = new Figure(FigureType.W, m_cellWidth);
            m_figures[9] = new Figure(FigureType.X, m_cellWidth);
            m_figures[10] = new Figure(FigureType.Y, m_cellWidth);
            m_figures[11] = new Figure(FigureType.Z, m_cellWidth);
        }

        /// <summary>
        /// Tests the 5 by 5 cell square whose top-left cell is (x, y). Callers must keep x+4 and
        /// y+4 inside Cells.
        /// </summary>
        private bool IsEmptyBlock(int x, int y)
        {
            for (int j = y; j < y+5; j++)
            {
                for (int i = x; i < x+5; i++)
                {
                    if (m_sketch.Cells[i, j] != 0)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Tiles the sketch in steps of 5 cells and returns the pixel corner of each empty square.
        /// A square is tried only when it starts below SizeX-5 and SizeY-5, so SizeX 10 tries only
        /// column 0.
        /// </summary>
        private List<Block> CountFreeBlocks()
        {
            List<Block> freeList = new List<Block>();
            for (int j = 0; j < m_sketch.SizeY-5; j+=5 )
            {
                for (int i = 0; i < m_sketch.SizeX-5; i+=5)
                {
                    if (IsEmptyBlock(i, j))
                    {
                        int x = i * m_cellWidth;
                        int y = j * m_cellWidth;
                        freeList.Add(new Block(x, y));
                    }
                }
            }
            return freeList;
        }

        /// <summary>
        /// Requires Figure.SelectedFigure to be set, since its level is written directly. Lifts it
        /// to 12, then for each level 1 to 11 pulls the nearest overlapping figure above each other
        /// figure down to the level just over it.
        /// </summary>
        public void CorrectLevels()
        {
            Figure.SelectedFigure.SetLevel(NumberOfFigures);
            for(int l = 1; l < NumberOfFigures; l++)
            {
                foreach (Figure f in m_figures)
                {
                    if(!f.Equals(Figure.SelectedFigure))
                    if(f.Level == l)
                    {
                        CorrectAboveFigureLevel(f);
                    }
                }
            }
        }

        protected void CorrectAboveFigureLevel(Figure belowFigure)
        {
            // Starting at twelve keeps the lifted figure out and finds the lowest overlapping
            // level above. Example: a figure at 2 overlapped by figures at 5 and 7 sends the one
            // at 5 down to 3.
            int tempLevel = NumberOfFigures;
            Figure tempFigure = null;
            foreach (Figure f in m_figures)
            {
                if (!f.Equals(Figure.SelectedFigure))
                if (!f.Equals(belowFigure))
                if(belowFigure.IsIntersectWithFigure(f))
                if (f.Level > belowFigure.Level)
                if (f.Level < tempLevel)
                {
                    tempLevel = f.Level;
                    tempFigure = f;
                }
            }
            if (tempFigure != null)
            {
                tempFigure.SetLevel(belowFigure.Level + 1);
            }
        }

        /// <summary>
        /// Draws the grid through the base class first, so the figures are painted over it.
        /// </summary>
        public override void Draw(Graphics g, int xOffset, int yOffset, int cellWidth)
        {
            base.Draw(g, xOffset, yOffset, cellWidth);
            DrawFigures(g, xOffset, yOffset);
        }

        /// <summary>
        /// Paints in ascending level, so higher figures cover lower ones; a figure whose level lies
        /// outside 1 to 12 is not drawn.
        /// </summary>
        protected void DrawFigures(Graphics g, int xOffset, int yOffset)
        {
            for (int i = 1; i <= NumberOfFigures; i++ )
            {
                foreach (Figure f in m_figures)
                {
                    if (f.Level == i)
                        f.Draw(g, xOffset, yOffset);
                }
            }
        }

        /// <summary>
        /// Pixel corner of a spot where a figure may be placed. IsAvailable is cleared once a
        /// figure takes it.
        /// </summary>
        private class Block
        {
            private int m_x;
            private int m_y;
            private bool m_isAvailable;
            public int X{ get{return m_x;} }
            public int Y{ get{return m_y;} }
            public bool IsAvailable{ get{return m_isAvailable;}
                                     set{m_isAvailable = value;    } }

            public Block(int x, int y)
            {
                m_x = x;
                m_y = y;
                m_isAvailable = true;
            }
        }
    }
}
