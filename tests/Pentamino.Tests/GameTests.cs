/*
 * Plays the solving view end to end on a puzzle built by TestPad, through the same calls the pad
 * dialog makes: drags, taps and strokes on the view. The tests then check docking, drawing order,
 * gestures, saved solutions and the postponed game. Each test starts with a new manager and a
 * freshly started game of twelve figures.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Pentamino.Tests
{
    public class GameTests
    {
        private GamePadView m_view;
        private string m_path;

        public GameTests()
        {
            TestPad.NewManager();
            m_path = TestPad.SaveFigurePuzzle();
            m_view = TestPad.StartGame(m_path);
        }

        private Figure DockAt(int k)
        {
            Figure f = TestPad.Figures(m_view)[k];
            int x, y;
            TestPad.TargetOf(m_view, k, out x, out y);
            // The drop point is 3 pixels right of and 4 pixels above the target, under half a
            // 10-pixel cell each way, so the snap in TryDropOnSketch rounds it back onto the
            // target.
            TestPad.Drag(m_view, f, x + 3, y - 4);
            return f;
        }

        private void DockAll()
        {
            TestPad.ClearField(m_view, null);
            // The first eleven are dragged in turn, and each must dock, which needs its target
            // cells still free of the figures docked before it.
            for (int k = 0; k < 11; k++)
                Assert.True(DockAt(k).Docked);

            // The last one through the pad, as the view drops it, without the solved message box
            Figure last = TestPad.Figures(m_view)[11];
            int x, y;
            TestPad.TargetOf(m_view, 11, out x, out y);
            last.MoveTo(x, y);
            Figure.SelectFigure(last);
            TestPad.Pad(m_view).DropFigure();
            Assert.True(last.Docked);
        }

        [Fact]
        public void DraggedFigureSnapsAndDocksOnlyOnFreeOutline()
        {
            Figure[] figs = TestPad.Figures(m_view);
            TestPad.ClearField(m_view, figs[0]);
            TestPad.Drag(m_view, figs[0], 150, 200);
            Assert.False(figs[0].Docked);

            DockAt(0);
            int x, y;
            TestPad.TargetOf(m_view, 0, out x, out y);
            Assert.True(figs[0].Docked);
            // Docking leaves the figure exactly on its target position in field pixels.
            Assert.Equal(x, figs[0].X);
            Assert.Equal(y, figs[0].Y);

            // A mouse moving with no button down is no drag
            typeof(PadViewDlg).GetMethod("PadViewDlg_MouseMove", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Program.Manager.PadViewDlg, new object[] { null, new MouseEventArgs(MouseButtons.None, 0, 5, 5, 0) });
            Assert.Equal(x, figs[0].X);

            // The picked figure comes on top; dropped over the docked one it lies above it
            figs[9].MoveTo(-200, 0);
            TestPad.Drag(m_view, figs[9], x, y);
            // The target cells already carry figure 0's mark, so figure 9 cannot dock there and
            // figure 0 stays docked.
            Assert.False(figs[9].Docked);
            Assert.True(figs[0].Docked);
            Assert.True(figs[9].Level > figs[0].Level);

            // Tapped in turn where each lies alone, the tapped one comes on top and stays drawn
            System.Drawing.Rectangle field = TestPad.Field<System.Drawing.Rectangle>(m_view, "m_fieldRect");
            for (int i = 0; i < 14; i++)
            {
                Figure tapped = figs[i % 2 == 0 ? 0 : 9];
                Figure other = figs[i % 2 == 0 ? 9 : 0];
                int ty = field.Top + y + (i % 2 == 0 ? 15 : 25);
                m_view.OnTipDown(field.Left + x + 35, ty);
                m_view.OnTipUp(field.Left + x + 35, ty);
                Assert.True(tapped.Level > other.Level);
                // After fourteen alternating taps every level is still at most 12, so raising a
                // figure does not let levels climb without bound.
                Assert.True(tapped.Level <= 12);
            }
        }

        [Fact]
        public void StrokesOnEmptySpaceTurnAndMirrorTheSelectedFigure()
        {
            Figure f = TestPad.Figures(m_view)[0];
            TestPad.ClearField(m_view, f);
            f.MoveTo(20, 20);
            Figure expected = new Figure(FigureType.F, TestPad.CellWidth);

            // A tap selects the figure and marks its side for diagonal strokes
            m_view.OnTipDown(55, 55);
            m_view.OnTipUp(55, 55);
            Assert.Same(f, Figure.SelectedFigure);

            // A horizontal stroke mirrors top to bottom and a vertical one left to right; the
            // expected figure gets the same calls so the two shapes can be compared.
            TestPad.Stroke(m_view, 120, 200, 200, 200);
            expected.MirrorHoriz();
            Assert.Equal(TestPad.Shape(expected), TestPad.Shape(f));

            TestPad.Stroke(m_view, 200, 120, 200, 200);
            expected.MirrorVert();
            Assert.Equal(TestPad.Shape(expected), TestPad.Shape(f));

            // The figure lies on the right of a stroke down to the right: a clockwise turn
            TestPad.Stroke(m_view, 150, 100, 200, 150);
            expected.RotateCW();
            Assert.Equal(TestPad.Shape(expected), TestPad.Shape(f));

            // The same diagonal drawn the other way leaves the figure on its left, which turns it
            // back counter-clockwise.
            TestPad.Stroke(m_view, 200, 150, 150, 100);
            expected.RotateCCW();
            Assert.Equal(TestPad.Shape(expected), TestPad.Shape(f));

            // Any other stroke deselects
            TestPad.Stroke(m_view, 150, 150, 150, 150);
            // A stroke with no length counts as such another stroke and leaves no figure selected.
            Assert.Null(Figure.SelectedFigure);
        }

        [Fact]
        public void ScatteredFiguresHoldOnlyTheCellsTheyCover()
        {
            TestPad.ClearField(m_view, null);
            DockAt(0);
            DockAt(4);
            m_view.ScatterFigures();

            Sketch sk = TestPad.Pad(m_view).GetSketch();
            // held counts every sketch cell that carries a figure mark, that is any value above 1,
            // since 1 is a free outline cell.
            int held = 0;
            foreach (byte c in sk.Cells)
                if (c > 1)
                    held++;
            int covered = 0;
            foreach (Figure f in TestPad.Figures(m_view))
            {
                if (!f.Docked)
                    continue;
                FigureExp fe = f.Export(0, 0, true);
                for (int y = 0; y < 5; y++)
                    for (int x = 0; x < 5; x++)
                        if (fe.GetAt(x, y) != 0 && sk.Cells[fe.OffsetX + x, fe.OffsetY + y] > 1)
                            covered++;
            }
            Assert.Equal(held, covered);
        }

        [Fact]
        public void DockedFigureIgnoresGestures()
        {
            TestPad.ClearField(m_view, null);
            Figure f = DockAt(0);
            Assert.True(f.Docked);
            string shape = TestPad.Shape(f);
            // The same horizontal stroke that mirrors a selected free figure leaves a docked one
            // unchanged.
            TestPad.Stroke(m_view, 150, 200, 220, 200);
            Assert.Equal(shape, TestPad.Shape(f));
        }

        [Fact]
        public void AllDockedSolvesAndTheSameSolutionIsSavedOnce()
        {
            DockAll();
            Assert.True(TestPad.Pad(m_view).IsCompleted());

            Assert.True(m_view.SaveSolution());
            // A second save of the same arrangement is refused, and the puzzle's header counts one
            // solution.
            Assert.False(m_view.SaveSolution());
            Assert.Equal(1, Program.Manager.DataFile.LoadInfoHeader(m_path).NumSolutions);
        }

        [Fact]
        public void SolutionViewerShowsTheSavedSolutionOverTheOutline()
        {
            SolPadView solView = ShowSolutionView();
            Assert.False(solView.IsSolved(m_path));

            Program.Manager.SetActiveView(ActiveViewMode.SolvingPuzzle);
            DockAll();
            Assert.True(m_view.SaveSolution());

            solView = ShowSolutionView();
            Assert.True(solView.IsSolved(m_path));
            Assert.True(solView.LoadSolutions(m_path));
            Figure[] game = TestPad.Figures(m_view);
            Figure[] shown = TestPad.Figures(solView);
            for (int k = 0; k < 12; k++)
            {
                int gx, gy, sx, sy;
                game[k].GetTopLeft(out gx, out gy);
                shown[k].GetTopLeft(out sx, out sy);
                // The stored solution puts each figure at the same top-left pixel and in the same
                // shape as in the finished game.
                Assert.Equal(new[] { gx, gy }, new[] { sx, sy });
                Assert.Equal(TestPad.Shape(game[k]), TestPad.Shape(shown[k]));
            }
            // With only one solution stored there is no next or previous one.
            Assert.False(solView.ShowNextSolution());
            Assert.False(solView.ShowPrevSolution());

            // Return to game: the game is as it was
            Program.Manager.SetActiveView(ActiveViewMode.SolvingPuzzle);
            // Switching views keeps each view object, so the solved game is still on the pad.
            Assert.Same(m_view, Program.Manager.GetActiveView());
            Assert.True(TestPad.Pad(m_view).IsCompleted());
        }

        private SolPadView ShowSolutionView()
        {
            Program.Manager.SetActiveView(ActiveViewMode.ViewSolution);
            return (SolPadView)Program.Manager.GetActiveView();
        }

        [Fact]
        public void PostponedGameResumesAlsoAfterARestartAndANewGameDeletesIt()
        {
            TestPad.ClearField(m_view, null);
            DockAt(3);
            DockAt(7);
            // Figure 5 is left free and off the cell grid, so its pixel position must come back
            // exactly, not snapped.
            TestPad.Figures(m_view)[5].MoveTo(13, 27);
            Figure[] before = TestPad.Figures(m_view);
            Assert.True(m_view.SaveGameState());

            // A restart: the same puzzles folder, a new manager
            string dataPath = Path.GetDirectoryName(m_path) + Path.DirectorySeparatorChar;
            // The state file's path is built from the folder, so the new manager finds the file
            // the old one wrote.
            Program.Manager = new GameManager(dataPath);
            Program.Manager.PadViewDlg.SetActiveView(ActiveViewMode.SolvingPuzzle);
            Assert.True(Program.Manager.PadViewDlg.ResumeGame());

            Figure[] after = TestPad.Figures(Program.Manager.GetActiveView());
            Assert.Equal(m_path, Program.Manager.GetActiveView().GetPathToSketch());
            for (int k = 0; k < 12; k++)
            {
                FigureExp b = before[k].Export(0, 0, false);
                FigureExp a = after[k].Export(0, 0, false);
                Assert.Equal(new[] { b.OffsetX, b.OffsetY, (int)b.Type }, new[] { a.OffsetX, a.OffsetY, (int)a.Type });
                Assert.Equal(TestPad.Shape(before[k]), TestPad.Shape(after[k]));
                // Every figure returns with its pixel offset, type, shape and docked flag.
                Assert.Equal(before[k].Docked, after[k].Docked);
            }

            // Loading the puzzle starts a new game, which removes the saved state, so there is
            // nothing left to resume.
            Assert.True(Program.Manager.PadViewDlg.LoadSketch(m_path));
            Assert.False(Program.Manager.PadViewDlg.ResumeGame());
        }

        [Fact]
        public void MissingOrForeignGameStateFileIsNotResumed()
        {
            Assert.False(m_view.LoadGameState());

            // A puzzle file put in place of the state file is not taken for a saved game: the view
            // refuses it and DataFile returns null.
            File.Copy(m_path, Program.Manager.GetPathToGameState());
            Assert.False(m_view.LoadGameState());
            Assert.Null(Program.Manager.DataFile.LoadGameState(Program.Manager.GetPathToGameState()));
        }
    }
}
