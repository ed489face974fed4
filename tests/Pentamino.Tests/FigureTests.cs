using Xunit;

namespace Pentamino.Tests
{
    public class FigureTests
    {
        private const int Cw = TestPad.CellWidth;

        // A 10x10 sketch whose outline is column 2, rows 1 to 6
        private static Sketch ColumnSketch()
        {
            Sketch sk = new Sketch();
            sk.SizeX = 10;
            sk.SizeY = 10;
            sk.Cells = new byte[10, 10];
            for (int j = 1; j <= 6; j++)
                sk.Cells[2, j] = 1;
            return sk;
        }

        [Fact]
        public void DocksOnlyOnFreeOutlineCellsAndUndockFreesThem()
        {
            Sketch sk = ColumnSketch();
            Figure a = new Figure(FigureType.I, Cw);
            Figure b = new Figure(FigureType.I, Cw);
            int x, y;

            // The I stands in grid column 2: at 0, 0 its cells lie in sketch column 2, rows 0 to 4
            a.MoveTo(0, 0);
            Assert.False(a.TryDropOnSketch(sk, out x, out y));

            a.MoveTo(4, 13);
            // At 4, 13 the snap rounds 0.4 and 1.3 cells to column 0 and row 1. The cells then
            // fall on rows 1 to 5, all outline, and the drop point is 0, 10 with 10-pixel cells.
            Assert.True(a.TryDropOnSketch(sk, out x, out y));
            Assert.Equal(new[] { 0, 10 }, new[] { x, y });
            a.MoveTo(x, y);
            a.DropOnSketch(true);

            b.MoveTo(0, 20);
            // Row 2 puts b on rows 2 to 6, four of which a has marked with its type, so b is
            // refused until a undocks and sets those cells back to 1.
            Assert.False(b.TryDropOnSketch(sk, out x, out y));
            a.DropOnSketch(false);
            Assert.True(b.TryDropOnSketch(sk, out x, out y));
        }

        [Fact]
        public void UndockAfterAnotherPuzzleLoadsLeavesItsCells()
        {
            Sketch sk = ColumnSketch();
            Figure a = new Figure(FigureType.I, Cw);
            int x, y;
            a.MoveTo(0, 10);
            Assert.True(a.TryDropOnSketch(sk, out x, out y));
            a.DropOnSketch(true);

            // Another puzzle copied into the same sketch, as PadCtrl.LoadSketch does
            sk.ClearSketch();
            sk.Cells[2, 2] = 1;
            // Undocking clears only cells that hold the I's own mark, so the new outline cell is
            // left alone and still counted.
            a.DropOnSketch(false);
            Assert.Equal(1, sk.GetNumberOfCells());
            Assert.Equal(1, sk.Cells[2, 2]);
        }

        [Fact]
        public void TurnsAndFlipsComeBackRound()
        {
            for (int t = 0; t < 12; t++)
            {
                Figure f = new Figure((FigureType)t, Cw);
                string start = TestPad.Shape(f);
                f.RotateCW();
                f.RotateCCW();
                Assert.Equal(start, TestPad.Shape(f));
                for (int i = 0; i < 4; i++)
                    f.RotateCW();
                Assert.Equal(start, TestPad.Shape(f));
                f.MirrorHoriz();
                f.MirrorHoriz();
                f.MirrorVert();
                f.MirrorVert();
                Assert.Equal(start, TestPad.Shape(f));
            }

            Figure l = new Figure(FigureType.L, Cw);
            string lStart = TestPad.Shape(l);
            l.RotateCW();
            // The L has no turn or mirror symmetry, so one turn or one flip must change its grid;
            // this proves the transforms really move cells.
            Assert.NotEqual(lStart, TestPad.Shape(l));
            l.RotateCCW();
            l.MirrorVert();
            Assert.NotEqual(lStart, TestPad.Shape(l));
        }

        [Fact]
        public void ExportAndImportRoundTrip()
        {
            Figure f = new Figure(FigureType.N, Cw);
            f.MoveTo(70, 40);
            f.RotateCW();

            // In cells against a base, as solutions keep it
            AssertAlike(f, new Figure(f.Export(20, 30, true), 20, 30, Cw, true));
            // In pixels against 0, 0, as the saved game keeps it
            f.MoveTo(37, -8);
            // Pixel offsets keep a position that is off the cell grid and above the base: here a
            // top-left of 47, 2. Cell offsets would divide 47 down to 4.
            AssertAlike(f, new Figure(f.Export(0, 0, false), 0, 0, Cw, false));

            // The same cells from another place in the grid export alike
            FigureExp left = new FigureExp();
            FigureExp right = new FigureExp();
            left.Type = FigureType.I;
            right.Type = FigureType.I;
            for (int y = 0; y < 5; y++)
            {
                left.SetAt(0, y, 1);
                right.SetAt(3, y, 1);
            }
            right.OffsetX = -3 * Cw;
            Figure a = new Figure(left, 0, 0, Cw, false);
            Figure b = new Figure(right, 0, 0, Cw, false);
            Assert.Equal(a.Export(0, 0, true).GetHashFromShape(), b.Export(0, 0, true).GetHashFromShape());
        }

        private static void AssertAlike(Figure expected, Figure actual)
        {
            int ex, ey, ax, ay;
            expected.GetTopLeft(out ex, out ey);
            actual.GetTopLeft(out ax, out ay);
            Assert.Equal(new[] { ex, ey }, new[] { ax, ay });
            Assert.Equal(TestPad.Shape(expected), TestPad.Shape(actual));
        }
    }
}
