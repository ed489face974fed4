using System;
using System.IO;
using System.Reflection;
using Xunit;

// The program keeps its state in statics (Program.Manager, DataFile, Figure.SelectedFigure)
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pentamino.Tests
{
    /// <summary>
    /// Starts the program's parts as Main joins them, over an empty puzzles folder.
    /// </summary>
    static class TestPad
    {
        public const int CellWidth = 10;

        public static string NewManager()
        {
            string dataPath = Path.Combine(Path.GetTempPath(), "pentamino-" + Guid.NewGuid().ToString("N"))
                + Path.DirectorySeparatorChar;
            Program.Manager = new GameManager(dataPath);
            Figure.SelectFigure(null);
            return dataPath;
        }

        public static T Field<T>(object obj, string name)
        {
            for (Type t = obj.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo fi = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (fi != null)
                    return (T)fi.GetValue(obj);
            }
            throw new ArgumentException(name);
        }

        /// <summary>
        /// Saves a puzzle whose outline is the twelve figures as they are made, each in a 5x5
        /// block of its own (four blocks a row), and returns its path.
        /// </summary>
        public static string SaveFigurePuzzle()
        {
            Sketch sk = new Sketch();
            sk.Name = "Figures";
            sk.Author = "Test";
            sk.Cells = FigurePuzzleCells();
            sk.SizeX = sk.Cells.GetLength(0);
            sk.SizeY = sk.Cells.GetLength(1);
            string path = Program.Manager.DataFile.GetNewAvailableFileName();
            Assert.True(Program.Manager.DataFile.SaveSketch(path, sk));
            return path;
        }

        private static byte[,] FigurePuzzleCells()
        {
            byte[,] cells = new byte[20, 15];
            for (int k = 0; k < 12; k++)
            {
                Figure f = new Figure((FigureType)k, CellWidth);
                f.MoveTo(BlockX(k), BlockY(k));
                FigureExp fe = f.Export(0, 0, true);
                for (int y = 0; y < 5; y++)
                    for (int x = 0; x < 5; x++)
                        if (fe.GetAt(x, y) != 0)
                            cells[fe.OffsetX + x, fe.OffsetY + y] = 1;
            }
            return cells;
        }

        // The first filled column and row
        private static void Corner(byte[,] cells, out int minX, out int minY)
        {
            minX = int.MaxValue;
            minY = int.MaxValue;
            for (int j = 0; j < cells.GetLength(1); j++)
                for (int i = 0; i < cells.GetLength(0); i++)
                    if (cells[i, j] != 0)
                    {
                        minX = Math.Min(minX, i);
                        minY = Math.Min(minY, j);
                    }
        }

        public static int BlockX(int k)
        {
            return (k % 4) * 5 * CellWidth;
        }

        public static int BlockY(int k)
        {
            return (k / 4) * 5 * CellWidth;
        }

        /// <summary>
        /// Starts a game of the puzzle as Start new game does and returns its view.
        /// </summary>
        public static GamePadView StartGame(string path)
        {
            Program.Manager.PadViewDlg.SetActiveView(ActiveViewMode.SolvingPuzzle);
            Assert.True(Program.Manager.PadViewDlg.LoadSketch(path));
            return (GamePadView)Program.Manager.GetActiveView();
        }

        public static GamePadCtrl Pad(PadView view)
        {
            return Field<GamePadCtrl>(view, "m_padCtrl");
        }

        public static Figure[] Figures(PadView view)
        {
            return Field<Figure[]>(Pad(view), "m_figures");
        }

        /// <summary>
        /// The pixel place, in the pad field, where figure k lies in the puzzle's outline.
        /// </summary>
        public static void TargetOf(PadView view, int k, out int x, out int y)
        {
            // The loaded outline is centred: the shift of its corner moves every figure alike
            int minX, minY, origX, origY;
            Corner(Pad(view).GetSketch().Cells, out minX, out minY);
            Corner(FigurePuzzleCells(), out origX, out origY);
            x = BlockX(k) + (minX - origX) * CellWidth;
            y = BlockY(k) + (minY - origY) * CellWidth;
        }

        /// <summary>
        /// Moves every figure but the kept one far off the field, so taps find no other.
        /// </summary>
        public static void ClearField(PadView view, Figure kept)
        {
            int n = 0;
            foreach (Figure f in Figures(view))
                if (f != kept)
                    f.MoveTo(-1000 - 100 * n++, -1000);
        }

        /// <summary>
        /// Drags the figure with the stylus so that its grid corner ends near (x, y) of the field.
        /// </summary>
        public static void Drag(PadView view, Figure f, int x, int y)
        {
            System.Drawing.Rectangle field = Field<System.Drawing.Rectangle>(view, "m_fieldRect");
            int px = 0, py = 0;
            for (int c = 0; c < 25; c++)
            {
                px = f.X + (c % 5) * CellWidth + CellWidth / 2;
                py = f.Y + (c / 5) * CellWidth + CellWidth / 2;
                if (f.IsClicked(px, py))
                    break;
            }
            int dx = x - f.X;
            int dy = y - f.Y;
            view.OnTipDown(field.Left + px, field.Top + py);
            view.OnTipMove(field.Left + px + dx / 2, field.Top + py + dy / 2);
            view.OnTipUp(field.Left + px + dx, field.Top + py + dy);
        }

        public static void Stroke(PadView view, int x1, int y1, int x2, int y2)
        {
            view.OnTipDown(x1, y1);
            for (int s = 1; s <= 8; s++)
                view.OnTipMove(x1 + (x2 - x1) * s / 8, y1 + (y2 - y1) * s / 8);
            view.OnTipUp(x2, y2);
        }

        // The figure's filled cells, moved to the grid's corner, as text
        public static string Shape(Figure f)
        {
            FigureExp fe = f.Export(0, 0, false);
            string s = "";
            for (int y = 0; y < 5; y++)
                for (int x = 0; x < 5; x++)
                    s += fe.GetAt(x, y) != 0 ? "#" : ".";
            return s;
        }
    }
}
