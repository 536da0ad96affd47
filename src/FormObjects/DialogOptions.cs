/*
 * Modal dialog that loads the saved insert settings, lets the user choose where captures go and,
 * for new pages, a fixed section, then saves the choice. The load handler reads the XML settings
 * into the controls, and the OK handler writes the controls back and saves. The section name (kept
 * in the text box) and its id (kept in _sectionID) travel as a pair: both are filled from settings
 * on load or by the picker, and both are written on OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CommonUtilAssembly;

namespace OneNote2007Output.FormObjects
{
	public class DialogOptions : Form
	{
		#region Fields

		private string _packagePath;

		/// <summary>
		/// Id paired with the section name shown in txt_AlwaysIn; it is replaced only when the
		/// picker returns OK.
		/// </summary>
		private string _sectionID;

		/// <summary>
		/// Window handle passed in by the caller; it becomes the owner of the modal dialog.
		/// </summary>
		private nint _hwndSnagIt;

		#endregion

		#region Designer Added Fields

		/// <summary>
		/// Required element of the designer
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Button btn_Ok;
		private System.Windows.Forms.Button btn_Cancel;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton rdb_NewPage;
		private System.Windows.Forms.TextBox txt_AlwaysIn;
		private System.Windows.Forms.CheckBox cb_AlwaysIn;
		private System.Windows.Forms.RadioButton rdb_InsertAtCursor;
		private System.Windows.Forms.RadioButton rdb_InsertInUnfiled;
		private System.Windows.Forms.RadioButton rdb_Prompt;
		private System.Windows.Forms.Button btn_pickSection;

		#endregion

		#region Constructors

		public DialogOptions(string PackageDirectory, nint SnagHwnd)
		{
			_packagePath = PackageDirectory;
			_hwndSnagIt = SnagHwnd;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#endregion

		#region Methods

		public DialogResult ShowOptionsDialog()
		{
			// Blocks until the dialog closes; the result is OK only after btn_Ok_Click saves, and
			// Cancel for the Cancel button or the window's close box.
			return ShowDialog(new Win32HWndWrapper(_hwndSnagIt));
		}

		#endregion

		#region Event Handlers

		private void DialogOptions_Load(object sender, System.EventArgs e)
		{
			// Disabled first so that only the new-page mode re-enables them below.
			cb_AlwaysIn.Enabled = false;
			btn_pickSection.Enabled = false;

			OneNoteSettings.ReadXmlSettings();

			// Flags are tested in this fixed order, so if several are true the first one wins; if
			// none is true, no radio button starts checked.
			if (OneNoteSettings.InsertAtCursor)
			{
				rdb_InsertAtCursor.Checked = true;
			}
			else if (OneNoteSettings.PromptForPage)
			{
				rdb_Prompt.Checked = true;
			}
			else if (OneNoteSettings.InsertInUnfiled)
			{
				rdb_InsertInUnfiled.Checked = true;
			}
			else if (OneNoteSettings.InsertInNewPage)
			{
				rdb_NewPage.Checked = true;
				cb_AlwaysIn.Enabled = true;
				btn_pickSection.Enabled = true;
			}

			if (OneNoteSettings.AlwaysInSection) 
			{ 
				cb_AlwaysIn.Checked = true; 
			}
			else
			{
				cb_AlwaysIn.Checked = false;
			}

			txt_AlwaysIn.Text = OneNoteSettings.SectionName;
			_sectionID = OneNoteSettings.SectionId;
		}
		
		private void btn_Ok_Click(object sender, System.EventArgs e)
		{
			// If no radio button is checked, no Select call runs and the stored mode stays as it
			// was.
			if (rdb_InsertInUnfiled.Checked)
				OneNoteSettings.SelectInsertInUnfiled();
			else if (rdb_Prompt.Checked)
				OneNoteSettings.SelectPromptForPage();
			else if (rdb_InsertAtCursor.Checked)
				OneNoteSettings.SelectInsertAtCursor();
			else if (rdb_NewPage.Checked)
				OneNoteSettings.SelectInsertInNewPage();

			if (cb_AlwaysIn.Checked)
			{
				OneNoteSettings.AlwaysInSection = true;
				
                // The flag above is already set in memory when this returns, but nothing is
                // written and the dialog stays open.
                if (txt_AlwaysIn.Text == "")
				{
					MessageBox.Show("Please make sure a section is selected.", "OneNote 2007 Output Error");
					return;
				}

			}
			else
			{
				OneNoteSettings.AlwaysInSection = false;
			}
				
			// Name and id are saved even when the checkbox is clear.
			OneNoteSettings.SectionName = txt_AlwaysIn.Text;
			OneNoteSettings.SectionId = _sectionID;
			
			OneNoteSettings.WriteXmlSettings();

			DialogResult = DialogResult.OK;
			Close();
		}

		private void btn_pickSection_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Any exception from creating the API or running the picker shows the install
				// message and leaves the current section unchanged.
				OneNoteAPI.API oa = new OneNoteAPI.API();

				SelectorForm sf = new SelectorForm(oa.notebooks, "", _packagePath, false, true);
				if (sf.ShowDialog() == DialogResult.OK)
				{
					txt_AlwaysIn.Text = sf.SectionName;
					_sectionID = sf.SectionId;
				}

				sf.Dispose();
			}
			catch (Exception)
			{
                MessageBox.Show("Please verfiy that OneNote 2007 is installed and working properly.", "OneNote 2007 Not Found");
			}
		}

		private void btn_Cancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// The checkbox keeps its checked state while disabled, so OK still saves AlwaysInSection
		/// from it in the other modes.
		/// </summary>
		private void rdb_NewPage_CheckedChanged(object sender, System.EventArgs e)
		{
			if (rdb_NewPage.Checked)
			{
				btn_pickSection.Enabled = true;
				cb_AlwaysIn.Enabled = true;
			}
			else
			{
				btn_pickSection.Enabled = false;
				cb_AlwaysIn.Enabled = false;
			}
		}

		#endregion

		#region Designer Added Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on an explicit Dispose, not from the
			// finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btn_Ok = new System.Windows.Forms.Button();
			this.btn_Cancel = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btn_pickSection = new System.Windows.Forms.Button();
			this.rdb_InsertAtCursor = new System.Windows.Forms.RadioButton();
			this.rdb_InsertInUnfiled = new System.Windows.Forms.RadioButton();
			this.rdb_Prompt = new System.Windows.Forms.RadioButton();
			this.txt_AlwaysIn = new System.Windows.Forms.TextBox();
			this.cb_AlwaysIn = new System.Windows.Forms.CheckBox();
			this.rdb_NewPage = new System.Windows.Forms.RadioButton();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btn_Ok
			// 
			this.btn_Ok.Location = new System.Drawing.Point(90, 161);
			this.btn_Ok.Name = "btn_Ok";
			this.btn_Ok.Size = new System.Drawing.Size(75, 23);
			this.btn_Ok.TabIndex = 1;
			this.btn_Ok.Text = "OK";
			this.btn_Ok.UseVisualStyleBackColor = true;
			this.btn_Ok.Click += new System.EventHandler(this.btn_Ok_Click);
			// 
			// btn_Cancel
			// 
			this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btn_Cancel.Location = new System.Drawing.Point(171, 161);
			this.btn_Cancel.Name = "btn_Cancel";
			this.btn_Cancel.Size = new System.Drawing.Size(75, 23);
			this.btn_Cancel.TabIndex = 2;
			this.btn_Cancel.Text = "Cancel";
			this.btn_Cancel.UseVisualStyleBackColor = true;
			this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btn_pickSection);
			this.groupBox1.Controls.Add(this.rdb_InsertAtCursor);
			this.groupBox1.Controls.Add(this.rdb_InsertInUnfiled);
			this.groupBox1.Controls.Add(this.rdb_Prompt);
			this.groupBox1.Controls.Add(this.txt_AlwaysIn);
			this.groupBox1.Controls.Add(this.cb_AlwaysIn);
			this.groupBox1.Controls.Add(this.rdb_NewPage);
			this.groupBox1.Location = new System.Drawing.Point(13, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(233, 147);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Insert captures...";
			// 
			// btn_pickSection
			// 
			this.btn_pickSection.Location = new System.Drawing.Point(194, 116);
			this.btn_pickSection.Name = "btn_pickSection";
			this.btn_pickSection.Size = new System.Drawing.Size(25, 20);
			this.btn_pickSection.TabIndex = 6;
			this.btn_pickSection.Text = "...";
			this.btn_pickSection.UseVisualStyleBackColor = true;
			this.btn_pickSection.Click += new System.EventHandler(this.btn_pickSection_Click);
			// 
			// rdb_InsertAtCursor
			// 
			this.rdb_InsertAtCursor.AutoSize = true;
			this.rdb_InsertAtCursor.Location = new System.Drawing.Point(9, 19);
			this.rdb_InsertAtCursor.Name = "rdb_InsertAtCursor";
			this.rdb_InsertAtCursor.Size = new System.Drawing.Size(67, 17);
			this.rdb_InsertAtCursor.TabIndex = 0;
			this.rdb_InsertAtCursor.TabStop = true;
			this.rdb_InsertAtCursor.Text = "At cursor";
			this.rdb_InsertAtCursor.UseVisualStyleBackColor = true;
			// 
			// rdb_InsertInUnfiled
			// 
			this.rdb_InsertInUnfiled.AutoSize = true;
			this.rdb_InsertInUnfiled.Location = new System.Drawing.Point(9, 38);
			this.rdb_InsertInUnfiled.Name = "rdb_InsertInUnfiled";
			this.rdb_InsertInUnfiled.Size = new System.Drawing.Size(106, 17);
			this.rdb_InsertInUnfiled.TabIndex = 1;
			this.rdb_InsertInUnfiled.TabStop = true;
			this.rdb_InsertInUnfiled.Text = "Into unfiled notes";
			this.rdb_InsertInUnfiled.UseVisualStyleBackColor = true;
			// 
			// rdb_Prompt
			// 
			this.rdb_Prompt.AutoSize = true;
			this.rdb_Prompt.Location = new System.Drawing.Point(9, 57);
			this.rdb_Prompt.Name = "rdb_Prompt";
			this.rdb_Prompt.Size = new System.Drawing.Size(108, 17);
			this.rdb_Prompt.TabIndex = 2;
			this.rdb_Prompt.TabStop = true;
			this.rdb_Prompt.Text = "Into existing page";
			this.rdb_Prompt.UseVisualStyleBackColor = true;
			// 
			// txt_AlwaysIn
			// 
			this.txt_AlwaysIn.Location = new System.Drawing.Point(47, 116);
			this.txt_AlwaysIn.Name = "txt_AlwaysIn";
			this.txt_AlwaysIn.ReadOnly = true;
			this.txt_AlwaysIn.Size = new System.Drawing.Size(142, 20);
			this.txt_AlwaysIn.TabIndex = 5;
			// 
			// cb_AlwaysIn
			// 
			this.cb_AlwaysIn.AutoSize = true;
			this.cb_AlwaysIn.Location = new System.Drawing.Point(27, 99);
			this.cb_AlwaysIn.Name = "cb_AlwaysIn";
			this.cb_AlwaysIn.Size = new System.Drawing.Size(126, 17);
			this.cb_AlwaysIn.TabIndex = 4;
			this.cb_AlwaysIn.Text = "Always in this section";
			this.cb_AlwaysIn.UseVisualStyleBackColor = true;
			// 
			// rdb_NewPage
			// 
			this.rdb_NewPage.AutoSize = true;
			this.rdb_NewPage.Location = new System.Drawing.Point(9, 77);
			this.rdb_NewPage.Name = "rdb_NewPage";
			this.rdb_NewPage.Size = new System.Drawing.Size(106, 17);
			this.rdb_NewPage.TabIndex = 3;
			this.rdb_NewPage.TabStop = true;
			this.rdb_NewPage.Text = "Create new page";
			this.rdb_NewPage.UseVisualStyleBackColor = true;
			this.rdb_NewPage.CheckedChanged += new System.EventHandler(this.rdb_NewPage_CheckedChanged);
			// 
			// DialogOptions
			// 
			this.AcceptButton = this.btn_Ok;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btn_Cancel;
			this.ClientSize = new System.Drawing.Size(259, 193);
			this.Controls.Add(this.btn_Cancel);
			this.Controls.Add(this.btn_Ok);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogOptions";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "OneNote 2007 Options";
			this.Load += new System.EventHandler(this.DialogOptions_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
