/*
 * Drives the puzzle editor through the pad dialog and checks what it writes to the puzzles folder.
 * Each test gets a fresh manager and switches to the editing view with an empty sketch. It toggles
 * outline cells with taps, then saves, lists, reloads or deletes puzzles through DataFile.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Pentamino.Tests
{
    public class EditorTests
    {
        private string m_dataPath;
        private EditPadView m_view;

        public EditorTests()
        {
            m_dataPath = TestPad.NewManager();
            Program.Manager.PadViewDlg.SetActiveView(ActiveViewMode.EditingPuzzle);
            Assert.True(Program.Manager.PadViewDlg.LoadSketch(null));
            m_view = (EditPadView)Program.Manager.GetActiveView();
        }

        private void Tap(int i, int j)
        {
            System.Drawing.Rectangle field = TestPad.Field<System.Drawing.Rectangle>(m_view, "m_fieldRect");
            // The tip goes down 4 pixels inside the cell's top-left corner and lifts 2 pixels
            // further on, so with 10-pixel cells both points stay in cell i, j.
            int x = field.Left + i * TestPad.CellWidth + 4;
            int y = field.Top + j * TestPad.CellWidth + 4;
            m_view.OnTipDown(x, y);
            m_view.OnTipUp(x + 2, y + 2);
        }

        private ListBox ListPuzzles()
        {
            ListBox lb = new ListBox();
            Assert.True(Program.Manager.DataFile.PrepareListBoxWithPuzzles(lb));
            return lb;
        }

        [Fact]
        public void DrawnPuzzleIsSavedListedAndLoadedBack()
        {
            Tap(3, 4);
            Tap(4, 4);
            Tap(5, 4);
            // A second tap on the same cell clears it again, so only the three cells in row 4 are
            // saved, as the reload checks below confirm.
            Tap(9, 9);
            Tap(9, 9);
            Assert.True(m_view.SaveSketch("Bar", "Ann"));
            string first = m_dataPath + "00000001.ppz";
            Assert.True(File.Exists(first));

            PuzzleItem item = (PuzzleItem)ListPuzzles().Items[0];
            Assert.Equal(new[] { first, "Bar", "Ann" }, new[] { item.FilePath, item.Name, item.Author });

            // A new puzzle takes the next number
            Assert.True(Program.Manager.PadViewDlg.LoadSketch(null));
            Tap(1, 1);
            Assert.True(m_view.SaveSketch("Dot", "Bo"));
            Assert.True(File.Exists(m_dataPath + "00000002.ppz"));

            // Edit loads it back and saves to the same file
            Assert.True(Program.Manager.PadViewDlg.LoadSketch(first));
            Assert.Equal("Bar", m_view.GetSketchName());
            EditPadCtrl ctrl = TestPad.Field<EditPadCtrl>(m_view, "m_padCtrl");
            Assert.Equal(3, ctrl.GetUsedCount());
            Sketch sk = ctrl.GetSketch();
            Assert.Equal(new byte[] { 1, 1, 1, 0 }, new[] { sk.Cells[3, 4], sk.Cells[4, 4], sk.Cells[5, 4], sk.Cells[9, 9] });
            Tap(6, 4);
            Assert.True(m_view.SaveSketch("Bar", "Ann Lee"));
            Assert.Equal(2, Directory.GetFiles(m_dataPath, "*.ppz").Length);
            // The rewritten file holds the three first cells plus the one tapped at 6, 4.
            Assert.Equal(4, Program.Manager.DataFile.LoadSketch(first).GetNumberOfCells());
        }

        [Fact]
        public void SixtyCellsAtMostAndClearEmptiesThePad()
        {
            EditPadCtrl ctrl = TestPad.Field<EditPadCtrl>(m_view, "m_padCtrl");
            // Taps fill rows 0 to 2 at twenty cells each, and the 61st lands on cell 0, 3; the
            // editor refuses it, so the count stops at 60 and that cell stays empty.
            for (int n = 0; n < 61; n++)
                Tap(n % 20, n / 20);
            Assert.Equal(60, ctrl.GetUsedCount());
            Assert.Equal(0, ctrl.GetSketch().Cells[0, 3]);

            m_view.ClearPad();
            Assert.Equal(0, ctrl.GetSketch().GetNumberOfCells());
            // After the clear the same cell is accepted, so the limit counts only cells now on the
            // pad.
            Tap(0, 3);
            Assert.Equal(1, ctrl.GetUsedCount());
        }

        [Fact]
        public void DeletedPuzzleLeavesTheList()
        {
            Tap(2, 2);
            Assert.True(m_view.SaveSketch("Gone", ""));
            string path = ((PuzzleItem)ListPuzzles().Items[0]).FilePath;

            Program.Manager.DataFile.DeleteFile(path);
            Assert.False(File.Exists(path));
            Assert.Empty(ListPuzzles().Items);
        }
    }
}
