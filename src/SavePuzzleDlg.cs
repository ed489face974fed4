/*
 * A small modal form that collects a puzzle's name and author in two text boxes and reports the
 * user's choice through its DialogResult. PuzzleName and PuzzleAuthor read and write those boxes
 * directly. A caller can therefore fill them before showing the form and read them back after it
 * closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pentamino
{
    /// <summary>
    /// Asks for the name and the author of the puzzle being saved.
    /// </summary>
    public class SavePuzzleDlg : System.Windows.Forms.Form
    {
        #region Construction / destruction

        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.Label labelAuthor;
        private System.Windows.Forms.TextBox textBoxAuthor;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public SavePuzzleDlg()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer components are released only on an explicit dispose; the finalizer path
            // leaves managed objects alone.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion Construction / destruction

        #region Windows Form Designer generated code

        /// <summary>
        /// OK and Cancel each carry a DialogResult and are also the AcceptButton and CancelButton,
        /// so Enter or Escape closes the form with the same result as a click.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelName = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.labelAuthor = new System.Windows.Forms.Label();
            this.textBoxAuthor = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelName
            // 
            this.labelName.Location = new System.Drawing.Point(18, 20);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(204, 20);
            this.labelName.Text = "Puzzle name:";
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(18, 42);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(204, 21);
            this.textBoxName.TabIndex = 0;
            // 
            // labelAuthor
            // 
            this.labelAuthor.Location = new System.Drawing.Point(18, 76);
            this.labelAuthor.Name = "labelAuthor";
            this.labelAuthor.Size = new System.Drawing.Size(204, 20);
            this.labelAuthor.Text = "Author:";
            // 
            // textBoxAuthor
            // 
            this.textBoxAuthor.Location = new System.Drawing.Point(18, 98);
            this.textBoxAuthor.Name = "textBoxAuthor";
            this.textBoxAuthor.Size = new System.Drawing.Size(204, 21);
            this.textBoxAuthor.TabIndex = 1;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(40, 140);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(72, 20);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(128, 140);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(72, 20);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            // 
            // SavePuzzleDlg
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.LightYellow;
            this.ClientSize = new System.Drawing.Size(240, 180);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textBoxAuthor);
            this.Controls.Add(this.labelAuthor);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.labelName);
            this.Name = "SavePuzzleDlg";
            this.Text = "Save puzzle";
            this.ResumeLayout(false);

        }
        #endregion

        public string PuzzleName
        {
            get { return this.textBoxName.Text; }
            set { this.textBoxName.Text = value; }
        }

        public string PuzzleAuthor
        {
            get { return this.textBoxAuthor.Text; }
            set { this.textBoxAuthor.Text = value; }
        }
    } // SavePuzzleDlg
} // Pentamino
