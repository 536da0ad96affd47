/*
 * Represents a section group as a tree of sections and nested section groups built from its
 * hierarchy XML. The constructor walks the group's direct children and creates a Section, or
 * recursively a SectionGroup, for each, all sharing one interop object. The lookup methods search
 * this group's own sections before descending into child groups in list order, so the first match
 * in that depth-first order wins. The delete methods act only on direct members.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.OneNote;
using System.Xml;
using OneNoteApplication = Microsoft.Office.Interop.OneNote.Application;

namespace OneNote2007Output.OneNoteAPI
{
    public class SectionGroup
    {
        private OneNoteApplication _oneNoteXmlAPI;
        private List<Section> _sections;
        private List<SectionGroup> _sectionGroups;
        private string _xml;
        private string _id;
        private string _name;
        private string _path;
        private bool _isCurrentlyViewed;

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

        public string ID
        {
            get
            {
                return _id;
            }
        }

        public string Xml
        {
            get
            {
                return _xml;
            }
        }

        public bool Selected
        {
            get
            {
                return _isCurrentlyViewed;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public SectionGroup(string Xml, OneNoteApplication oneNoteAPI)
        {
            _sections = new List<Section>();
            _sectionGroups = new List<SectionGroup>();
            _oneNoteXmlAPI = oneNoteAPI;
            _xml = Xml;

            XmlDocument tempXmlSectionGroup = new XmlDocument();
            tempXmlSectionGroup.LoadXml(_xml);

            XmlNamespaceManager ns = new XmlNamespaceManager(tempXmlSectionGroup.NameTable);
            ns.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2007/onenote");

            XmlNode tempSectionGroupNode = tempXmlSectionGroup.SelectSingleNode("/one:SectionGroup", ns);

            _isCurrentlyViewed = false;
            // Attributes that are absent leave their fields null; only the presence of
            // isCurrentlyViewed is tested.
            foreach (XmlAttribute tempSectionGroupAttribute in tempSectionGroupNode.Attributes)
            {
                switch (tempSectionGroupAttribute.Name)
                {
                    case "name":
                        _name = tempSectionGroupAttribute.Value;
                        break;
                    case "ID":
                        _id = tempSectionGroupAttribute.Value;
                        break;
                    case "path":
                        _path = tempSectionGroupAttribute.Value;
                        break;
                    case "isCurrentlyViewed":
                        _isCurrentlyViewed = true;
                        break;
                }
            }

            // Only direct children are read here; deeper levels come from the recursive
            // constructor call. Other element kinds are ignored.
            foreach (XmlNode tempNode in tempSectionGroupNode.ChildNodes)
            {
                if (tempNode.LocalName == "Section")
                {
                    _sections.Add(new Section(tempNode.OuterXml, _oneNoteXmlAPI));
                }
                else if(tempNode.LocalName == "SectionGroup")
                {
                    _sectionGroups.Add(new SectionGroup(tempNode.OuterXml, _oneNoteXmlAPI));
                }
            }
        }

        public bool deleteSection(ref Section sect)
        {
            // The OneNote delete runs only if the section is a direct member of this group's list,
            // matched by reference; a section inside a child group returns false.
            if (_sections.Remove(sect))
            {
                _oneNoteXmlAPI.DeleteHierarchy(sect.ID, DateTime.MinValue);
                return true;
            }
            return false;
        }

        public bool deleteSectionGroup(ref SectionGroup sectGroup)
        {
            // Same rule for groups: only a direct child group is removed from the list and deleted
            // in OneNote.
            if (_sectionGroups.Remove(sectGroup))
            {
                _oneNoteXmlAPI.DeleteHierarchy(sectGroup.ID, DateTime.MinValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Example: a group with sections A and B and child group G holding C, where C is the
        /// viewed one. A and B are tested first, then G searches its own sections and returns C.
        /// sect is left as passed when nothing matches.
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

            foreach (SectionGroup tempSectGroup in _sectionGroups)
            {
                if (tempSectGroup.getSelectedSection(ref sect) == true)
                {
                    return true;
                }
            }

            return false;
        }

        public bool getSection(ref Section sect, string Id)
        {
            // Compares IDs as exact strings, in the same depth-first order as getSelectedSection.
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
