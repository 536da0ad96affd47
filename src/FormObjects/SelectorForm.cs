/*
 * Shows notebooks, section groups, sections and, optionally, pages from a NoteBooks object as a
 * tree, then inserts the picture at the given path where the user points. Two constructor flags
 * pick the mode. In page mode the picture is appended to the chosen page. In return mode only the
 * chosen section's name and id are handed back. Otherwise the user picks a section, types a title
 * in PageTitle, and the picture goes on a new page there. Load builds the tree, the Ok handler
 * reads the selected node back and sets DialogResult, and insertion errors become message boxes
 * keyed on the end of the exception message.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OneNote2007Output.OneNoteAPI;

namespace OneNote2007Output.FormObjects
{
    public class SelectorForm : System.Windows.Forms.Form
    {
        private NoteBooks _notebooks;
        private string _picturePath;
        private string _packagePath;
        private bool _selectPage;
        private bool _returnSection;
        private string _sectionName;
        private string _sectionId;
        private string _pageName;
       
        /// <summary>
        /// PackageDirectory must hold the five .ico files loaded in SelectorForm_Load;
        /// PictureLocation is passed unchanged to the insert calls. If SelectPage is true it wins
        /// over ReturnSectionName in the Ok handler, since that flag is tested first.
        /// </summary>
        public SelectorForm(NoteBooks Notebooks, string PictureLocation, string PackageDirectory, bool SelectPage, bool ReturnSectionName)
        {
            _picturePath = PictureLocation;
            _packagePath = PackageDirectory;
            _notebooks = Notebooks;
            _selectPage = SelectPage;
            _returnSection = ReturnSectionName;
            
            InitializeComponent();
        }
        /// <summary>
        /// SectionName and SectionId are filled as soon as a section is confirmed, before the page
        /// title dialog, so they keep their values even if that dialog is cancelled.
        /// </summary>
        public string SectionName
        {
            get
            {
                return _sectionName;
            }
        }
        
        public string SectionId
        {
            get
            {
                return _sectionId;
            }
        }

        /// <summary>
        /// Set in page mode from the selected page, or in new-page mode from the title typed in
        /// PageTitle.
        /// </summary>
        public string PageName
        {
            get
            {
                return _pageName;
            }
        }

        private void SelectorForm_Load(Object sender, EventArgs e)
        {
            // The checkbox, hidden by the designer, ends up visible only in new-page mode: it is
            // shown when pages are not selectable, then hidden again when only the section is to
            // be returned.
            if (_selectPage == false)
            {
                cb_AlwaysHere.Visible = true;
            }
            
            if (_returnSection)
            {
                cb_AlwaysHere.Visible = false;
            }
            TreeObject Node = null;
            // The order of the images fixes the indexes passed to TreeObject below: 0 open
            // notebook, 1 notebook, 2 section group, 3 section, 4 page. Image.FromFile throws if
            // one of these files is missing from the package directory.
            ImageList il = new ImageList();
            il.Images.Add(Image.FromFile(System.IO.Path.Combine(this._packagePath, "OpenNoteBook.ico")));
            il.Images.Add(Image.FromFile(System.IO.Path.Combine(this._packagePath, "NoteBook.ico")));
            il.Images.Add(Image.FromFile(System.IO.Path.Combine(this._packagePath, "SectionGroup.ico")));
            il.Images.Add(Image.FromFile(System.IO.Path.Combine(this._packagePath, "Section.ico")));
            il.Images.Add(Image.FromFile(System.IO.Path.Combine(this._packagePath, "Page.ico")));
            treeView1.ImageList = il;

            foreach (NoteBook n in _notebooks.Notebooks)
            {
                // Notebooks pass 1 and 0, the only node kind whose two image indexes differ.
                // Sections are added before section groups, so a notebook's sections are listed
                // above its groups.
                Node = new TreeObject(n.NickName, "notebook", 1,0);
                AddSectionNodes(Node, n.Sections.ToArray());
                AddSectionGroupNodes(Node, n.SectionGroups.ToArray());
                treeView1.Nodes.Add(Node);
            }
            //collapse everything
            foreach (TreeNode tn in this.treeView1.Nodes)
            {
                // Only the first top-level node that has children goes through the expand and
                // collapse step; the break ends the loop there.
                if (tn.GetNodeCount(false) > 0)
                {
                    //we have to do this to counter an infuitating bug between the TreeView and ImageList while using .Collapse()
                    //the treeview will remember the expanded nodes and using the indexes from the ImageList, it will grab the wrong images
                    //I know one is a notebook and one is an open notebook, but it was the easiest way to get .Collapse() to update the image
                    //just expand it and then collapse it again after it's loaded and add it to the tree
                    tn.Expand();
                    tn.Collapse();
                    break;
                }
            }
            
        }


        /// <summary>
        /// Each section node carries its Section object so the Ok handler can cast Item back. Page
        /// children are added only in page mode, so in the other modes sections are leaves.
        /// </summary>
        private void AddSectionNodes(TreeNode parentNode, Section[] sections)
        {
            TreeObject Node = null;
            foreach (Section s in sections)
            {
                Node = new TreeObject(s.Name, "section", 3,3, s);
                if (_selectPage)
                {
                    foreach (Page p in s.Pages)
                    {
                        Node.Nodes.Add(new TreeObject(p.Name, "page",4,4, p));
                    }
                }
                parentNode.Nodes.Add(Node);
            }
        }

        /// <summary>
        /// Recurses through nested section groups to any depth, adding each group's sections before
        /// its child groups. Group nodes carry no item, and their ObjectType matches neither check
        /// in the Ok handler, so choosing one only brings up the prompt.
        /// </summary>
        private void AddSectionGroupNodes(TreeNode parentNode, SectionGroup[] sectionGroups)
        {
            TreeObject Node = null;
            foreach (SectionGroup sg in sectionGroups)
            {

                Node = new TreeObject(sg.Name, "sectiongroup",2,2);
                AddSectionNodes(Node, sg.Sections.ToArray());
                AddSectionGroupNodes(Node, sg.SectionGroups.ToArray());
                parentNode.Nodes.Add(Node);
            }
        }

        /// <summary>
        /// All nodes built in Load are TreeObject instances, so the casts of SelectedNode hold.
        /// ObjectType decides whether the selection fits the mode; a null selection or the wrong
        /// kind shows a prompt and leaves the dialog open for another try.
        /// </summary>
        private void btn_ok_Click(object sender, EventArgs e)
        {
            //We need to get what type of object is selected
            //Then we can get the right object
            try
            {
                if (_selectPage)
                {
                    if (this.treeView1.SelectedNode != null && ((TreeObject)this.treeView1.SelectedNode).ObjectType == "page")
                    {
                        // The page name is stored before the insert, so it stays set even when the
                        // insert fails or throws.
                        _pageName = ((Page)((TreeObject)this.treeView1.SelectedNode).Item).Name;
                        // A false return sets DialogResult.No without calling Close; true sets OK
                        // and closes.
                        if (((Page)((TreeObject)this.treeView1.SelectedNode).Item).addPictureAtEnd(this._picturePath) == false)
                        {
                            DialogResult = DialogResult.No;
                        }
                        else
                        {
                            DialogResult = DialogResult.OK;
                            Close();
                        }
                    }
                    else
                    {
                        MessageBox.Show("Please select a page.", "Page Not Selected");
                    }
                }
                else
                {
                    
                    if (this.treeView1.SelectedNode != null && ((TreeObject)this.treeView1.SelectedNode).ObjectType == "section")
                    {
                        // The name comes from the node text and the id from the Section item; both
                        // are kept before the mode is checked.
                        _sectionName = ((TreeObject)this.treeView1.SelectedNode).NodeText;
                        _sectionId = ((Section)((TreeObject)this.treeView1.SelectedNode).Item).ID;
                        // Return mode stops here: nothing is inserted and the caller uses
                        // SectionName and SectionId.
                        if (_returnSection)
                        {
                            DialogResult = DialogResult.OK;
                            Close();
                        }
                        else
                        {
                            
                            // The stored settings are read first, then the always-in-section flag,
                            // name and id are set and written back, so the choice is saved only
                            // when the box is ticked. The settings are written even if the later
                            // page title dialog is cancelled.
                            if (cb_AlwaysHere.Checked)
                            {
                                OneNoteSettings.ReadXmlSettings();
                                OneNoteSettings.AlwaysInSection = true;
                                OneNoteSettings.SectionName = ((TreeObject)this.treeView1.SelectedNode).NodeText;
                                OneNoteSettings.SectionId = ((Section)((TreeObject)this.treeView1.SelectedNode).Item).ID;
                                OneNoteSettings.WriteXmlSettings();
                            }
                            // PageTitle is shown modally. Cancelling it skips the insert and
                            // leaves this selector open for another choice. A form shown with
                            // ShowDialog is not disposed when it closes, hence the Dispose after
                            // the dialog.
                            PageTitle p = new PageTitle();

                            if (p.ShowDialog() == DialogResult.OK)
                            {
                                _pageName = p.PageName;
                                // The picture goes on a new page named with the typed title. The
                                // return value picks OK or No, and Close runs in both cases.
                                if (((Section)((TreeObject)this.treeView1.SelectedNode).Item).addImageOnNewPage(p.PageName, this._picturePath) == false)
                                {
                                    DialogResult = DialogResult.No;
                                }
                                else
                                {
                                    DialogResult = DialogResult.OK;
                                }
                                Close();
                            }
                            p.Dispose();
                        }
                    }
                    else
                    {
                        MessageBox.Show("Please select a section.", "Section Not Selected");
                    }
                }
            }
            catch (Exception f)
            {
                
                // The last eight characters of the exception message are lowercased and matched
                // against the codes below, each mapped to its own text. Lowercasing lets hex
                // letters match whichever case the message uses. Any other ending falls to the
                // generic text. The catch sets no DialogResult and rethrows nothing, so the dialog
                // stays open after the message.
                switch (f.Message.Substring(f.Message.Length - 8).ToLower())
                {
                    case "80042002":
                        MessageBox.Show("The OneNote 2007 accessory was unable to create a new section.", "Error Creating a Section");
                        break;
                    case "80042003":
                        MessageBox.Show("The OneNote 2007 accessory was unable to open the section.", "Error Opening a Section");
                        break;
                    case "80042004":
                        MessageBox.Show("The OneNote 2007 accessory could not find the selected section.\nPlease choose a different section.", "Section Does Not Exist");
                        break;
                    case "80042005":
                        MessageBox.Show("The OneNote 2007 accessory could not find the selected page.\nPlease choose a different page.", "Page Does Not Exist");
                        break;
                    case "80042006":
                        MessageBox.Show("The OneNote 2007 accessory could not find the selected file.\nPlease choose a different file.", "File Does Not Exist");
                        break;
                    case "80042007":
                        MessageBox.Show("The OneNote 2007 accessory could not insert the selected image.\nPlease verify that the image is not damaged.", "Error Inserting an Image");
                        break;
                    case "8004200a":
                        MessageBox.Show("The OneNote 2007 accessory could not find the selected page.\nPlease choose a different page.", "Page Does Not Exist");
                        break;
                    case "8004200b":
                        MessageBox.Show("The OneNote 2007 accessory could not update the section because it is read-only.", "Section is Read-Only");
                        break;
                    case "8004200c":
                        MessageBox.Show("The OneNote 2007 accessory could not update the page because it is read-only.", "Page is Read-Only");
                        break;
                    case "8004200d":
                        MessageBox.Show("The OneNote 2007 accessory could not insert outline text.", "Error Inserting Outline Text");
                        break;
                    case "8004200e":
                        MessageBox.Show("The OneNote 2007 accessory could not continue because of an error.\nPlease try again. If this error continues please consult support. (Error #0x8004200e)", "Page Object Does Not Exist");
                        break;
                    case "80042011":
                        MessageBox.Show("The OneNote 2007 accessory could not find the selected section group.\nPlease choose a different section group.", "Section Group Does Not Exist");
                        break;
                    case "80042012":
                        MessageBox.Show("The OneNote 2007 accessory could not find the selected page in the section group.\nPlease choose a different page.", "Page Does Not Exist in Section Group");
                        break;
                    case "80042013":
                        MessageBox.Show("The OneNote 2007 accessory could not find the active selection.", "No Active Selection");
                        break;
                    case "80042014":
                        MessageBox.Show("The OneNote 2007 accessory could not continue because of an error.\nPlease try again. If this error continues please consult support. (Error #0x80042014)", "Object Does Not Exist");
                        break;
                    case "80042015":
                        MessageBox.Show("The OneNote 2007 accessory could not find the notebook.\nPlease choose a different notebook.", "Notebook Does Not Exist");
                        break;
                    case "80042016":
                        MessageBox.Show("The OneNote 2007 accessory could not insert the selected file.\nPlease verify that the file is not damaged.", "Error Inserting File");
                        break;
                    case "80042017":
                        MessageBox.Show("OneNote 2007 does not allow names with these symbols:\n\n? \"  /  \\ < > * :\n\nPlease choose a name that doesn't include any of these symbols.", "Name is Invalid");
                        break;
                    case "80042018":
                        MessageBox.Show("The OneNote 2007 accessory could not find the selected section group.\nPlease choose a different section group.", "Section Group Does Not Exist");
                        break;
                    case "8004201b":
                        MessageBox.Show("The OneNote 2007 accessory could not access the section.\nPlease make sure the section is not locked or choose a different section.", "Section is Encrypted and Locked");
                        break;
                    case "8004201c":
                        MessageBox.Show("The OneNote 2007 accessory could not continue because of an error.\nPlease try again. If this error continues please consult support. (Error #0x8004201c)", "Action Disabled By Policy");
                        break;
                    default:
                        MessageBox.Show("The OneNote 2007 accessory could not continue because of an error.\nPlease try again. If this error continues please consult support.", "An Error Has Occurred");
                        break;
                }

            }
        }

        /// <summary>
        /// Sets Cancel explicitly and closes, the same outcome the designer's DialogResult on
        /// btn_Cancel and the form's CancelButton give for Esc.
        /// </summary>
        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Releases the designer container's components before the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// HideSelection is false, so the chosen node stays highlighted while focus is on the
        /// buttons.
        /// </summary>
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.Button btn_ok;
        private System.Windows.Forms.Button btn_Cancel;
        /// <summary>
        /// Hidden by the designer; Load decides its visibility from the mode, and the Ok handler
        /// reads it only in new-page mode.
        /// </summary>
        private System.Windows.Forms.CheckBox cb_AlwaysHere;


        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        private void InitializeComponent()
        {
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.btn_ok = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.cb_AlwaysHere = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.HideSelection = false;
            this.treeView1.ItemHeight = 18;
            this.treeView1.Location = new System.Drawing.Point(0, -2);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(287, 226);
            this.treeView1.TabIndex = 0;
            // 
            // btn_ok
            // 
            this.btn_ok.Location = new System.Drawing.Point(124, 257);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(75, 23);
            this.btn_ok.TabIndex = 2;
            this.btn_ok.Text = "Ok";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(203, 257);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_Cancel.TabIndex = 3;
            this.btn_Cancel.Text = "Cancel";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // cb_AlwaysHere
            // 
            this.cb_AlwaysHere.AutoSize = true;
            this.cb_AlwaysHere.Location = new System.Drawing.Point(11, 234);
            this.cb_AlwaysHere.Name = "cb_AlwaysHere";
            this.cb_AlwaysHere.Size = new System.Drawing.Size(198, 17);
            this.cb_AlwaysHere.TabIndex = 1;
            this.cb_AlwaysHere.Text = "Always insert captures in this section";
            this.cb_AlwaysHere.UseVisualStyleBackColor = true;
            this.cb_AlwaysHere.Visible = false;
            // 
            // SelectorForm
            // 
            this.AcceptButton = this.btn_ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new System.Drawing.Size(287, 287);
            this.Controls.Add(this.cb_AlwaysHere);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.treeView1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "OneNote 2007 Selection";
            this.Load += new System.EventHandler(this.SelectorForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
