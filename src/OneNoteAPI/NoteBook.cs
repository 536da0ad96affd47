/*
 * Builds a notebook from one Notebook element of the hierarchy XML: it reads the nickname, then
 * wraps each direct Section child in a Section and each SectionGroup child in a SectionGroup,
 * handing each the child's outer XML and the same OneNote application object. Both lookups search
 * the direct sections first and then ask each section group in document order, stopping at the
 * first match and returning false with the ref argument untouched by this class when nothing
 * matches.
 */
using System.Collections.Generic;
using System.Xml;
using OneNoteApplication = Microsoft.Office.Interop.OneNote.Application;

namespace OneNote2007Output.OneNoteAPI
{
    /// <summary>
    /// Wraps a notebook, building its sections and section groups from the direct children in its
    /// XML, as SectionGroup does.
    /// </summary>
    public class NoteBook
    {
        private OneNoteApplication _oneNoteXmlAPI;
        private List<Section> _sections;
        private List<SectionGroup> _sectionGroups;
        private string _nickName;

        public List<Section> Sections
        {
            get
            {
                return _sections;
            }
        }

        public List<SectionGroup> SectionGroups
        {
            get
            {
                return _sectionGroups;
            }
        }

        public string NickName
        {
            get
            {
                return _nickName;
            }
        }

        public NoteBook(string Xml, OneNoteApplication oneNoteAPI)
        {
            _sections = new List<Section>();
            _sectionGroups = new List<SectionGroup>();
            _oneNoteXmlAPI = oneNoteAPI;

            XmlDocument tempXmlNoteBook = new XmlDocument();
            tempXmlNoteBook.LoadXml(Xml);

            XmlNamespaceManager ns = new XmlNamespaceManager(tempXmlNoteBook.NameTable);
            ns.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2007/onenote");

            // The XML must have a Notebook root in the OneNote 2007 namespace; otherwise this cast
            // yields null and reading the nickname throws a NullReferenceException.
            XmlElement tempNoteBookNode = (XmlElement)tempXmlNoteBook.SelectSingleNode("/one:Notebook", ns);
            // GetAttribute gives an empty string, not null, when the notebook has no nickname
            // attribute.
            _nickName = tempNoteBookNode.GetAttribute("nickname");

            // Only direct children are read, and anything that is neither a Section nor a
            // SectionGroup is skipped; deeper sections are reached only through the SectionGroup
            // objects built here.
            foreach (XmlNode tempNode in tempNoteBookNode.ChildNodes)
            {
                if (tempNode.LocalName == "Section")
                {
                    _sections.Add(new Section(tempNode.OuterXml, _oneNoteXmlAPI));
                }
                else if (tempNode.LocalName == "SectionGroup")
                {
                    _sectionGroups.Add(new SectionGroup(tempNode.OuterXml, _oneNoteXmlAPI));
                }
            }
        }

        /// <summary>
        /// Direct sections first, then the section groups; sect is left unchanged when nothing is
        /// selected.
        /// </summary>
        public bool getSelectedSection(ref Section sect)
        {
            foreach (Section tempSection in _sections)
            {
                if (tempSection.Selected == true)
                {
                    sect = tempSection;
                    return true;
                }
            }

            // A section selected inside a group is found only when no direct section of this
            // notebook is selected.
            foreach (SectionGroup tempSectGroup in _sectionGroups)
            {
                if (tempSectGroup.getSelectedSection(ref sect) == true)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same search order as getSelectedSection. IDs are compared with ordinal string equality,
        /// so case must match exactly, and if an ID occurred twice, only the earlier one in this
        /// order would be found.
        /// </summary>
        public bool getSection(ref Section sect, string Id)
        {
            foreach (Section tempSection in _sections)
            {
                if (tempSection.ID == Id)
                {
                    sect = tempSection;
                    return true;
                }
            }

            foreach (SectionGroup tempSectGroup in _sectionGroups)
            {
                if (tempSectGroup.getSection(ref sect, Id) == true)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
