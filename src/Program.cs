using System;
using System.IO;
using System.Windows.Forms;

namespace Pentamino
{
    static class Program
    {
        /// <summary>
        /// Joins the views, the stylus and the data file for every part of the game.
        /// </summary>
        public static GameManager Manager;

        [STAThread]
        static void Main()
        {
            // Puzzles and the saved game are kept in a folder beside the program
            string dataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Puzzles")
                + Path.DirectorySeparatorChar;
            Manager = new GameManager(dataPath);
            Application.Run(new StartDlg(Manager.PadViewDlg));
        }
    } // Program
} // Pentamino
