using System.Collections.Generic;
using System.Xml;
using OneNoteApplication = Microsoft.Office.Interop.OneNote.Application;

namespace OneNote2007Output.OneNoteAPI
{
    /// <summary>
    /// Wraps the whole hierarchy: the notebooks and the Unfiled Notes, read once from the XML given
    /// to the constructor.
    /// </summary>
    public class NoteBooks
    {
        private OneNoteApplication _oneNoteXmlAPI;
        private List<NoteBook> _notebooks;
        private UnfiledNote _unfiledNotes;

        public List<NoteBook> Notebooks
        {
            get
            {
                return _notebooks;
            }
        }

        public UnfiledNote UnfiledNotes
        {
            get
            {
                return _unfiledNotes;
            }
        }

        public NoteBooks(string Xml, OneNoteApplication oneNoteAPI)
        {
            _notebooks = new List<NoteBook>();
            _oneNoteXmlAPI = oneNoteAPI;

            XmlDocument tempXmlNoteBooks = new XmlDocument();
            tempXmlNoteBooks.LoadXml(Xml);

            XmlNamespaceManager ns = new XmlNamespaceManager(tempXmlNoteBooks.NameTable);
            ns.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2007/onenote");

            foreach (XmlNode tempNode in tempXmlNoteBooks.SelectSingleNode("/one:Notebooks", ns).ChildNodes)
            {
                if (tempNode.LocalName == "Notebook")
                {
                    _notebooks.Add(new NoteBook(tempNode.OuterXml, _oneNoteXmlAPI));
                }
                else if (tempNode.LocalName == "UnfiledNotes")
                {
                    _unfiledNotes = new UnfiledNote(tempNode.OuterXml, _oneNoteXmlAPI);
                }
            }
        }

        /// <summary>
        /// Searches the notebooks in order, matching the section ID exactly.
        /// </summary>
        public bool getSection(ref Section sect, string Id)
        {
            foreach (NoteBook tempNoteBook in _notebooks)
            {
                if (tempNoteBook.getSection(ref sect, Id) == true)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The page being viewed, in the notebooks' viewed section or else in the Unfiled Notes;
        /// page is left unchanged when none is.
        /// </summary>
        public bool getSelectedPage(ref Page page)
        {
            Section tempSection = null;
            foreach (NoteBook tempNoteBook in _notebooks)
            {
                if (tempNoteBook.getSelectedSection(ref tempSection) == true && tempSection.getSelectedPage(ref page) == true)
                {
                    return true;
                }
            }
            return _unfiledNotes != null && _unfiledNotes.Section != null && _unfiledNotes.Section.getSelectedPage(ref page);
        }
    }
}
