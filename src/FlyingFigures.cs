/*
 * Animates the twelve pentomino figures as a bouncing scene: each figure is paired by index with a
 * Movement that steps its position on every MoveFigures call, and the scene is redrawn into an
 * offscreen bitmap that Render copies onto a caller's Graphics. The constructor reads the cell
 * width before CreateFigures and PlaceFigures, since figure sizes and the placement grid depend on
 * it. Every eleventh MoveFigures call turns one randomly chosen figure clockwise, and a Movement
 * picks a new random heading whenever its figure reaches a border.
 */
using System;
using System.Drawing;

namespace Pentamino
{
    class FlyingFigures
    {
        private const int NumberOfFigures = 12;
        private const int RotationCount = 10; // Rotate next figure after this number of drawings

        private int m_width;
        private int m_height;
        private int m_cellWidth;
        private Graphics m_graphics;
        private Bitmap m_bitmap;
        private SolidBrush m_backBrush;
        /// <summary>
        /// Indexed in parallel with m_movements: figure i is drawn at movement i's position.
        /// </summary>
        private Figure[] m_figures = new Figure[NumberOfFigures];
        private Movement[] m_movements = new Movement[NumberOfFigures];
        private Random m_random = new Random((int)DateTime.Now.Ticks / 7);
        private int m_rotationCounter;

        private enum FlyingDirectionX 
        { 
            None, 
            Left, 
            Right 
        };

        private enum FlyingDirectionY 
        { 
            None, 
            Up, 
            Down 
        };
        
        private enum IncrementType { Plus, Minus, Zero };

        public FlyingFigures(int width, int height)
        {
            m_width = width;
            m_height = height;
            // Read first because CreateFigures sizes every figure with it and PlaceFigures builds
            // its slot grid from it.
            m_cellWidth = Program.Manager.GetCellWidth();

            CreateFigures();
            PlaceFigures();

            if (m_bitmap != null)
            {
                m_bitmap.Dispose();
                m_bitmap = null;
            }

            if (m_graphics != null)
            {
                m_graphics.Dispose();
                m_graphics = null;
            }

            m_bitmap = new Bitmap(m_width, m_height);
            m_graphics = Graphics.FromImage(m_bitmap);

            m_backBrush = new SolidBrush(Color.LightYellow);
            m_rotationCounter = 0;
        } // FlyingFigures

        private void CreateFigures()
        {
            m_figures[ 0] = new Figure(FigureType.F, m_cellWidth);
            m_figures[ 1] = new Figure(FigureType.I, m_cellWidth);
            m_figures[ 2] = new Figure(FigureType.L, m_cellWidth);
            m_figures[ 3] = new Figure(FigureType.N, m_cellWidth);
            m_figures[ 4] = new Figure(FigureType.P, m_cellWidth);
            m_figures[ 5] = new Figure(FigureType.T, m_cellWidth);
            m_figures[ 6] = new Figure(FigureType.U, m_cellWidth);
            m_figures[ 7] = new Figure(FigureType.V, m_cellWidth);
            m_figures[ 8] = new Figure(FigureType.W, m_cellWidth);
            m_figures[ 9] = new Figure(FigureType.X, m_cellWidth);
            m_figures[10] = new Figure(FigureType.Y, m_cellWidth);
            m_figures[11] = new Figure(FigureType.Z, m_cellWidth);

            // Levels run from 1 to 12 in array order, so each figure gets a distinct level.
            int lev = 1;
            foreach (Figure fig in m_figures)
            {
                fig.SetLevel(lev);
                lev++;
            }
        } // CreateFigures

        private void PlaceFigures()
        {
            // Select random initial position
            int maxX = m_width - (5 * m_cellWidth);
            // maxX and maxY are the largest top-left positions that keep a figure's 5×5-cell box
            // inside the area; numX and numY count whole box-sized slots per axis. Example: width
            // 400, height 300 and cell width 10 give 50-pixel slots, numX 8, numY 6, 48 slots, x
            // among 0, 50, …, 350, and maxX 350.
            int maxY = m_height - (5 * m_cellWidth);

            int numX = m_width / (5 * m_cellWidth);
            int numY = m_height / (5 * m_cellWidth);

            // Each start position is drawn again until no earlier figure holds that slot, so all
            // twelve start in distinct slots; this needs numX × numY to be at least 12, or the
            // retry loop never ends.
            for (int i = 0; i < NumberOfFigures; i++)
            {
                bool dup;
                int x, y;
                do
                {
                    dup = false;
                    x = (m_random.Next(numX)) * 5 * m_cellWidth;
                    y = (m_random.Next(numY)) * 5 * m_cellWidth;

                    // Compare with previous movement
                    for (int prev = 0; prev < i; prev++)
                    {
                        if (m_movements[prev].X == x && m_movements[prev].Y == y)
                        {
                            dup = true;
                            break;
                        }
                    }
                } while (dup);

                m_movements[i] = new Movement(x, y, maxX, maxY);
            }    
        } // PlaceFigures

