/*
 * Start screen of the game: a timer moves FlyingFigures and repaints the form, and Paint draws the
 * figures. The buttons hand work to a PadViewDlg supplied by the caller, which is put into a mode
 * with SetActiveView, loaded with a sketch or saved state and then shown modally. Start and Edit
 * first ask for a puzzle through PuzzlesListDlg. When the pad view ends with Retry, the user is
 * sent back to choose another puzzle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pentamino
{
	/// <summary>
	/// Start screen of the game with animated figures.
	/// </summary>
	public class StartDlg : System.Windows.Forms.Form
	{
		#region Construction / destruction
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Button buttonStart;
		private System.Windows.Forms.Button buttonResume;
		private System.Windows.Forms.Button buttonEdit;
		private System.Windows.Forms.Button buttonExit;
		private System.Windows.Forms.Timer timerFlight;
		private System.Windows.Forms.Label labelCopyright;
		private PadViewDlg			m_padViewDlg;
		private FlyingFigures		m_flyingFigures;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion Construction / destruction

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.buttonStart = new System.Windows.Forms.Button();
            this.buttonResume = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.buttonExit = new System.Windows.Forms.Button();
            this.timerFlight = new System.Windows.Forms.Timer();
            this.labelCopyright = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonStart
            // 
            this.buttonStart.BackColor = System.Drawing.Color.Transparent;
            this.buttonStart.Location = new System.Drawing.Point(54, 50);
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.Size = new System.Drawing.Size(148, 20);
            this.buttonStart.TabIndex = 0;
            this.buttonStart.Text = "Start new game";
            this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
            // 
            // buttonResume
            // 
            this.buttonResume.BackColor = System.Drawing.Color.Transparent;
            this.buttonResume.Location = new System.Drawing.Point(54, 102);
            this.buttonResume.Name = "buttonResume";
            this.buttonResume.Size = new System.Drawing.Size(148, 20);
            this.buttonResume.TabIndex = 1;
            this.buttonResume.Text = "Resume game";
            this.buttonResume.Click += new System.EventHandler(this.buttonResume_Click);
            // 
            // buttonEdit
            // 
            this.buttonEdit.BackColor = System.Drawing.Color.Transparent;
            this.buttonEdit.Location = new System.Drawing.Point(54, 154);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(148, 20);
            this.buttonEdit.TabIndex = 2;
            this.buttonEdit.Text = "Edit puzzle";
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonExit
            // 
            this.buttonExit.BackColor = System.Drawing.Color.Transparent;
            this.buttonExit.Location = new System.Drawing.Point(54, 228);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(148, 20);
            this.buttonExit.TabIndex = 3;
            this.buttonExit.Text = "Quit";
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // timerFlight
            // 
            this.timerFlight.Tick += new System.EventHandler(this.timerFlight_Tick);
            // 
            // labelCopyright
            // 
            this.labelCopyright.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.labelCopyright.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.labelCopyright.ForeColor = System.Drawing.Color.Tan;
            this.labelCopyright.Location = new System.Drawing.Point(0, 278);
            this.labelCopyright.Name = "labelCopyright";
            this.labelCopyright.Size = new System.Drawing.Size(240, 15);
            this.labelCopyright.Text = "(c) Jane Sample, 2007  ";
            this.labelCopyright.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // StartDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.labelCopyright);
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonResume);
            this.Controls.Add(this.buttonStart);
            this.Name = "StartDlg";
            this.Text = "Pentamino";
            this.Load += new System.EventHandler(this.StartDlg_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.StartDlg_Paint);
            this.ResumeLayout(false);

		}
		#endregion
		#region Drawing program routine

		public StartDlg(PadViewDlg dlg)	
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.m_padViewDlg = dlg;

			// Initialize the flights and start it.
            int width = this.Size.Width;
            int height = this.Size.Height;
			m_flyingFigures = new FlyingFigures(width, height - this.labelCopyright.Height);

            // The tick rate follows the cell width; a width of 20 gives a 50 ms interval.
            this.timerFlight.Interval = 1000 / Program.Manager.GetCellWidth();

            // One step before the timer runs, so the figures already have positions for the first
            // paint.
            timerFlight_Tick(null, null);
		}
		#endregion Drawing program routine
		#region Event handlers

		private void buttonStart_Click(object sender, System.EventArgs e)
		{
			this.m_padViewDlg.SetActiveView(ActiveViewMode.UnknownMode);

			PuzzlesListDlg dlg = new PuzzlesListDlg(PuzzleListMode.SelectToPlay);
			DialogResult result;
			// The same list dialog is shown again each time the pad view ends with Retry; any
			// other result, or Cancel in the list, ends the loop.
			do
			{
				if (dlg.ShowDialog() != DialogResult.OK)
					return;

				this.m_padViewDlg.SetActiveView(ActiveViewMode.SolvingPuzzle);
				if (this.m_padViewDlg.LoadSketch(dlg.GetPathToSketch()) == false)
				{
					// A puzzle that fails to load ends the flow without reopening the list.
					string message = Resources.ResourceEng.IDS_ERRORLOADING;
					string caption = Resources.ResourceEng.IDS_GAMENAME;
					MessageBox.Show(message, caption);
					return;
				}
				result = this.m_padViewDlg.ShowDialog();
			} 
			while (result == DialogResult.Retry);
		}

		private void buttonResume_Click(object sender, System.EventArgs e)
		{
			this.m_padViewDlg.SetActiveView(ActiveViewMode.SolvingPuzzle);
			if (this.m_padViewDlg.ResumeGame() == false)
			{
				string message = Resources.ResourceEng.IDS_ERRORLOADGAMESTATE;
				string caption = Resources.ResourceEng.IDS_GAMENAME;
				MessageBox.Show(message, caption);
				return; // If failed then we have corrupted saved state.
			}

			DialogResult result = this.m_padViewDlg.ShowDialog();
			// Retry after a resumed game leads into the same choose-and-play flow as Start.
			if (result == DialogResult.Retry)
				buttonStart_Click(sender, e);
		}

		private void buttonEdit_Click(object sender, System.EventArgs e)
		{
			this.m_padViewDlg.SetActiveView(ActiveViewMode.UnknownMode);
			PuzzlesListDlg dlg = new PuzzlesListDlg(PuzzleListMode.SelectToEdit);
			if (dlg.ShowDialog() != DialogResult.OK)
				return;

			this.m_padViewDlg.SetActiveView(ActiveViewMode.EditingPuzzle);
			// Unlike Start, a failed load here returns without a message.
			if (m_padViewDlg.LoadSketch(dlg.GetPathToSketch()) == false)
				return;

			this.m_padViewDlg.ShowDialog();
		}

		private void buttonExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void StartDlg_Paint(object sender, PaintEventArgs e)
		{
			this.m_flyingFigures.Render(e.Graphics);
		}
		/// <summary>
		/// Background erasing is skipped; all drawing is left to StartDlg_Paint.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		private void timerFlight_Tick(object sender, System.EventArgs e)
		{
			m_flyingFigures.MoveFigures();
			this.Invalidate();
		}

		#endregion

		private void StartDlg_Load(object sender, System.EventArgs e)
		{
			// The animation starts only once the form has loaded.
			this.timerFlight.Enabled = true;
		}

	}
}
