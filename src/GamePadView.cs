/*
 * Turns stylus events on the game board into moves of the figures held by a GamePadCtrl and
 * redraws after each event. A tip-down on a figure starts a drag; anywhere else it starts a
 * gesture trace for Program.Manager.StylusRecognizer. On tip-up, a drag ends with a drop and a
 * completion check. A trace is recognised as a command: the context menu, or a mirror or rotation
 * of the selected figure. Screen points are shifted by the field's top-left corner before reaching
 * the controller.
 */
using System.Drawing;

namespace Pentamino
{
    public class GamePadView:PadView
    {
        private int m_clickedX;
        private int m_clickedY;
        /// <summary>
        /// True from a tip-down that missed every figure until the next tip-up. While true, moves
        /// and the tip-up feed the gesture trace instead of dragging.
        /// </summary>
        private bool m_scratchingCmd;

        /// <summary>
        /// A freshly loaded sketch starts a new game: figures are scattered and dropped, and any
        /// saved game state is deleted.
        /// </summary>
        public override bool LoadSketch(string fileName)
        {
            if (base.LoadSketch(fileName))
            {
                GamePadCtrl pad = (GamePadCtrl)m_padCtrl;
                pad.PlaceFigures();
                pad.TryDropAllFigures();
                pad.DeleteGameState();
                ReDraw();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the shared selection so no figure stays selected from before.
        /// </summary>
        public override void ReceivingControl()
        {
            Figure.SelectFigure(null);
        }

        public void ScatterFigures()
        {
            ((GamePadCtrl)m_padCtrl).PlaceFigures();
            // Docks and levels follow the new places, as after loading a sketch.
            ((GamePadCtrl)m_padCtrl).TryDropAllFigures();
            ReDraw();
        }

        protected override void ReDraw()
        {
            // Draws the guidelines
            base.ReDraw();

            // Draws the figures on the pad
            ((GamePadCtrl)m_padCtrl).Draw(m_graphics, m_fieldRect.Left, m_fieldRect.Top, m_cellWidth);
        }

        /// <summary>
        /// A hit runs CorrectLevels, which puts the picked figure on top of the stack while it is
        /// dragged.
        /// </summary>
        public override void OnTipDown(int x, int y)
        {
            GamePadCtrl pad = (GamePadCtrl)m_padCtrl;

            int xShifted = x - m_fieldRect.Left;
            int yShifted = y - m_fieldRect.Top;

            if (pad.SelectFigure(xShifted, yShifted))
            {
                m_scratchingCmd = false;
                pad.CorrectLevels();
                Program.Manager.StylusRecognizer.SetFigurePoint(new Point(x, y));
            }
            else
            {
                m_scratchingCmd = true;
                // Kept in screen coordinates for placing the context menu.
                m_clickedX = x;
                m_clickedY = y;
                Program.Manager.StylusRecognizer.StartNewTrace(new Point(x, y));
            }
            ReDraw();
        }

        public override void OnTipUp(int x, int y)
        {
            if (m_scratchingCmd)
            {
                m_scratchingCmd = false;
                StylusCommand scrcmd = Program.Manager.StylusRecognizer.RecognizeGesture();
                switch (scrcmd)
                {
                    case StylusCommand.CurvedLine:
                        Program.Manager.PadViewDlg.ShowGameContextMenu(new Point(m_clickedX, m_clickedY));
                        break;
                    case StylusCommand.MirrorOnHoriz:
                        // Shape commands act on the figure still selected from an earlier pick,
                        // and only while it is not docked.
                        if (Figure.SelectedFigure != null && !Figure.SelectedFigure.Docked)
                            Figure.SelectedFigure.MirrorHoriz();
                        break;
                    case StylusCommand.MirrorOnVert:
                        if (Figure.SelectedFigure != null && !Figure.SelectedFigure.Docked)
                            Figure.SelectedFigure.MirrorVert();
                        break;
                    case StylusCommand.RotateCounterClockWise:
                        if (Figure.SelectedFigure != null && !Figure.SelectedFigure.Docked)
                            Figure.SelectedFigure.RotateCCW();
                        break;
                    case StylusCommand.RotateClockWise:
                        if (Figure.SelectedFigure != null && !Figure.SelectedFigure.Docked)
                            Figure.SelectedFigure.RotateCW();
                        break;
                    default:
                        // releasing the figure
                        Figure.SelectFigure(null);
                        break;
                }
            }
            else
            {
                // Tip up on the figure
                if (Figure.SelectedFigure != null)
                {
                    GamePadCtrl pad = (GamePadCtrl)m_padCtrl;
                    int xShifted = x - m_fieldRect.Left;
                    int yShifted = y - m_fieldRect.Top;
                    // Applies the final stylus position before the drop, so the figure lands where
                    // the tip was lifted.
                    pad.MoveFigureRel(xShifted, yShifted);
                    pad.DropFigure();

                    if (pad.IsCompleted())
                    {
                        Program.Manager.PadViewDlg.ShowSolvedMessage();
                    }
                }
            }
            ReDraw();
        }

        public override void OnTipMove(int x, int y)
        {
            if (m_scratchingCmd)
            {
                Program.Manager.StylusRecognizer.AddPointToTrace(new Point(x, y));
            }
            else
            {
                // Move the figure with the stylus
                if (Figure.SelectedFigure != null)
                {
                    int xShifted = x - m_fieldRect.Left;
                    int yShifted = y - m_fieldRect.Top;
                    ((GamePadCtrl)m_padCtrl).MoveFigureRel(xShifted, yShifted);
                }
            }

            ReDraw();
        }

        public bool SaveSolution()
        {
            return ((GamePadCtrl)m_padCtrl).SaveSolution();
        }

        public bool SaveGameState()
        {
            return ((GamePadCtrl)m_padCtrl).SaveGameState();
        }

        public bool LoadGameState()
        {
            if (((GamePadCtrl)m_padCtrl).LoadGameState())
            {
                 ReDraw();
                return true;
            }
            return false;
        }
    }
}
