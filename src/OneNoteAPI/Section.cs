/*
 * Represents one section from the OneNote hierarchy XML and the pages it lists. The constructor
 * reads the Section element's attributes and builds a Page for each direct Page child, passing on
 * the same interop object. The page list is filled only then and does not follow later changes in
 * OneNote. Deleting a page removes it from both the list and OneNote, and addImageOnNewPage
 * creates a titled page holding an image and opens it.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Microsoft.Office.Interop.OneNote;
using System.Xml;
using OneNoteApplication = Microsoft.Office.Interop.OneNote.Application;

namespace OneNote2007Output.OneNoteAPI
{
    public class Section
    {
        private OneNoteApplication _oneNoteXmlAPI;
        /// <summary>
        /// Filled once by the constructor; a page created by addImageOnNewPage is not added to it.
        /// </summary>
        private List<Page> _pages; 
        /// <summary>
        /// XML from construction; addImageOnNewPage builds its update on this copy, so the update
        /// reflects the section as it was then.
        /// </summary>
        private string _xml;
        private string _id;
        private string _name;
        private string _path;
        private bool _isCurrentlyViewed;
        private string _color;
        private string _allPagesAvail;
        private string _locked;
        private string _readOnly;
        private string _encrypted;

        public List<Page> Pages
        {
            get
            {
                return _pages;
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

        public Section()
        {
        }

        public Section(string Xml, OneNoteApplication oneNoteAPI)
        {
            _pages = new List<Page>();
            _oneNoteXmlAPI = oneNoteAPI;
            _xml = Xml;

            XmlDocument tempXmlSection = new XmlDocument();
            tempXmlSection.LoadXml(_xml);

            XmlNamespaceManager ns = new XmlNamespaceManager(tempXmlSection.NameTable);
            ns.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2007/onenote");

            XmlNode tempSectionNode = tempXmlSection.SelectSingleNode("/one:Section", ns);

            _isCurrentlyViewed = false;
            // Attributes that are absent leave their fields null; only the presence of
            // isCurrentlyViewed is tested.
            foreach (XmlAttribute tempSectionAttribute in tempSectionNode.Attributes)
            {
                switch (tempSectionAttribute.Name)
                {
                    case "name":
                        _name = tempSectionAttribute.Value;
                        break;
                    case "ID":
                        _id = tempSectionAttribute.Value;
                        break;
                    case "path":
                        _path = tempSectionAttribute.Value;
                        break;
                    case "color":
                        _color = tempSectionAttribute.Value;
                        break;
                    case "areAllPagesAvailable":
                        _allPagesAvail = tempSectionAttribute.Value;
                        break;
                    case "readOnly":
                        _readOnly = tempSectionAttribute.Value;
                        break;
                    case "locked":
                        _locked = tempSectionAttribute.Value;
                        break;
                    case "encrypted":
                        _encrypted = tempSectionAttribute.Value;
                        break;
                    case "isCurrentlyViewed":
                        _isCurrentlyViewed = true;
                        break;
                }
            }

            // Only direct Page children of the Section root are taken.
            XmlNodeList tempNodeList = tempXmlSection.SelectNodes("/one:Section/one:Page", ns);

            foreach (XmlNode tempNode in tempNodeList)
            {
                if (tempNode.LocalName == "Page")
                {
                    _pages.Add(new Page(tempNode.OuterXml, _oneNoteXmlAPI));
                }
            }
        }

        public bool deletePage(ref Page page)
        {
            // The OneNote delete runs only if the page was in this list, matched by reference
            // since Page defines no Equals. A page from another section returns false and nothing
            // is deleted; page itself is never reassigned.
            if (_pages.Remove(page))
            {
                _oneNoteXmlAPI.DeleteHierarchy(page.ID, DateTime.MinValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first page flagged as viewed when it was constructed; on false, page is left
        /// as passed.
        /// </summary>
        public bool getSelectedPage(ref Page page)
        {
            foreach (Page tempPage in _pages)
            {
                if (tempPage.Selected == true)
                {
                    page = tempPage;
                    return true;
                }
            }

            return false;
        }

        public bool addImageOnNewPage(string PageName, string FileLocation)
        {
            string pageId;
            // CreateNewPage runs outside the try, so its failures throw rather than return false;
            // the pageId it returns ties the XML below to the new page.
            _oneNoteXmlAPI.CreateNewPage(_id, out pageId, NewPageStyle.npsDefault);

            XmlDocument tempXmlPage = new XmlDocument();
            tempXmlPage.LoadXml(_xml);

            XmlNamespaceManager ns = new XmlNamespaceManager(tempXmlPage.NameTable);
            ns.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2007/onenote");

            String newPage = "";

            
            // Name and path are escaped for use in attributes, while the title text goes into a
            // CDATA section unescaped.
            newPage = newPage + "<one:Page name=\"" + SecurityElement.Escape(PageName) + "\" ID=\"" + pageId + "\">";
            newPage = newPage + "<one:Title>" + 
                                   "<one:OE>" +
                                        "<one:T><![CDATA["+ PageName +"]]></one:T>" +
                                   "</one:OE>" +    
                               "</one:Title>";

            newPage = newPage + "<one:Image><one:File path=\"" + SecurityElement.Escape(FileLocation) + "\" />";
            newPage = newPage + "</one:Image></one:Page>";

            // With XML that begins at the Section element, ChildNodes[0] is that element, so the
            // new page is appended after the pages it already lists before the whole section is
            // sent to UpdateHierarchy.
            tempXmlPage.ChildNodes[0].InnerXml = tempXmlPage.ChildNodes[0].InnerXml + newPage;

            try
            {
                _oneNoteXmlAPI.UpdateHierarchy(tempXmlPage.OuterXml);
                string pageContentXml;
                // The page is read again to get the objectID OneNote gave the image, which
                // NavigateTo then brings into view; any failure in these steps returns false.
                _oneNoteXmlAPI.GetPageContent(pageId, out pageContentXml, PageInfo.piAll);

                tempXmlPage.LoadXml(pageContentXml);
                XmlElement tempElement =
                    (XmlElement)tempXmlPage.SelectSingleNode("//one:Image",ns);

                _oneNoteXmlAPI.NavigateTo(pageId, tempElement.GetAttribute("objectID"), false);
            }
            catch (System.Exception)
            {
                return false;
            }
            return true;
        }
    }
}
