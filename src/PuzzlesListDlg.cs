/*
 * A borderless dialog that lists the puzzles known to Program.Manager.DataFile and lets the user
 * pick one to play, or create, edit or delete one. The mode given to the constructor decides which
 * buttons show. Each change of selection loads that puzzle's sketch, draws it into an offscreen
 * bitmap shown in the picture box, and shows its author. A button handler stores the chosen path
 * in m_pathToSketch, sets m_isCommand and closes the form; the Closing handler turns m_isCommand
 * into OK or Cancel. After OK the caller reads GetPathToSketch, where null means New.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Pentamino.Resources;

namespace Pentamino
{
	/// <summary>
	/// Dialog for selecting a puzzle to play or to edit.
	/// </summary>
	public class PuzzlesListDlg : System.Windows.Forms.Form
	{
		#region Construction / destruction

		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.ListBox listBox;
		private System.Windows.Forms.Button buttonNew;
		private System.Windows.Forms.Button buttonEdit;
		private System.Windows.Forms.Button buttonDelete;
		private System.Windows.Forms.Button buttonStart;
	
		/// <summary>
		/// Path of the chosen puzzle; stays null after New or when nothing was picked.
		/// </summary>
		private string		m_pathToSketch;
		/// <summary>
		/// Offscreen image made once at the picture box's size and redrawn for every selection.
		/// </summary>
		private Bitmap		m_preview;
		private Graphics	m_imageCanvas;
		/// <summary>
		/// Set only by a button that really chose an action, so closing the dialog any other way
		/// ends in Cancel.
		/// </summary>
		private bool		m_isCommand;
		private System.Windows.Forms.Label labelAuthor;
	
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
				if(components != null)
				{
					components.Dispose();
				}
				// The Graphics draws onto m_preview, so it is disposed first.
				m_imageCanvas.Dispose();
				m_preview.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
		
		private void InitializeComponent()
		{
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.listBox = new System.Windows.Forms.ListBox();
			this.buttonNew = new System.Windows.Forms.Button();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.buttonStart = new System.Windows.Forms.Button();
			this.labelAuthor = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// pictureBox
			// 
			this.pictureBox.BackColor = Color.LightYellow;
			this.pictureBox.Location = new System.Drawing.Point(29, 9);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(186, 69);
			this.pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
			// 
			// listBox
			// 
			this.listBox.BackColor = Color.FromArgb(255, 255, 255);
			this.listBox.Location = new System.Drawing.Point(29, 102);
			this.listBox.Name = "listBox";
			this.listBox.Size = new System.Drawing.Size(186, 156);
			this.listBox.TabIndex = 1;
			this.listBox.SelectedIndexChanged += new System.EventHandler(this.listBox_SelectedIndexChanged);
			// 
			// buttonNew
			// 
			this.buttonNew.BackColor = Color.Transparent;
			this.buttonNew.Location = new System.Drawing.Point(18, 265);
			this.buttonNew.Name = "buttonNew";
			this.buttonNew.Size = new System.Drawing.Size(63, 20);
			this.buttonNew.TabIndex = 2;
			this.buttonNew.Text = "New";
			this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
			// 
			// buttonEdit
			// 
			this.buttonEdit.BackColor = Color.Transparent;
			this.buttonEdit.Location = new System.Drawing.Point(89, 265);
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.Size = new System.Drawing.Size(63, 20);
			this.buttonEdit.TabIndex = 3;
			this.buttonEdit.Text = "Edit";
			this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
			// 
			// buttonDelete
			// 
			this.buttonDelete.BackColor = Color.Transparent;
			this.buttonDelete.Location = new System.Drawing.Point(160, 265);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(63, 20);
			this.buttonDelete.TabIndex = 4;
			this.buttonDelete.Text = "Delete";
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// buttonStart
			// 
			this.buttonStart.BackColor = Color.Transparent;
			this.buttonStart.Location = new System.Drawing.Point(87, 265);
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.Size = new System.Drawing.Size(67, 20);
			this.buttonStart.TabIndex = 5;
			this.buttonStart.Text = "Start";
			this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
			// 
			// labelAuthor
			// 
			this.labelAuthor.Anchor = AnchorStyles.Right;
			this.labelAuthor.Font = new Font("Tahoma", 9, FontStyle.Italic);
			this.labelAuthor.Location = new Point(19, 79);
			this.labelAuthor.Name = "labelAuthor";
			this.labelAuthor.Size = new Size(205, 20);
			this.labelAuthor.Text = "Jane Sample";
			this.labelAuthor.TextAlign = ContentAlignment.TopRight;
			// 
			// PuzzlesListDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.LightYellow;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.labelAuthor);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.buttonEdit);
			this.Controls.Add(this.buttonNew);
			this.Controls.Add(this.listBox);
			this.Controls.Add(this.pictureBox);
			this.Controls.Add(this.buttonStart);
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "PuzzlesListDlg";
			this.Text = "Pentamino";
			this.Load += new System.EventHandler(this.PuzzlesListDlg_Load);
			this.Paint += new PaintEventHandler(this.PuzzlesListDlg_Paint);
			this.Closing += new CancelEventHandler(this.PuzzlesListDlg_Closing);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// buttonStart sits almost where buttonEdit does; each of the two modes below shows only
		/// one of them.
		/// </summary>
		public PuzzlesListDlg(PuzzleListMode mode)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			if (mode == PuzzleListMode.SelectToEdit)
			{
				this.buttonNew.Visible = true;
				this.buttonEdit.Visible = true;
				this.buttonDelete.Visible = true;
				this.buttonStart.Visible = false;
			}
			else 
				if (mode == PuzzleListMode.SelectToPlay)
			{
				this.buttonNew.Visible = false;
				this.buttonEdit.Visible = false;
				this.buttonDelete.Visible = false;
				this.buttonStart.Visible = true;
			}

			// Sized once from the picture box, so SetPreview can clear and redraw the same area on
			// every call.
			m_preview = new Bitmap(pictureBox.Width, pictureBox.Height);
			m_imageCanvas = Graphics.FromImage(m_preview);
		}

		#region Event handlers

		private void PuzzlesListDlg_Load(object sender, System.EventArgs e)
		{
			// Init variables.
			m_pathToSketch = null;
			labelAuthor.Text = "";

			// Associate the listbox with puzzles list.
			if (Program.Manager.DataFile.PrepareListBoxWithPuzzles(this.listBox) == false)
			{
				string message = ResourceEng.IDS_ERRORLOADPUZZLESLIST;
				string caption = ResourceEng.IDS_GAMENAME;
				MessageBox.Show(message, caption);
			}

			// Reset on every load so that only a button handler can make the dialog end with OK.
			m_isCommand = false;

			// Select first item of list
			if (listBox.Items.Count > 0)
				this.listBox.SelectedIndex = 0;
		}

		public string GetPathToSketch()
		{
			return m_pathToSketch;
		}

		private void buttonStart_Click(object sender, System.EventArgs e)
		{
			 // Null when the list has no selection; the dialog then stays open after the message.
			 m_pathToSketch = GetPathToSelectedPuzzle();
			 if (m_pathToSketch == null)
			 {
				string message = ResourceEng.IDS_NOPUZZLESELECTED;
				string caption = ResourceEng.IDS_GAMENAME;
				MessageBox.Show(message, caption);
				return;
			}

			m_isCommand = true;
			this.Close();
		}
		
		private void buttonNew_Click(object sender, System.EventArgs e)
		{
			m_pathToSketch = null;
			m_isCommand = true;
			this.Close();
		}

		private void buttonEdit_Click(object sender, System.EventArgs e)
		{
			m_pathToSketch = GetPathToSelectedPuzzle();
			if (m_pathToSketch == null)
			{
				string message = ResourceEng.IDS_NOPUZZLESELECTED;
				string caption = ResourceEng.IDS_GAMENAME;
				MessageBox.Show(message, caption);
				return;
			}

			m_isCommand = true;
			this.Close();
		}

		private void buttonDelete_Click(object sender, System.EventArgs e)
		{
			m_pathToSketch = GetPathToSelectedPuzzle();
			if (m_pathToSketch == null)
			{
				string message = ResourceEng.IDS_NOPUZZLESELECTED;
				string caption = ResourceEng.IDS_GAMENAME;
				MessageBox.Show(message, caption);
				return;
			}

			string message1 = ResourceEng.IDS_ASKARESURE;
			string caption1 = ResourceEng.IDS_GAMENAME;
			DialogResult result = MessageBox.Show(message1,
													caption1,
													MessageBoxButtons.YesNo, 
													MessageBoxIcon.Question, 
													MessageBoxDefaultButton.Button1);
			
			// Confirmed
			if (result == DialogResult.Yes)
			{
				// The file is removed first, then its entry in the list box.
				Program.Manager.DataFile.DeleteFile(m_pathToSketch);

				// Delete selected item from the list box control.
				int iSel = this.listBox.SelectedIndex;
				this.listBox.Items.Remove(this.listBox.SelectedItem);

				// Selects the item before the deleted one; deleting index 3 selects 2, while
				// deleting index 0 keeps 0, which now holds the next item.
				if ((--iSel) < 0)
					iSel = 0;
				if (this.listBox.Items.Count > 0)
					this.listBox.SelectedIndex = iSel;
				else
					this.labelAuthor.Text ="";
			}
		}

		private void listBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Sketch sk = null;

			// Null when nothing is selected, so the preview is cleared to white and the author
			// label keeps its text.
			PuzzleItem pi = this.listBox.SelectedItem as PuzzleItem;
			if (pi != null)
			{
				sk = Program.Manager.DataFile.LoadSketch(pi.FilePath);
				// Empty author clears the label instead of showing empty brackets.
				if (pi.Author != "")
					this.labelAuthor.Text = "(" + pi.Author + ") ";
				else
					this.labelAuthor.Text = "";
			}
			SetPreview(sk);
		}
		private string GetPathToSelectedPuzzle()
		{
			int i = this.listBox.SelectedIndex;
			if (i < 0)
				return null;

			PuzzleItem item = this.listBox.Items[i] as PuzzleItem;
			return item.FilePath;
		}

		#endregion Event handlers

		#region Drawing

		private void SetPreview(Sketch sk)
		{
            // Clears the whole bitmap so nothing of the previous puzzle stays when the next one is
            // drawn or none is.
            m_imageCanvas.FillRectangle(Brushes.White, 0, 0, pictureBox.Width, pictureBox.Height );

			if (sk != null)
			{
				sk.Draw(m_imageCanvas, pictureBox.Width, pictureBox.Height);
			}
			pictureBox.Image = m_preview;
		}


		#endregion
		
		/// <summary>
		/// ShowDialog returns the DialogResult set here, which callers such as StartDlg test for
		/// OK.
		/// </summary>
		private void PuzzlesListDlg_Closing(object sender, CancelEventArgs e)
		{
			if (m_isCommand)
				this.DialogResult = DialogResult.OK;
			else
				this.DialogResult = DialogResult.Cancel;
		}

		private void PuzzlesListDlg_Paint(object sender, PaintEventArgs e)
		{

		}

	}
}
