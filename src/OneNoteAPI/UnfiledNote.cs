/*
 * Represents the UnfiledNotes entry of the OneNote hierarchy, holding its ID, its viewed flag and
 * the section found inside it. The constructor parses the given XML once and builds a Section from
 * each Section child, passing on the same interop object.
 */
using Microsoft.Office.Interop.OneNote;
using System.Xml;
using OneNoteApplication = Microsoft.Office.Interop.OneNote.Application;

namespace OneNote2007Output.OneNoteAPI
{
    public class UnfiledNote
    {
        private OneNoteApplication _oneNoteXmlAPI;
        private Section _section;
        private string _xml;
        private string _id;
        private bool _isCurrentlyViewed;

        public Section Section
        {
            get
            {
                return _section;
            }
        }

        public string Xml
        {
            get
            {
                return _xml;
            }
        }

        public string ID
        {
            get
            {
                return _id;
            }
        }

        public bool Selected
        {
            get
            {
                return _isCurrentlyViewed;
            }
        }

        public UnfiledNote(string Xml, OneNoteApplication oneNoteAPI)
        {
            _oneNoteXmlAPI = oneNoteAPI;
            _xml = Xml;

            XmlDocument tempXmlUnfiledNote = new XmlDocument();
            tempXmlUnfiledNote.LoadXml(_xml);

            XmlNamespaceManager ns = new XmlNamespaceManager(tempXmlUnfiledNote.NameTable);
            ns.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2007/onenote");

            // The root must be an UnfiledNotes element in the 2007 namespace, or SelectSingleNode
            // returns null.
            XmlNode tempUnfiledNoteNode = tempXmlUnfiledNote.SelectSingleNode("/one:UnfiledNotes", ns);

            _isCurrentlyViewed = false;
            // Only the presence of isCurrentlyViewed is tested; without an ID attribute, ID stays
            // null.
            foreach (XmlAttribute tempUnfiledNoteAttribute in tempUnfiledNoteNode.Attributes)
            {
                switch (tempUnfiledNoteAttribute.Name)
                {
                    case "ID":
                        _id = tempUnfiledNoteAttribute.Value;
                        break;
                    case "isCurrentlyViewed":
                        _isCurrentlyViewed = true;
                        break;
                }
            }

            // Each Section child replaces the previous one, so with several the last is kept; with
            // none, Section stays null.
            foreach (XmlNode tempNode in tempUnfiledNoteNode.ChildNodes)
            {
                if (tempNode.LocalName == "Section")
                {
                    _section = new Section(tempNode.OuterXml, _oneNoteXmlAPI);
                }
            }
        }
    }
}
