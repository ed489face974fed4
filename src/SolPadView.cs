/*
 * Handles stylus input on the pad that shows solutions, passing the work to its SolPadCtrl. A
 * press on a figure starts a drag that moves it on every move and release event; a press elsewhere
 * starts a gesture trace that is classified on release, where a left or right stroke steps to the
 * previous or next solution, a curved line opens the context menu at the press point, and anything
 * else deselects. Each handler ends with ReDraw, which draws the base view and then the control's
 * current figures.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Pentamino
{
    class SolPadView : PadView
    {
        /// <summary>
        /// Set on press when no figure was hit; sends the following move and release events to
        /// gesture tracing instead of dragging.
        /// </summary>
        private bool m_scratchingCmd;
        private int m_clickedX;
        private int m_clickedY;

        public override void ReceivingControl()
        {
            Figure.SelectFigure(null);
        }

        public bool IsSolved(string path)
        {
            return (m_padCtrl as SolPadCtrl).IsSolved(path);
        } // IsSolved

        public bool LoadSolutions(string path)
        {
            SolPadCtrl ctrl = m_padCtrl as SolPadCtrl;
            // The view is redrawn only when loading succeeds; on failure the old picture stays.
            if (ctrl.LoadSolutions(path))
            {
                ReDraw();
                return true;
            }
            return false;
        } // LoadSolutions

        public bool ShowNextSolution()
        {
            SolPadCtrl ctrl = m_padCtrl as SolPadCtrl;
            if (ctrl.PrepareNextSolution())
            {
                ReDraw();
                return true;
            }
            return false;
        } // ShowNextSolution

        public bool ShowPrevSolution()
        {
            SolPadCtrl ctrl = m_padCtrl as SolPadCtrl;
            if (ctrl.PreparePrevSolution())
            {
                ReDraw();
                return true;
            }
            return false;
        } // ShowPrevSolution
    
        public override void OnTipDown(int x, int y)
        {
            SolPadCtrl ctrl = m_padCtrl as SolPadCtrl;

            // Stylus positions are turned into field coordinates by subtracting the field's
            // top-left corner before they reach the control.
            int fx = x - m_fieldRect.Left;
            int fy = y - m_fieldRect.Top;

            if (ctrl.SelectFigure(fx, fy))
            {
                m_scratchingCmd = false;
                ctrl.CorrectLevels();

                // The press point is kept as the figure point, which Stylus compares with a
                // diagonal stroke to pick the rotation direction.
                Program.Manager.StylusRecognizer.SetFigurePoint(new Point(x, y));
            }
            else
            {
                m_scratchingCmd = true;
                m_clickedX = x;
                m_clickedY = y;
                Program.Manager.StylusRecognizer.StartNewTrace(new Point(x, y));
            }

            ReDraw();
        } // OnTipDown

        public override void OnTipUp(int x, int y)
        {
            if (m_scratchingCmd)
            {
                m_scratchingCmd = false;
                StylusCommand cmd = Program.Manager.StylusRecognizer.RecognizeGesture();
                switch (cmd)
                {
                    case StylusCommand.LeftStroke:
                        // When there is no earlier or later solution the dialog is told so, with
                        // false for the backward direction and true for forward.
                        if (!(m_padCtrl as SolPadCtrl).PreparePrevSolution())
                            Program.Manager.PadViewDlg.ShowNoMoreSolutions(false);
                        break;
                    case StylusCommand.RightStroke:
                        if (!(m_padCtrl as SolPadCtrl).PrepareNextSolution())
                            Program.Manager.PadViewDlg.ShowNoMoreSolutions(true);
                        break;
                    case StylusCommand.CurvedLine:
                        // The menu opens where the gesture began, not where it ended.
                        Program.Manager.PadViewDlg.ShowSolutionContextMenu(new Point(m_clickedX, m_clickedY));
                        break;
                    default:
                        Figure.SelectFigure(null);
                        break;
                }
            }
            else
            {
                // Check if we are really moving figure
                if (Figure.SelectedFigure != null)
                {
                    SolPadCtrl ctrl = m_padCtrl as SolPadCtrl;

                    int fx = x - m_fieldRect.Left;
                    int fy = y - m_fieldRect.Top;

                    // Release gives the figure its final position through the same call the move
                    // handler uses.
                    ctrl.MoveFigureRel(fx, fy);
                }
            }

            ReDraw();
        } // OnTipUp

        public override void OnTipMove(int x, int y)
        {
            if (m_scratchingCmd)
            {
                Program.Manager.StylusRecognizer.AddPointToTrace(new Point(x, y));
            }
            else
            {
                // Check if we are really moving figure
                if (Figure.SelectedFigure != null)
                {
                    int fx = x - m_fieldRect.Left;
                    int fy = y - m_fieldRect.Top;
                    (m_padCtrl as SolPadCtrl).MoveFigureRel(fx, fy);
                }
            }

            ReDraw();
        } // OnTipMove

        protected override void ReDraw()
        {
            base.ReDraw();

            (m_padCtrl as SolPadCtrl).Draw(m_graphics, m_fieldRect.Left, m_fieldRect.Top, m_cellWidth);
        } // ReDraw
    } // SolPadView
} // Pentamino
