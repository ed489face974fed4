using System.Drawing;

namespace Pentamino
{
    /// <summary>
    /// Owns the pad dialog, its three views and the stylus; a view keeps its state while another
    /// one is shown.
    /// </summary>
    class GameManager
    {
        // Fits the 240x294 forms: the start screen then holds at least twelve 5x5-cell blocks
        private const int CellWidth = 10;
        private const string GameStateFileName = "SavedGame.dat";

        private string m_pathToGameState;
        private PadViewDlg m_padViewDlg;
        private Stylus m_stylus;
        private GamePadView m_gamePadView;
        private EditPadView m_editPadView;
        private SolPadView m_solPadView;
        private ActiveViewMode m_activeViewMode = ActiveViewMode.UnknownMode;

        /// <summary>
        /// dataPath is the puzzles' folder and ends in a separator.
        /// </summary>
        public GameManager(string dataPath)
        {
            DataFile.SetDataPath(dataPath);
            m_pathToGameState = dataPath + GameStateFileName;
            m_padViewDlg = new PadViewDlg();
        }

        public int GetCellWidth()
        {
            return CellWidth;
        }

        public DataFile DataFile
        {
            get { return DataFile.Instance(); }
        }

        public string GetPathToGameState()
        {
            return m_pathToGameState;
        }

        public Stylus StylusRecognizer
        {
            get { return m_stylus; }
        }

        public PadViewDlg PadViewDlg
        {
            get { return m_padViewDlg; }
        }

        public PadView GetActiveView()
        {
            switch (m_activeViewMode)
            {
                case ActiveViewMode.SolvingPuzzle:
                    return m_gamePadView;
                case ActiveViewMode.EditingPuzzle:
                    return m_editPadView;
                case ActiveViewMode.ViewSolution:
                    return m_solPadView;
                default:
                    return null;
            }
        }

        public ActiveViewMode GetActiveViewMode()
        {
            return m_activeViewMode;
        }

        public void SetActiveView(ActiveViewMode mode)
        {
            // The views call back through Program.Manager, so they are made on first use
            if (m_stylus == null)
                CreateViews();

            PadView view = GetActiveView();
            if (view != null)
                view.LosingControl();

            m_activeViewMode = mode;
            view = GetActiveView();
            if (view != null)
                view.ReceivingControl();
        }

        private void CreateViews()
        {
            int width = m_padViewDlg.ClientSize.Width;
            int height = m_padViewDlg.ClientSize.Height;
            m_stylus = new Stylus(width, height);

            // The field leaves a cell and a half at the top and bottom for the editor's counters
            int dimX = width / CellWidth - 2;
            int dimY = height / CellWidth - 4;
            Rectangle fieldRect = new Rectangle((width - dimX * CellWidth) / 2,
                (height - dimY * CellWidth) / 2, dimX * CellWidth, dimY * CellWidth);

            m_gamePadView = new GamePadView();
            m_gamePadView.Create(new GamePadCtrl(dimX, dimY, CellWidth), width, height, dimX, dimY, fieldRect, CellWidth);
            m_editPadView = new EditPadView();
            m_editPadView.Create(new EditPadCtrl(dimX, dimY), width, height, dimX, dimY, fieldRect, CellWidth);
            m_solPadView = new SolPadView();
            m_solPadView.Create(new SolPadCtrl(dimX, dimY, CellWidth), width, height, dimX, dimY, fieldRect, CellWidth);
        }
    } // GameManager
} // Pentamino
