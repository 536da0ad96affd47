using System;
using Microsoft.Office.Interop.OneNote;
using OneNoteApplication = Microsoft.Office.Interop.OneNote.Application;

namespace OneNote2007Output.OneNoteAPI
{
    /// <summary>
    /// Opens OneNote and reads its notebooks once; the inserts below work on that reading.
    /// </summary>
    public class API
    {
        private OneNoteApplication _oneNoteXmlAPI;
        private NoteBooks _notebooks;
        private string _pageInsertedOn;

        public NoteBooks notebooks
        {
            get
            {
                return _notebooks;
            }
        }

        /// <summary>
        /// The name of the page or section where the last image went.
        /// </summary>
        public string PageInsertedOn
        {
            get
            {
                return _pageInsertedOn;
            }
        }

        public API()
        {
            _oneNoteXmlAPI = new OneNoteApplication();

            string tempXml;
            _oneNoteXmlAPI.GetHierarchy("", HierarchyScope.hsPages, out tempXml);
            _notebooks = new NoteBooks(tempXml, _oneNoteXmlAPI);
        }

        /// <summary>
        /// Puts the image at the cursor of the page being viewed; false when no page is.
        /// </summary>
        public bool InsertImageAtCursor(string FileLocation)
        {
            Page tempPage = null;
            if (_notebooks.getSelectedPage(ref tempPage) == false)
            {
                return false;
            }
            _pageInsertedOn = tempPage.Name;
            return tempPage.addPictureAtCursor(FileLocation);
        }

        /// <summary>
        /// Puts the image on a new page in the Unfiled Notes, titled with the date and time.
        /// </summary>
        public bool addImageInUnfNotes(string FileLocation)
        {
            if (_notebooks.UnfiledNotes == null || _notebooks.UnfiledNotes.Section == null)
            {
                return false;
            }
            _pageInsertedOn = _notebooks.UnfiledNotes.Section.Name;
            return _notebooks.UnfiledNotes.Section.addImageOnNewPage(DateTime.Now.ToString(), FileLocation);
        }
    }
}
