/*
 * A Windows Forms dialog that routes painting, stylus or mouse input and context-menu commands to
 * whichever pad view `Program.Manager` reports as active at that moment. Menu commands either
 * switch views or close the form with OK (main menu, postpone) or Retry (start a new game).
 * `PadView` keeps an off-screen bitmap: `ReDraw` fills it and `Render` copies it to the screen.
 * `PadCtrl` owns the cell grid and its file path and loads sketches through the manager's data
 * file. `EditPadView` and `EditPadCtrl` add editing: a tap toggles a cell up to a 60-cell cap, and
 * a curved gesture opens the edit menu. `Create` must run with a non-zero size before anything
 * draws, because it builds the bitmap, graphics and brush.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Pentamino.Resources;

namespace Pentamino
{
    /// <summary>
    /// Holds no view of its own. Every event asks the manager for the active view, so after
    /// `SetActiveView` both painting and input go to the new view without rebuilding the form.
    /// </summary>
    public class PadViewDlg : Form
    {
        #region Windows Form Designer generated code
        /// <summary>
        /// Disposed in `Dispose` only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
		#endregion

        private MenuItem menuItemSave;
        /// <summary>
        /// The numbered items `menuItem1` to `menuItem6` get the text "-" in `InitializeComponent`
        /// and act as separators between commands.
        /// </summary>
        private MenuItem menuItem5;
        private MenuItem menuItemMainMenu;
        private MenuItem menuItemClear;
        private MenuItem menuItem2;
        private MenuItem menuItemSolution;
        private MenuItem menuItem3;
        private MenuItem menuItemPostpone;
        private MenuItem menuItem4;
        private MenuItem menuItemStartNew;
        private MenuItem menuItemReturn;
        private MenuItem menuItem6;
        private MenuItem menuItemStartNew2;
        private MenuItem menuItemScatterFigures;
        private MenuItem menuItem1;
        /// <summary>
        /// There is one context menu per view mode. Each is opened at a point given in client
        /// coordinates by its `Show…ContextMenu` method.
        /// </summary>
        private ContextMenu contextMenuEdit;
        private ContextMenu contextMenuGame;
        private ContextMenu contextMenuSolution;

		public PadViewDlg()
		{
			InitializeComponent();
		}

        private void PadViewDlg_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// After this call, the form's next paint and mouse events are handled by the view the
        /// manager now returns.
        /// </summary>
        public void SetActiveView(ActiveViewMode mode)
        {
            Program.Manager.SetActiveView(mode);
        }

        /// <summary>
        /// Loads into whatever view is active. A null path resets the sketch and returns true.
        /// `EditPadView` also redraws its bitmap when the load succeeds.
        /// </summary>
        public bool LoadSketch(string path)
        {
            PadView pv = Program.Manager.GetActiveView();
            return pv.LoadSketch(path);
        }

        /// <summary>
        /// Returns the result of `LoadGameState` on the active view taken as a `GamePadView`.
        /// </summary>
        public bool ResumeGame()
        {
            GamePadView pv = Program.Manager.GetActiveView() as GamePadView;
            return pv.LoadGameState();
        }

        /// <summary>
        /// Does no drawing work itself; it only copies the bitmap the view last prepared.
        /// </summary>
        private void PadViewDlg_Paint(object sender, PaintEventArgs e)
        {
            PadView pv = Program.Manager.GetActiveView();
            pv.Render(e.Graphics);
        }

        /// <summary>
        /// Left empty so the form does not paint its background before `Paint` draws the view's
        /// bitmap over the client area.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        public void ShowEditContextMenu(Point point)
        {
            contextMenuEdit.Show(this, point);
        }

        public void ShowGameContextMenu(Point point)
        {
            contextMenuGame.Show(this, point);
        }

        public void ShowSolutionContextMenu(Point point)
        {
            contextMenuSolution.Show(this, point);
        }

        ////////////////////////////////////////
        // process interactive commands from user

        private void PadViewDlg_MouseDown(object sender, MouseEventArgs e)
        {
            // `Invalidate` only queues a repaint. The repaint then runs through `PadViewDlg_Paint`
            // and shows whatever the view changed in `OnTipDown`.
            PadView pv = Program.Manager.GetActiveView();
            pv.OnTipDown(e.X, e.Y);
            Invalidate();
        }

        private void PadViewDlg_MouseMove(object sender, MouseEventArgs e)
        {
            // A stylus moves only while it touches the screen; a mouse moves with no button down
            if (e.Button == MouseButtons.None)
                return;
            PadView pv = Program.Manager.GetActiveView();
            pv.OnTipMove(e.X, e.Y);
            Invalidate();
        }

        private void PadViewDlg_MouseUp(object sender, MouseEventArgs e)
        {
            // Always followed by a repaint, because `OnTipUp` may have toggled a cell and redrawn
            // the bitmap.
            PadView pv = Program.Manager.GetActiveView();
            pv.OnTipUp(e.X, e.Y);
            Invalidate();
        }

        private void menuItemClear_Click(object sender, EventArgs e)
        {
            // This item sits only in the edit menu, so the active view is expected to be an
            // `EditPadView` here.
            PadView pv = Program.Manager.GetActiveView();
            EditPadView ev = pv as EditPadView;
            ev.ClearPad();
            Invalidate();
        }

        private void menuItemSave_Click(object sender, EventArgs e)
        {
            // The dialog is prefilled with the sketch's current name and author, so saving again
            // keeps them unless the user edits them.
            SavePuzzleDlg dlg = new SavePuzzleDlg();

            EditPadView ev = Program.Manager.GetActiveView() as EditPadView;
            dlg.PuzzleName = ev.GetSketchName();
            dlg.PuzzleAuthor = ev.GetAuthorName();
            dlg.ShowDialog();
            if (dlg.DialogResult == DialogResult.OK)
            {
                string name = dlg.PuzzleName;
                string author = dlg.PuzzleAuthor;
                // For a sketch that has no file yet, `SaveSketch` first takes a new file name from
                // the data file.
                if (ev.SaveSketch(name, author) == true)
                {
                    string message = ResourceEng.IDS_SOLUTIONSAVED;
                    string caption = ResourceEng.IDS_GAMENAME;
                    DialogResult result = MessageBox.Show(message, caption,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1);
                    // "Yes" leaves for the main menu. "No" keeps this form open in edit mode.
                    if (result == DialogResult.Yes)
                    {
                        GotoMainMenu();
                        return;
                    }
                }
                else
                {
                    // On a failed save the form stays open and the sketch is left as it is.
                    string message = ResourceEng.IDS_ERRORSAVING;
                    string caption = ResourceEng.IDS_GAMENAME;
                    MessageBox.Show(message, caption);
                }
            }
        }

        private void menuItemMainMenu_Click(object sender, EventArgs e)
        {
            GotoMainMenu();
        }

        private void menuItemSolution_Click(object sender, EventArgs e)
        {
            // Does anything only while the game view is active. In other modes the click is
            // ignored.
            PadView game = Program.Manager.GetActiveView();
            if (game is GamePadView)
            {
                // The path must be read before switching, because after `SetActiveView` the
                // manager returns the solution view rather than the game.
                string path = game.GetPathToSketch();
                Program.Manager.SetActiveView(ActiveViewMode.ViewSolution);
                SolPadView solView = Program.Manager.GetActiveView() as SolPadView;
                // An unsolved puzzle shows a notice and switches straight back to the game view,
                // so the solution view is never painted.
                if (solView.IsSolved(path) == false)
                {
                    string message = ResourceEng.IDS_NOTSOLVEDYET;
                    string caption = ResourceEng.IDS_GAMENAME;
                    MessageBox.Show(message, caption);
                    Program.Manager.SetActiveView(ActiveViewMode.SolvingPuzzle);
                    return;
                }
                if (solView.LoadSolutions(path) == true)
                {
                    // Only a successful load repaints the form, which then shows the solution
                    // view.
                    Invalidate();
                    return;
                }
                else
                {
                    string message = ResourceEng.IDS_ERRORLOADSOLUTION;
                    string caption = ResourceEng.IDS_GAMENAME;
                    MessageBox.Show(message, caption);
                    // On a load failure the view falls back to the game, the same as the unsolved
                    // case.
                    Program.Manager.SetActiveView(ActiveViewMode.SolvingPuzzle);
                }
            }
        }

        private void menuItemPostpone_Click(object sender, EventArgs e)
        {
            // A non-game view makes the click a no-op.
            GamePadView pv = Program.Manager.GetActiveView() as GamePadView;
            if (pv == null) return;
            // When saving fails the form stays open, so the game is not lost.
            if (pv.SaveGameState() == false)
            {
                string caption = ResourceEng.IDS_GAMENAME;
                string message = ResourceEng.IDS_ERRORSAVEGAMESTATE;
                MessageBox.Show(message, caption);
                return;
            }
            // Closes with OK, the same result `GotoMainMenu` gives.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void menuItemStartNew_Click(object sender, EventArgs e)
        {
            GotoSelectPuzzle();
        }

        private void menuItemScatterFigures_Click(object sender, EventArgs e)
        {
            // Ignored unless a game is active. Otherwise the figures are rearranged and the form
            // is repainted.
            GamePadView pv = Program.Manager.GetActiveView() as GamePadView;
            if (pv == null) return;
            pv.ScatterFigures();
            Invalidate();
        }

        private void menuItemStartNew2_Click(object sender, EventArgs e)
        {
            // Does the same as "Start new game" in the game menu.
            GotoSelectPuzzle();
        }

        private void menuItemReturn_Click(object sender, EventArgs e)
        {
            // Switches back to the game view as it was left. Nothing is reloaded here.
            Program.Manager.SetActiveView(ActiveViewMode.SolvingPuzzle);
            Invalidate();
        }

        private void GotoMainMenu()
        {
            // `ShowDialog` hands this result to whoever showed the form, which lets that code tell
            // this exit apart from the Retry that `GotoSelectPuzzle` sets.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void GotoSelectPuzzle()
        {
            DialogResult = DialogResult.Retry;
            Close();
        }

        /// <summary>
        /// The user answers two yes/no questions. The first asks whether to save the solution. The
        /// second, shown after a "saved" or "already exists" message, asks whether to close the
        /// form.
        /// </summary>
        public void ShowSolvedMessage()
        {
            string message = ResourceEng.IDS_PUZZLESOLVED;
            string caption = ResourceEng.IDS_GAMENAME;
            DialogResult result = MessageBox.Show(message, caption,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button1);
            if (result == DialogResult.Yes)
            {
                try
                {
                    GamePadView gpv = Program.Manager.GetActiveView() as GamePadView;
                    // A false result means the solution is already stored, not that an error
                    // occurred; errors arrive as exceptions.
                    if (gpv.SaveSolution() == true)
                    {
                        message = ResourceEng.IDS_SOLUTIONSAVED;
                    }
                    else
                    {
                        message = ResourceEng.IDS_SOLUTIONEXISTS;
                    }
                    result = MessageBox.Show(message, caption,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1);
                    if (result == DialogResult.Yes)
                    {
                        Close();
                    }
                }
                catch (Exception e)
                {
                    // Any exception from saving is shown as "Error: " plus its message, and the
                    // form stays open.
                    message = "Error: " + e.Message;
                    MessageBox.Show(message, caption);
                }
            }
        }

        /// <summary>
        /// atUpperBound selects which end of the solution list was reached, and therefore which
        /// message is shown.
        /// </summary>
        public void ShowNoMoreSolutions(bool atUpperBound)
        {
            string caption = ResourceEng.IDS_GAMENAME;
            string message;
            if (atUpperBound == true)
            {
                message = ResourceEng.IDS_NOSOLATUPPER;
            }
            else
            {
                message = ResourceEng.IDS_NOSOLATBOTTOM;
            }
            MessageBox.Show(message, caption);
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Runs only when `disposing` is true, that is, on an explicit dispose rather than
			// finalization.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// The order of the `Add` calls sets the order of the menus, so "Scatter figures" appears
        /// first in the game menu even though it is created later. The form has a 240 by 294 client
        /// area, scales by DPI and scrolls when its content is larger.
        /// </summary>
        private void InitializeComponent()
        {
            this.contextMenuEdit = new System.Windows.Forms.ContextMenu();
            this.menuItemClear = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItemSave = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItemMainMenu = new System.Windows.Forms.MenuItem();
            this.contextMenuGame = new System.Windows.Forms.ContextMenu();
            this.menuItemSolution = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItemPostpone = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItemStartNew = new System.Windows.Forms.MenuItem();
            this.contextMenuSolution = new System.Windows.Forms.ContextMenu();
            this.menuItemReturn = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItemStartNew2 = new System.Windows.Forms.MenuItem();
            this.menuItemScatterFigures = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // contextMenuEdit
            // 
            this.contextMenuEdit.MenuItems.Add(this.menuItemClear);
            this.contextMenuEdit.MenuItems.Add(this.menuItem5);
            this.contextMenuEdit.MenuItems.Add(this.menuItemSave);
            this.contextMenuEdit.MenuItems.Add(this.menuItem2);
            this.contextMenuEdit.MenuItems.Add(this.menuItemMainMenu);
            // 
            // menuItemClear
            // 
            this.menuItemClear.Text = "Clear pad";
            this.menuItemClear.Click += new System.EventHandler(this.menuItemClear_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Text = "-";
            // 
            // menuItemSave
            // 
            this.menuItemSave.Text = "Save puzzle";
            this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "-";
            // 
            // menuItemMainMenu
            // 
            this.menuItemMainMenu.Text = "Main menu";
            this.menuItemMainMenu.Click += new System.EventHandler(this.menuItemMainMenu_Click);
            // 
            // contextMenuGame
            // 
            this.contextMenuGame.MenuItems.Add(this.menuItemScatterFigures);
            this.contextMenuGame.MenuItems.Add(this.menuItem1);
            this.contextMenuGame.MenuItems.Add(this.menuItemSolution);
            this.contextMenuGame.MenuItems.Add(this.menuItem3);
            this.contextMenuGame.MenuItems.Add(this.menuItemPostpone);
            this.contextMenuGame.MenuItems.Add(this.menuItem4);
            this.contextMenuGame.MenuItems.Add(this.menuItemStartNew);
            // 
            // menuItemSolution
            // 
            this.menuItemSolution.Text = "Show solution";
            this.menuItemSolution.Click += new System.EventHandler(this.menuItemSolution_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "-";
            // 
            // menuItemPostpone
            // 
            this.menuItemPostpone.Text = "Postpone game";
            this.menuItemPostpone.Click += new System.EventHandler(this.menuItemPostpone_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "-";
            // 
            // menuItemStartNew
            // 
            this.menuItemStartNew.Text = "Start new game";
            this.menuItemStartNew.Click += new System.EventHandler(this.menuItemStartNew_Click);
            // 
            // contextMenuSolution
            // 
            this.contextMenuSolution.MenuItems.Add(this.menuItemReturn);
            this.contextMenuSolution.MenuItems.Add(this.menuItem6);
            this.contextMenuSolution.MenuItems.Add(this.menuItemStartNew2);
            // 
            // menuItemReturn
            // 
            this.menuItemReturn.Text = "Return to game";
            this.menuItemReturn.Click += new System.EventHandler(this.menuItemReturn_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Text = "-";
            // 
            // menuItemStartNew2
            // 
            this.menuItemStartNew2.Text = "Start new game";
            this.menuItemStartNew2.Click += new System.EventHandler(this.menuItemStartNew2_Click);
            // 
            // menuItemScatterFigures
            // 
            this.menuItemScatterFigures.Text = "Scatter figures";
            this.menuItemScatterFigures.Click += new System.EventHandler(this.menuItemScatterFigures_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "-";
            // 
            // PadViewDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Name = "PadViewDlg";
            this.Text = "Pentamino";
            this.Load += new System.EventHandler(this.PadViewDlg_Load);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PadViewDlg_MouseUp);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.PadViewDlg_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PadViewDlg_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PadViewDlg_MouseMove);
            this.ResumeLayout(false);

        }
    }

    /// <summary>
    /// A base view that draws into its own bitmap. Subclasses override `ReDraw` and the tip
    /// handlers. The default handlers do nothing, so a plain `PadView` ignores input.
    /// </summary>
    public class PadView
    {
        public int GetWidth()
        {
            return m_width;
        }

        public int GetHeight()
        {
            return m_height;
        }

        /// <summary>
        /// May be called more than once: the previous bitmap and graphics are disposed first.
        /// `ReDraw` is virtual, so a subclass's extra drawing runs here too.
        /// </summary>
        public virtual void Create(PadCtrl padControl, int width, int height, int dimX, int dimY, Rectangle fieldRect, int cellWidth)
        {
            m_width = width;
            m_height = height;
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
            // With a zero size, `m_bitmap` and `m_graphics` stay null and `Render` draws nothing.
            // The field rectangle, cell width and dimensions keep their earlier values.
            if (width == 0 || height == 0)
            {
                return;
            }

            m_fieldRect = fieldRect;
            m_cellWidth = cellWidth;
            m_dimX = dimX;
            m_dimY = dimY;

            m_bitmap = new Bitmap(m_width, m_height);
            m_graphics = Graphics.FromImage(m_bitmap);

            // A new brush replaces the old one on every `Create`.
            if (m_backBrush != null)
                m_backBrush.Dispose();
            m_backBrush = new SolidBrush(Color.LightYellow);

            // Must be set before `ReDraw`, because `ReDraw` asks the controller to draw the
            // sketch.
            m_padCtrl = padControl;
            ReDraw();
        }

        public virtual void LosingControl()
        {
        }

        public virtual void ReceivingControl()
        {
        }

        public int GetCellWidth()
        {
            return m_cellWidth;
        }

        public string GetSketchName()
        {
            return m_padCtrl.GetSketchName();
        }

        public string GetAuthorName()
        {
            return m_padCtrl.GetAuthorName();
        }

        public string GetPathToSketch()
        {
            return m_padCtrl.GetPathToSketch();
        }

        public virtual bool LoadSketch(string path)
        {
            return m_padCtrl.LoadSketch(path);
        }

        /// <summary>
        /// The source and target rectangles match, so the bitmap is copied one to one from the
        /// top-left with no scaling.
        /// </summary>
        public void Render(Graphics g)
        {
            if (m_bitmap != null)
            {
                g.DrawImage(m_bitmap, new Rectangle(0, 0, m_width, m_height),
                    new Rectangle(0, 0, m_width, m_height), GraphicsUnit.Pixel);
            }
        }

        protected virtual void ReDraw()
        {
            DrawBackground();
            // The sketch is placed at the field's top-left corner. Each cell is `m_cellWidth`
            // pixels square.
            m_padCtrl.Draw(m_graphics, m_fieldRect.Left, m_fieldRect.Top, m_cellWidth);
        }

        protected void DrawBackground()
        {
            m_graphics.FillRectangle(m_backBrush, 0, 0, m_width, m_height);
        }

        public virtual void OnTipDown(int x, int y)
        {

        }

        public virtual void OnTipUp(int x, int y)
        {

        }

        public virtual void OnTipMove(int x, int y)
        {

        }

        /// <summary>
        /// The controller that owns the sketch. The getters and `LoadSketch` above all forward to
        /// it.
        /// </summary>
        protected PadCtrl m_padCtrl;
        protected int m_width;
        protected int m_height;
        /// <summary>
        /// The field's rectangle in pixels. `EditPadView` uses its corner as the origin for the
        /// cell-index math and the grid lines.
        /// </summary>
        protected Rectangle m_fieldRect;
        protected int m_cellWidth;
        protected int m_dimX;
        protected int m_dimY;
        protected Graphics m_graphics;
        protected Bitmap m_bitmap;
        private SolidBrush m_backBrush;
    }

    internal class EditPadView : PadView
    {
        public EditPadView()
            : base()
        {
        }

        /// <summary>
        /// On a failed load the bitmap is not redrawn, even though the controller has reset its
        /// sketch.
        /// </summary>
        public override bool LoadSketch(string path)
        {
            if (base.LoadSketch(path) == true)
            {
                ReDraw();
                return true;
            }
            return false;
        }

        protected override void ReDraw()
        {
            // Drawing order: background, then cells, then grid lines on top, then the counters.
            base.ReDraw();
            DrawGrid();
            DrawCounters();
        }

        public override void OnTipDown(int x, int y)
        {
            // The down point is kept for `OnTipUp`: it decides tap versus gesture and is where the
            // edit menu opens.
            m_clickedX = x;
            m_clickedY = y;
            Program.Manager.StylusRecognizer.StartNewTrace(new Point(x, y));
        }

        public override void OnTipUp(int x, int y)
        {
            // A tap and a drag are told apart by grid cell, not by pixel distance. If the stylus
            // goes down and up inside the same cell, that cell is toggled; otherwise the trace is
            // treated as a gesture. For example, with m_fieldRect.Left = 10 and m_cellWidth = 20,
            // x = 35 gives (35 - 10) / 20 = 1, so it lands in column 1; rounding down, x = 5 gives
            // column -1, outside the field.
            int xDownIdx = (int)Math.Floor((double)(m_clickedX - m_fieldRect.Left) / m_cellWidth);
            int yDownIdx = (int)Math.Floor((double)(m_clickedY - m_fieldRect.Top) / m_cellWidth);
            int xIdx = (int)Math.Floor((double)(x - m_fieldRect.Left) / m_cellWidth);
            int yIdx = (int)Math.Floor((double)(y - m_fieldRect.Top) / m_cellWidth);
            if (xDownIdx == xIdx && yDownIdx == yIdx)
            {
                // Toggling only happens when the controller is an `EditPadCtrl`. A tap on any
                // other controller does nothing.
                EditPadCtrl ctrl = m_padCtrl as EditPadCtrl;
                if (ctrl != null)
                {
                    ctrl.TurnOverCell(xDownIdx, yDownIdx);
                    // The bitmap is redrawn here. The dialog then calls `Invalidate` to put it on
                    // screen.
                    ReDraw();
                }
            }
            else
            {
                // evaluate the gesture
                StylusCommand command = Program.Manager.StylusRecognizer.RecognizeGesture();

                // Only a curved line does anything: it opens the edit menu at the pen-down point.
                // Every other recognised command is ignored.
                switch (command)
                {
                    case StylusCommand.CurvedLine:
                        Program.Manager.PadViewDlg.ShowEditContextMenu(new Point(m_clickedX, m_clickedY));
                        break;
                    default:
                        break;
                }
            }
        }

        public override void OnTipMove(int x, int y)
        {
            // Called only while a button is held, because the dialog filters out other mouse
            // moves. The trace therefore holds only points dragged after `OnTipDown`.
            Program.Manager.StylusRecognizer.AddPointToTrace(new Point(x, y));
        }

        public void ClearPad()
        {
            ((EditPadCtrl)m_padCtrl).Clear();
            // `ReDraw` also resets the counters, because `Clear` sets the used count to zero.
            ReDraw();
        }

        public bool SaveSketch(string name, string author)
        {
            EditPadCtrl ctrl = m_padCtrl as EditPadCtrl;
            ctrl.SetSketchName(name);
            ctrl.SetAuthorName(author);
            // A new file name is only taken the first time. A sketch that was loaded, or saved
            // before, keeps its path.
            if (ctrl.GetPathToSketch() == null)
            {
                ctrl.SetPathToSketch(Program.Manager.DataFile.GetNewAvailableFileName());
            }
            return ctrl.SaveSketch();
        }

        /// <summary>
        /// Draws dimX+1 vertical and dimY+1 horizontal lines spaced `m_cellWidth` apart from the
        /// field's corner. For example, with Left = 10, cellWidth = 20 and dimX = 8, vertical lines
        /// fall at x = 10, 30, …, 170, each running from Top to Bottom.
        /// </summary>
        private void DrawGrid()
        {
            int x1 = m_fieldRect.Left;
            int y1 = m_fieldRect.Top;
            int x2 = m_fieldRect.Left;
            int y2 = m_fieldRect.Bottom;
            for (int i = 0; i < m_dimX + 1; i++)
            {
                m_graphics.DrawLine(m_gridPen, x1, y1, x2, y2);
                x1 += m_cellWidth;
                x2 += m_cellWidth;
            }
            x1 = m_fieldRect.Left;
            y1 = m_fieldRect.Top;
            x2 = m_fieldRect.Right;
            y2 = m_fieldRect.Top;
            for (int i = 0; i < m_dimY + 1; i++)
            {
                m_graphics.DrawLine(m_gridPen, x1, y1, x2, y2);
                y1 += m_cellWidth;
                y2 += m_cellWidth;
            }
        }

        /// <summary>
        /// Draws one narrow mark per cell: free cells along the top, used cells near the bottom,
        /// each row filling leftward from the right edge. For example, with m_width = 240,
        /// slotWidth = 240 / 60 = 4 and marks are 2 pixels wide. With 12 cells used, the 48 free
        /// marks run from x = 236 down to x = 48, and the 12 used marks from x = 236 down to x =
        /// 192.
        /// </summary>
        private void DrawCounters()
        {
            int usedCount = ((EditPadCtrl)m_padCtrl).GetUsedCount();
            int freeCount = EditPadCtrl.MaxNumOfCells - usedCount;
            int slotWidth = m_width / EditPadCtrl.MaxNumOfCells;
            int markWidth = slotWidth / 2;
            int markHeight = m_cellWidth;
            int x = m_width - slotWidth;
            int y = m_cellWidth / 2;
            for (int i = 0; i < freeCount; i++)
            {
                m_graphics.FillRectangle(m_countFreeBrush, x, y, markWidth, markHeight);
                x -= slotWidth;
            }
            x = m_width - slotWidth;
            // Integer arithmetic: with cellWidth = 15, 3 * 15 / 2 = 22, so the used row starts 22
            // pixels above the bottom.
            y = m_height - 3 * m_cellWidth / 2;
            for (int i = 0; i < usedCount; i++)
            {
                m_graphics.FillRectangle(m_countUsedBrush, x, y, markWidth, markHeight);
                x -= slotWidth;
            }
        }

        private int m_clickedX;
        private int m_clickedY;

        private Pen m_gridPen = new Pen(Color.LightGray, 1);
        /// <summary>
        /// Both counter brushes have the same colour, so the two rows differ only by position.
        /// </summary>
        private SolidBrush m_countUsedBrush = new SolidBrush(Color.LightGray);
        private SolidBrush m_countFreeBrush = new SolidBrush(Color.LightGray);
    }

    /// <summary>
    /// Owns a grid whose size is fixed at construction. Loaded sketches are copied into it rather
    /// than replacing it, so its dimensions never change.
    /// </summary>
    public class PadCtrl
    {
        /// <summary>
        /// The cap on set cells that `EditPadCtrl.TurnOverCell` enforces. `DrawCounters` also
        /// divides the view width into this many slots.
        /// </summary>
        public const int MaxNumOfCells = 60;

        public PadCtrl(int dimX, int dimY)
        {
            m_sketch = new Sketch();
            m_sketch.Cells = new byte[dimX, dimY];
            m_sketch.SizeX = dimX;
            m_sketch.SizeY = dimY;
        }

        public Sketch GetSketch()
        {
            return m_sketch;
        }

        public virtual bool LoadSketch(string path)
        {
            // The path is stored before loading, so it is kept even when the load fails.
            m_pathToSketch = path;
            if (path != null)
            {
                Sketch sk = Program.Manager.DataFile.LoadSketch(path);
                if (sk != null)
                {
                    m_sketch.Name = sk.Name;
                    m_sketch.Author = sk.Author;
                    AdjustSketch(sk);
                    return true;
                }
                else
                {
                    // A failed load clears the grid and returns false. A null path also clears it
                    // but returns true, meaning an empty sketch.
                    m_sketch.Reset();
                    return false;
                }
            }
            else
            {
                m_sketch.Reset();
                return true;
            }
        }

        /// <summary>
        /// Centers the loaded cells in this grid after clearing it, so no old cells stay outside
        /// the copied area. For example, this grid is 10 by 10 and the loaded one 6 by 4: the
        /// offsets are 2 and 3, and cells land in columns 2 to 7 and rows 3 to 6. With an odd
        /// difference such as 10 − 5, integer division gives 2, so the extra column falls on the
        /// right.
        /// </summary>
        public virtual void AdjustSketch(Sketch sk)
        {
            // center the loaded sketch
            int offsetX = (m_sketch.SizeX - sk.SizeX) / 2;
            int offsetY = (m_sketch.SizeY - sk.SizeY) / 2;
            m_sketch.ClearSketch();
            for (int y = 0; y < sk.SizeY; y++)
            {
                for (int x = 0; x < sk.SizeX; x++)
                {
                    m_sketch.Cells[x + offsetX, y + offsetY] = sk.Cells[x, y];
                }
            }
        }

        public void SetPathToSketch(string path)
        {
            m_pathToSketch = path;
        }

        public string GetPathToSketch()
        {
            return m_pathToSketch;
        }

        public void SetSketchName(string name)
        {
            m_sketch.Name = name;
        }

        public string GetSketchName()
        {
            return m_sketch.Name;
        }

        public void SetAuthorName(string author)
        {
            m_sketch.Author = author;
        }

        public string GetAuthorName()
        {
            return m_sketch.Author;
        }

        public virtual void Draw(Graphics g, int xOffset, int yOffset, int cellWidth)
        {
            m_sketch.Draw(g, xOffset, yOffset, cellWidth);
        }

        protected Sketch m_sketch;
        protected string m_pathToSketch;
    }

    /// <summary>
    /// Keeps a running count of set cells, so `TurnOverCell` can enforce the cap without scanning
    /// the grid.
    /// </summary>
    public class EditPadCtrl : PadCtrl
    {
        public EditPadCtrl(int dimX, int dimY)
            : base(dimX, dimY)
        {
            m_usedCount = 0;
        }

        public int GetUsedCount()
        {
            return m_usedCount;
        }

        public override bool LoadSketch(string path)
        {
            // The count is rebuilt from the loaded cells. After a failure it is zero, matching the
            // grid `PadCtrl` just reset.
            bool ret = base.LoadSketch(path);
            if (ret == true)
            {
                m_usedCount = m_sketch.GetNumberOfCells();
            }
            else
            {
                m_usedCount = 0;
            }
            return ret;
        }

        public bool SaveSketch()
        {
            return Program.Manager.DataFile.SaveSketch(m_pathToSketch, m_sketch);
        }

        /// <summary>
        /// Indices outside the grid are ignored; a tap left of the field gives -1, for example. Any
        /// non-zero cell counts as set and is cleared. An empty cell is set to 1 only while fewer
        /// than 60 are set, so at the cap a tap on an empty cell does nothing.
        /// </summary>
        public void TurnOverCell(int xIdx, int yIdx)
        {
            if (xIdx < 0 || yIdx < 0 ||
                xIdx >= m_sketch.Cells.GetLength(0) || yIdx >= m_sketch.Cells.GetLength(1))
            {
                return;
            }
            if (m_sketch.Cells[xIdx, yIdx] != 0)
            {
                m_sketch.Cells[xIdx, yIdx] = 0;
                m_usedCount--;
            }
            else if (m_usedCount < MaxNumOfCells)
            {
                m_sketch.Cells[xIdx, yIdx] = 1;
                m_usedCount++;
            }
        }

        /// <summary>
        /// Clears only the cells and the count. The name, author and path stay as they were.
        /// </summary>
        public void Clear()
        {
            m_usedCount = 0;
            for (int y = 0; y < m_sketch.SizeY; y++)
            {
                for (int x = 0; x < m_sketch.SizeX; x++)
                {
                    m_sketch.Cells[x, y] = 0;
                }
            }
        }

        private int m_usedCount;
    }
}
