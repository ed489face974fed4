/*
 * Tests the start screen's flying figures: it builds a fresh manager and start dialog, reads the
 * dialog's private flight object by reflection, and renders it before and after moving, so that
 * some pixels must change. It then moves the figures many more times and checks that each one's
 * position stays within the screen.
 */
using System.Drawing;
using Xunit;

namespace Pentamino.Tests
{
    public class StartScreenTests
    {
        private static Bitmap Frame(FlyingFigures flight)
        {
            // The bitmap takes the flight's own width and height, so each frame covers exactly the
            // area the figures move in.
            Bitmap bmp = new Bitmap(TestPad.Field<int>(flight, "m_width"), TestPad.Field<int>(flight, "m_height"));
            using (Graphics g = Graphics.FromImage(bmp))
                flight.Render(g);
            return bmp;
        }

        [Fact]
        public void FiguresFlyAndBounceInsideTheScreen()
        {
            // StartDlg is built from Program.Manager.PadViewDlg, so a fresh manager must exist
            // first.
            TestPad.NewManager();
            StartDlg dlg = new StartDlg(Program.Manager.PadViewDlg);
            FlyingFigures flight = TestPad.Field<FlyingFigures>(dlg, "m_flyingFigures");

            Bitmap first = Frame(flight);
            for (int i = 0; i < 30; i++)
                flight.MoveFigures();
            Bitmap next = Frame(flight);
            int changed = 0;
            // Only every second pixel in each direction is compared, a quarter of the frame, which
            // is enough to notice any movement.
            for (int y = 0; y < first.Height; y += 2)
                for (int x = 0; x < first.Width; x += 2)
                    if (first.GetPixel(x, y) != next.GetPixel(x, y))
                        changed++;
            Assert.True(changed > 0);

            // Long after every figure has met a wall, each still flies inside the screen
            for (int i = 0; i < 3000; i++)
                flight.MoveFigures();
            foreach (object m in TestPad.Field<object[]>(flight, "m_movements"))
            {
                int x = (int)m.GetType().GetProperty("X").GetValue(m, null);
                int y = (int)m.GetType().GetProperty("Y").GetValue(m, null);
                // The upper bound leaves room for a 5 by 5 cell block, so with CellWidth 10 a
                // figure's corner may reach at most 50 pixels short of the right or bottom edge.
                Assert.InRange(x, 0, first.Width - 5 * TestPad.CellWidth);
                Assert.InRange(y, 0, first.Height - 5 * TestPad.CellWidth);
            }
        }
    }
}