        public void MoveFigures()
        {
            // Move all figures
            for (int i = 0; i < NumberOfFigures; i++)
            {
                m_movements[i].MakeMove();
            }

            // Pre-increment with '>' fires when the counter reaches 11 and then restarts from 0,
            // so one figure turns on every 11th call rather than every 10th.
            if (++m_rotationCounter > RotationCount)
            {
                m_rotationCounter = 0;

                // Rotate one figure
                int num = m_random.Next(NumberOfFigures);
                m_figures[num].RotateCW();
            }

            // Drawing comes after moving and rotating so the bitmap shows the new state; Render
            // only copies what this last produced.
            Draw();
        } // MoveFigures

        private void Draw()
        {
            // Draw all figures
            DrawBackground();
            // Figures are painted over a freshly filled background in array order, so a later
            // figure covers an earlier one where they overlap.
            for (int i = 0; i < NumberOfFigures; i++)
            {
                m_figures[i].Draw(m_graphics, m_movements[i].X, m_movements[i].Y);
            }
        } // Draw

        private void DrawBackground()
        {
            m_graphics.FillRectangle(m_backBrush, 0, 0, m_width, m_height);
        } // DrawBackground

        public void Render(Graphics g)
        {
            if (m_bitmap != null)
            {
                // Source and destination rectangles are the same size, so the bitmap is copied 1:1
                // without scaling.
                g.DrawImage(m_bitmap,
                            new Rectangle(0, 0, m_width, m_height),
                            new Rectangle(0, 0, m_width, m_height),
                            GraphicsUnit.Pixel);
            }
        } // Render

        /// <summary>
        /// Moves a point a pixel at a time per axis using accumulators: each tick adds m_incStep to
        /// m_t, and when m_t reaches m_threshold the coordinate moves by m_inc (−1, 0 or +1) and
        /// the threshold is subtracted. The step/threshold ratio sets how often an axis moves,
        /// giving 16 headings in 22.5° steps. Example: index 1 uses X step 100 over threshold 47,
        /// so x moves every tick, and Y step 47 over 100, so y moves on about 47 of every 100
        /// ticks.
        /// </summary>
        private class Movement
        {
            private int m_x;
            private int m_y;
            private int m_maxX;
            private int m_maxY;
            private int m_thresholdX;
            private int m_thresholdY;
            private int m_incStepX;
            private int m_incStepY;
            private int m_incX;
            private int m_incY;
            private int m_tX;
            private int m_tY;

            public int X
            {
                get { return m_x; }
            }

            public int Y
            {
                get { return m_y; }
            }

            public Movement(int x, int y, int maxX, int maxY)
            {
                m_x = x;
                m_y = y;
                m_maxX = maxX;
                m_maxY = maxY;

                m_tX = 0;
                m_tY = 0;

                // A new Movement may start with any of the 16 headings.
                ChangeDirection(XDirection.Any, YDirection.Any);
            }

            public void MakeMove()
            {
                XDirection hitX = XDirection.Any;
                YDirection hitY = YDirection.Any;
                bool hit = false; // Collison occured, not enough to change x and y

                // Horizontal move
                m_tX += m_incStepX;
                if (m_tX >= m_thresholdX)
                {
                    m_x += m_incX;
                    m_tX -= m_thresholdX;

                    // Check for collisions on horizontal border
                    if (m_x < 0)
                    {
                        // A step past the left edge is undone and the horizontal accumulator
                        // cleared; the new heading must go right.
                        m_x -= m_incX;
                        m_tX = 0;
                        hit = true;
                        hitX = XDirection.Right;
                    }
                    else if (m_x >= m_maxX)
                    {
                        // The test is >=, so reaching maxX already counts as a hit; the new
                        // heading must go left.
                        m_x -= m_incX;
                        m_tX = 0;
                        hit = true;
                        hitX = XDirection.Left;
                    }
                }

                // Vertical move
                m_tY += m_incStepY;
                if (m_tY >= m_thresholdY)
                {
                    m_y += m_incY;
                    m_tY -= m_thresholdY;

                    // Check for collisions on vertical border
                    if (m_y < 0)
                    {
                        // y grows downward, so y < 0 is the top edge and the new heading must go
                        // down, while y >= m_maxY is the bottom edge and it must go up.
                        m_y -= m_incY;
                        m_tY = 0;
                        hit = true;
                        hitY = YDirection.Down;
                    }
                    else if (m_y >= m_maxY)
                    {
                        m_y -= m_incY;
                        m_tY = 0;
                        hit = true;
                        hitY = YDirection.Up;
                    }
                }

                // Both axes are checked before a new heading is chosen, so a corner hit constrains
                // x and y together.
                if (hit)
                {
                    ChangeDirection(hitX, hitY);
                }
            } // MakeMove

            private enum XDirection
            {
                Any,
                Left,
                Right
            }

            private enum YDirection
            {
                Any,
                Up,
                Down
            }

            /// <summary>
            /// Shared by all Movement instances and seeded separately from FlyingFigures' own
            /// generator.
            /// </summary>
            private static Random m_random = new Random((int)DateTime.Now.Ticks);

