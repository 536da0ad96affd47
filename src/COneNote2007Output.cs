/*
 * Sends the current Snagit capture into OneNote 2007 as a Snagit output accessory. The host passes
 * its ISnagIt object through InitializeComponent and the package and preference directories
 * through SetComponentCategoryPreferences. Both are kept in fields that later calls read, so those
 * calls must come before any menu choice or Output. GetOutputMenuData publishes menu ids that
 * SelectOutputMenuItem dispatches on, and Output picks one of the first four ids from the saved
 * OneNoteSettings mode. Each insert saves the capture to a temporary file, hands it to the OneNote
 * API or a picker dialog, deletes the file, and on success shows a toast whose callback can start
 * OneNote.
 */
namespace OneNote2007Output
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;
    using SNAGITLib;
    using OneNote2007Output.OneNoteAPI;
    using OneNote2007Output.FormObjects;
    using CommonUtilAssembly;

    [
    Guid("799FD317-C302-40c7-B0C1-073C951A0CD2"),
    ClassInterface(ClassInterfaceType.None),
    ComVisible(true)
    ]
    public partial class COneNote2007Output :
        MarshalByRefObject,
        SNAGITLib.IComponentInitialize,
        SNAGITLib.IComponentTerminate, 
        SNAGITLib.IOutput,
        SNAGITLib.IOutputMenu,
        SNAGITLib.IPackageOptionsUI,
        SNAGITLib.IComponentWantsCategoryPreferences
    {
        //This the output object provide by SnagIt to the accessory
        private SNAGITLib.ISnagIt m_pSnagIt = null;

        // The directory where the package is / will be installed
        private string m_dirPackage = "";

        // The directory where the preference files reside
        private string m_dirPrefs = "";
        
        /// <summary>
        /// Stores the host object for later calls. If obj is not an ISnagIt, the field becomes
        /// null, and every dialog in this class is then given a zero window handle instead of the
        /// host's top-level window.
        /// </summary>
        [ComVisible(true)]
        public void InitializeComponent(object obj, IComponent component,
            componentInitializeType type)
        {
            m_pSnagIt = obj as SNAGITLib.ISnagIt;
        }

        /// <summary>
        /// Holds no cleanup: the stored host object and both directory strings are left as they
        /// are.
        /// </summary>
        [ComVisible(true)]
        public void TerminateComponent(componentTerminateType termType)
        {
        }
        
        /// <summary>
        /// Returns the menu as an XML string. Each item's id attribute is the exact string that
        /// SelectOutputMenuItem compares against, so renumbering an item here must be matched there
        /// and in Output.
        /// </summary>
        [ComVisible(true)]
        public string GetOutputMenuData()
        {
            // The labels are placed into attribute values by plain string concatenation with no
            // escaping, so a label must not contain a double quote, ampersand or angle bracket.
            String TextToCursor = "Insert at Cursor";
            String TextToUnfiled = "Insert into Unfiled Notes";
            String TextInNewPage = "Insert into New Page";
            String TextInSection = "Insert into Existing Page";
            String TextOptions = "Options...";

            // Ids 0 to 3 are the insert actions, in the same order as Output's priority list. Id
            // 4, after the separator, opens the options dialog and never sends anything.
            return "<menu> " +
                        "<menuitem label=\"" + TextToCursor + "\" id=\"0\" /> " +
                        "<menuitem label=\"" + TextToUnfiled + "\" id=\"1\"  /> " +
                        "<menuitem label=\"" + TextInNewPage + "\" id=\"2\"  /> " +
                        "<menuitem label=\"" + TextInSection + "\" id=\"3\" />" +
                        "<menuseparator />" +

                        "<menuitem label=\"" + TextOptions + "\" id=\"4\" /> " +
                    "</menu>";
        }
        
        /// <summary>
        /// Runs the action for one menu id. success starts false, and only the insert branches set
        /// it true. A failed insert or a cancelled dialog clears it again. Only when it is still
        /// true at the end is Snagit restarted and the toast shown, with dest as the destination
        /// text. An id outside 0 to 4 falls through with nothing done.
        /// </summary>
        [ComVisible(true)]
        public void SelectOutputMenuItem(string id)
        {
            Boolean success = false;
            String dest;
            dest = "";
            try
            {
                // No result is checked for the cursor insert, so success stays true unless an
                // exception reaches the catch.
                if (id == "0") // To OneNote Cursor
                {
                    success = true;
                    API api = new API();
                    // Save Current Image to disk
                    string ImagePath;
                    // The capture is written to a file only for the duration of the insert; each
                    // branch deletes it afterwards, or the catch below does when an exception skips that.
                    ImagePath = this.SaveScreenCapture();
                    api.InsertImageAtCursor(ImagePath);
                    // PageInsertedOn is read after the insert so the toast can name the page the
                    // image went to.
                    dest = api.PageInsertedOn;
                    File.Delete(ImagePath);
                }
                else if (id == "1") // To Unfiled OneNote Notes
                {
                    success = true;
                    API api = new API();
                    // Save Current Image to disk
                    string ImagePath;
                    ImagePath = this.SaveScreenCapture();
                    // A false return is reported at once and clears success so the toast is
                    // skipped. The temporary file is still deleted below.
                    if (api.addImageInUnfNotes(ImagePath) == false)
                    {
                        success = false;
                        MessageBox.Show("The OneNote 2007 accessory could not insert the selected image.", "Error Inserting Image");
                    }
                    dest = api.PageInsertedOn;
                    File.Delete(ImagePath);
                }
                else if (id == "2") // To New Page
                {
                    // The settings are read again from disk because AlwaysInSection and SectionId
                    // decide where a new page goes. PreferenceDirectory is set first because
                    // ReadXmlSettings builds the file path from it.
                    OneNoteSettings.PreferenceDirectory = m_dirPrefs;
                    OneNoteSettings.ReadXmlSettings();
                    // With AlwaysInSection set, the user only types a page title and the page is
                    // created in the saved section. Otherwise a picker form lets the user choose
                    // the place.
                    if (OneNoteSettings.AlwaysInSection)
                    {
                        // Insert Into currently selected section
                        success = true;
                        API api = new API();
                        // Save Current Image to disk
                        string ImagePath;
                        ImagePath = this.SaveScreenCapture();
                        if (OneNoteSettings.AlwaysInSection == true)
                        {
                            PageTitle GetPageTitle = new PageTitle();
                            // Without a stored host object, a zero handle is wrapped instead of
                            // the host's window.
                            IntPtr InHandle = (m_pSnagIt == null ? (IntPtr)0 : (IntPtr)m_pSnagIt.TopLevelHWnd);
                            Win32HWndWrapper wrapper = new Win32HWndWrapper(InHandle);
                            // Cancelling the title dialog only clears success. Nothing is
                            // inserted, but the temporary file is still deleted after this block.
                            if (GetPageTitle.ShowDialog(wrapper) == DialogResult.OK)
                            {
                                // The toast will name only the typed page title as the
                                // destination, not the section.
                                dest = GetPageTitle.PageName;
                                Section SectionToUse = new Section();
                                // getSection fills SectionToUse from the saved SectionId. A false
                                // return takes the else branch, which shows the same insert error
                                // as a failed addImageOnNewPage.
                                if (api.notebooks.getSection(ref SectionToUse, OneNoteSettings.SectionId) == true)
                                {
                                    if (SectionToUse.addImageOnNewPage(GetPageTitle.PageName, ImagePath) == false)
                                    {
                                        success = false;
                                        MessageBox.Show("The OneNote 2007 accessory could not insert the selected image.", "Error Inserting Image");
                                    }
                                }
                                else
                                {
                                    success = false;
                                    MessageBox.Show("The OneNote 2007 accessory could not insert the selected image.", "Error Inserting Image");
                                }
                            }
                            else
                            {
                                success = false;
                            }
                            // The dialog is disposed only after PageName has been read from it
                            // above.
                            GetPageTitle.Dispose();
                        }
                        // The file is deleted whether the insert succeeded, failed or was
                        // cancelled, because it is needed only for this one call.
                        File.Delete(ImagePath);
                    }
                    else
                    {
                        success = true;
                        API api = new API();
                        // Save Current Image to disk
                        string ImagePath;
                        ImagePath = this.SaveScreenCapture();
                        // ImagePath is handed to the form, and this branch makes no insert call of
                        // its own. Its fourth argument is false, where the existing-page branch
                        // passes true.
                        SelectorForm dlg = new SelectorForm(api.notebooks, ImagePath, m_dirPackage, false, false);
                        IntPtr InHandle = (m_pSnagIt == null ? (IntPtr)0 : (IntPtr)m_pSnagIt.TopLevelHWnd);
                        Win32HWndWrapper wrapper = new Win32HWndWrapper(InHandle);
                        if (dlg.ShowDialog(wrapper) != DialogResult.OK)
                        {
                            success = false;
                        }
                        // PageName is read even after a cancel. With success false, that value is
                        // never shown.
                        dest = dlg.PageName;
                        dlg.Dispose();
                        File.Delete(ImagePath);
                    }
                }
                else if (id == "3") // To OneNote Pages
                {
                    success = true;
                    API api = new API();
                    // Save Current Image to disk
                    string ImagePath;
                    ImagePath = this.SaveScreenCapture();
                    // This is the same picker as the new-page branch, except that the fourth
                    // argument is true.
                    SelectorForm dlg = new SelectorForm(api.notebooks, ImagePath, m_dirPackage, true, false);
                    IntPtr InHandle = (m_pSnagIt == null ? (IntPtr)0 : (IntPtr)m_pSnagIt.TopLevelHWnd);
                    Win32HWndWrapper wrapper = new Win32HWndWrapper(InHandle);
                    if (dlg.ShowDialog(wrapper) != DialogResult.OK)
                    {
                        success = false;
                    }
                    dest = dlg.PageName;
                    dlg.Dispose();
                    File.Delete(ImagePath);
                }
                else if (id == "4") // Options
                {
                    // The options branch leaves success false, so neither the Snagit restart nor
                    // the toast follows.
                    ShowPackageOptionsUI();
                }

                // The toast icon path is built from m_dirPackage, so
                // SetComponentCategoryPreferences must already have run. ToasterCallback is passed
                // for the toast to invoke.
                if (success) // Bring Snagit back up
                {
                    System.Diagnostics.Process.Start("snagit32");
                    ToasterWrapper.DisplayToaster(@"Capture successfully sent to", dest, m_dirPackage + "\\OneNote.ico", ToasterCallback);
                }
            }
            catch (Exception e)
            {
                if (m_capturePath != null)
                    File.Delete(m_capturePath);
                // The code is taken from the last eight characters of the exception message and
                // lower-cased. For example, a message ending in 0x8004200B becomes 8004200b and
                // matches that case. Any ending not listed gets the generic message under default.
                switch (e.Message.Substring(e.Message.Length - 8).ToLower())
                {
                    case "80042002":
                        MessageBox.Show("The OneNote 2007 accessory was unable to create a new section.",
                            "Error Creating a Section");
                        break;
                    case "80042003":
                        MessageBox.Show("The OneNote 2007 accessory was unable to open the section.",
                            "Error Opening a Section");
                        break;
                    case "80042004":
                        MessageBox.Show("The OneNote 2007 accessory could not find the selected section.\n" +
                            "Please choose a different section.",
                            "Section Does Not Exist");
                        break;
                    case "80042005":
                        MessageBox.Show("The OneNote 2007 accessory could not find the selected page.\n" +
                            "Please choose a different page.",
                            "Page Does Not Exist");
                        break;
                    case "80042006":
                        MessageBox.Show("The OneNote 2007 accessory could not find the selected file.\n" +
                            "Please choose a different file.",
                            "File Does Not Exist");
                        break;
                    case "80042007":
                        MessageBox.Show("The OneNote 2007 accessory could not insert the selected image.\n" +
                            "Please verify that the image is not damaged.",
                            "Error Inserting an Image");
                        break;
                    // This code and 80042005 share the same page-not-found text. 80042011 and
                    // 80042018 likewise share one section-group text.
                    case "8004200a":
                        MessageBox.Show("The OneNote 2007 accessory could not find the selected page.\n" +
                            "Please choose a different page.",
                            "Page Does Not Exist");
                        break;
                    case "8004200b":
                        MessageBox.Show("The OneNote 2007 accessory could not update the section because it is read-only.",
                            "Section is Read-Only");
                        break;
                    case "8004200c":
                        MessageBox.Show("The OneNote 2007 accessory could not update the page because it is read-only.",
                            "Page is Read-Only");
                        break;
                    case "8004200d":
                        MessageBox.Show("The OneNote 2007 accessory could not insert outline text.",
                            "Error Inserting Outline Text");
                        break;
                    case "8004200e":
                        // Codes with no step the user can take show a generic text with the code
                        // embedded, so the user can quote it to support.
                        MessageBox.Show("The OneNote 2007 accessory could not continue because of an error.\n" +
                            "Please try again. If this error continues please consult support. (Error #0x8004200e)",
                            "Page Object Does Not Exist");
                        break;
                    case "80042011":
                        MessageBox.Show("The OneNote 2007 accessory could not find the selected section group.\n" +
                            "Please choose a different section group.",
                            "Section Group Does Not Exist");
                        break;
                    case "80042012":
                        MessageBox.Show("The OneNote 2007 accessory could not find the selected page in the section group.\n" +
                            "Please choose a different page.",
                            "Page Does Not Exist in Section Group");
                        break;
                    case "80042013":
                        MessageBox.Show("The OneNote 2007 accessory could not find the active selection.",
                            "No Active Selection");
                        break;
                    case "80042014":
                        MessageBox.Show("The OneNote 2007 accessory could not continue because of an error.\n" +
                            "Please try again. If this error continues please consult support. (Error #0x80042014)",
                            "Object Does Not Exist");
                        break;
                    case "80042015":
                        MessageBox.Show("The OneNote 2007 accessory could not find the notebook.\n" +
                            "Please choose a different notebook.",
                            "Notebook Does Not Exist");
                        break;
                    case "80042016":
                        MessageBox.Show("The OneNote 2007 accessory could not insert the selected file.\n" +
                            "Please verify that the file is not damaged.",
                            "Error Inserting File");
                        break;
                    case "80042017":
                        MessageBox.Show("OneNote 2007 does not allow names with these symbols:\n\n? \"  /  \\ < > * :\n\n"
                            + "Please choose a name that doesn't include any of these symbols.",
                            "Name is Invalid");
                        break;
                    case "80042018":
                        MessageBox.Show("The OneNote 2007 accessory could not find the selected section group.\n" +
                            "Please choose a different section group.",
                            "Section Group Does Not Exist");
                        break;
                    case "8004201b":
                        MessageBox.Show("The OneNote 2007 accessory could not access the section.\n" +
                            "Please make sure the section is not locked or choose a different section.",
                            "Section is Encrypted and Locked");
                        break;
                    case "8004201c":
                        MessageBox.Show("The OneNote 2007 accessory could not continue because of an error.\n" +
                            "Please try again. If this error continues please consult support. (Error #0x8004201c)",
                            "Action Disabled By Policy");
                        break;
                    default:
                        MessageBox.Show("The OneNote 2007 accessory could not continue because of an error.\n" +
                            "Please try again. If this error continues please consult support.",
                            @"An Error Has Occurred");
                        break;
                }
               
            } // end catch
        }// end SelectOutputMenuItem

        /// <summary>
        /// Tries to start OneNote by its program name. If starting it throws, the exception is
        /// replaced by a message asking the user to check the installation.
        /// </summary>
        private void ToasterCallback()
        {
            try
            {
                System.Diagnostics.Process.Start("onenote");
            }
            catch (Exception)
            {
                MessageBox.Show("Please verfiy that OneNote 2007 is installed and working properly.", "OneNote 2007 Not Found");
            }
        }

        /// <summary>
        /// Sets the shared preference directory before building the dialog, because OneNoteSettings
        /// is static and may still hold another path or none. The dialog gets the package directory
        /// and the host window handle, or zero when there is no host.
        /// </summary>
        [ComVisible(true)]
        public void ShowPackageOptionsUI()
        {
            OneNoteSettings.PreferenceDirectory = m_dirPrefs;
            IntPtr InHandle = (m_pSnagIt == null ? (IntPtr)0 : (IntPtr)m_pSnagIt.TopLevelHWnd);
            DialogOptions dlgOptions = new DialogOptions(m_dirPackage, InHandle);
            dlgOptions.ShowOptionsDialog();
        }
        
        /// <summary>
        /// Handles a plain output without a menu choice. The first true mode, checked in the order
        /// cursor, unfiled, new page, prompt, picks the menu id. If none is true, nothing happens.
        /// A settings file whose modes do not mark exactly one as true has already been reset to
        /// insert-at-cursor by ReadXmlSettings.
        /// </summary>
        [ComVisible(true)]
        public void Output()
        {
            OneNoteSettings.PreferenceDirectory = m_dirPrefs;
            OneNoteSettings.ReadXmlSettings();

            if (OneNoteSettings.InsertAtCursor)
            {
                SelectOutputMenuItem("0");
                return;
            }
            if (OneNoteSettings.InsertInUnfiled)
            {
                SelectOutputMenuItem("1");
                return;
            }
            if (OneNoteSettings.InsertInNewPage)
            {
                SelectOutputMenuItem("2");
                return;
            }
            if (OneNoteSettings.PromptForPage)
            {
                SelectOutputMenuItem("3");
                return;
            }
        } // end Output
        
        /// <summary>
        /// Receives the package and preference directories. The settings path, the toast icon and
        /// the picker forms all use these two strings, which stay empty until this runs.
        /// </summary>
        [ComVisible(true)]
        public void SetComponentCategoryPreferences(SnagItOutputPreferences prefs)
        {
            m_dirPackage = ((IComponentCategoryPreferences)prefs).PackageDir;
            m_dirPrefs = ((IComponentCategoryPreferences)prefs).PreferencesDir;
        } // end SetComponentCategoryPreferences
    } // end COneNote2007Output
}