            private void ChangeDirection(XDirection horiz, YDirection vert)
            {
                // quarterDir (0–2) picks among three headings in a quadrant, halfDir (0–6) among
                // seven in a half, anyDir (0–15) any heading; offsets place them on the circle
                // where 0 is right, 4 up, 8 left and 12 down. A top-edge hit gives 9–15, bottom
                // 1–7, right edge 5–11, left edge 13–15 or 0–3 after the wrap, and a corner one
                // quadrant of three. Example: a right-edge hit with halfDir 3 gives 8, straight
                // left.
                int quarterDir = m_random.Next(3);
                int halfDir = m_random.Next(7);
                int anyDir = m_random.Next(16);

                switch (horiz)
                {
                    case XDirection.Any:
                        switch (vert)
                        {
                            case YDirection.Any:
                                UpdateParameters(anyDir);
                                break;
                            case YDirection.Down:
                                halfDir += 9;
                                UpdateParameters(halfDir);
                                break;
                            default:
                                halfDir += 1;
                                UpdateParameters(halfDir);
                                break;
                        }
                        break;
                    case XDirection.Left:
                        switch (vert)
                        {
                            case YDirection.Any:
                                halfDir += 5;
                                UpdateParameters(halfDir);
                                break;
                            case YDirection.Down:
                                quarterDir += 9;
                                UpdateParameters(quarterDir);
                                break;
                            default:
                                quarterDir += 5;
                                UpdateParameters(quarterDir);
                                break;
                        }
                        break;
                    default:
                        switch (vert)
                        {
                            case YDirection.Any:
                                halfDir += 13;
                                if (halfDir > 15)
                                    halfDir -= 16;
                                UpdateParameters(halfDir);
                                break;
                            case YDirection.Down:
                                quarterDir += 13;
                                UpdateParameters(quarterDir);
                                break;
                            default:
                                quarterDir += 1;
                                UpdateParameters(quarterDir);
                                break;
                        }
                        break;
                }
            } // ChangeDirection

            private void UpdateParameters(int angleIndex)
            {
                // Ensure index range
                if (angleIndex < 0)
                    angleIndex = 0;
                if (angleIndex > 15)
                    angleIndex = 15;

                // Scale direction vectors to -1..+1
                switch (angleIndex)
                {
                    // Sets the unit direction per axis and folds the index into a steepness 0–4
                    // within its quadrant (0 flat, 2 diagonal, 4 vertical): 8 maps to 0, 12 to 4,
                    // 5–7 to 3–1, 9–11 to 1–3 and 13–15 to 3–1. Example: 14 gives incX +1, incY +1
                    // and steepness 2.
                    case 0:
                    default:
                        m_incX = 1;
                        m_incY = 0;
                        angleIndex = 0;
                        break;
                    case 1:
                    case 2:
                    case 3:
                        m_incX = 1;
                        m_incY = -1;
                        break;
                    case 4:
                        m_incX = 0;
                        m_incY = -1;
                        angleIndex = 4;
                        break;
                    case 5:
                    case 6:
                    case 7:
                        m_incX = -1;
                        m_incY = -1;
                        angleIndex = 8 - angleIndex;
                        break;
                    case 8:
                        m_incX = -1;
                        m_incY = 0;
                        angleIndex = 0;
                        break;
                    case 9:
                    case 10:
                    case 11:
                        m_incX = -1;
                        m_incY = 1;
                        angleIndex -= 8;
                        break;
                    case 12:
                        m_incX = 0;
                        m_incY = 1;
                        angleIndex = 4;
                        break;
                    case 13:
                    case 14:
                    case 15:
                        m_incX = 1;
                        m_incY = 1;
                        angleIndex = 16 - angleIndex;
                        break;
                }

                // Get thresholds and increments
                switch (angleIndex)
                {
                    // Steepness 1 and 3 are mirror images and 2 moves both axes every tick; for 0
                    // only x advances and for 4 only y, since the other axis gets a zero step and
                    // a zero m_inc.
                    case 0:
                    default:
                        m_incStepX = 1;
                        m_incStepY = 0;
                        m_thresholdX = 1;
                        m_thresholdY = 1;
                        break;
                    case 1:
                        m_incStepX = 100;
                        m_incStepY = 47;
                        m_thresholdX = 47;
                        m_thresholdY = 100;
                        break;
                    case 2:
                        m_incStepX = 10;
                        m_incStepY = 10;
                        m_thresholdX = 10;
                        m_thresholdY = 10;
                        break;
                    case 3:
                        m_incStepX = 47;
                        m_incStepY = 100;
                        m_thresholdX = 100;
                        m_thresholdY = 47;
                        break;
                    case 4:
                        m_incStepX = 0;
                        m_incStepY = 1;
                        m_thresholdX = 1;
                        m_thresholdY = 1;
                        break;
                }
            } // UpdateParameters
        } // class Movement
    } // FlyingFigures
} // Pentamino
