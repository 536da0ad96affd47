// Stand-in for OneNote 2007's COM API (Microsoft.Office.Interop.OneNote). OneNote is not rebuilt:
// this Application keeps all notebooks in one XML file in the OneNote 2007 schema, named by the
// ONENOTE_STORE environment variable, and carries out on it the calls that the plug-in makes.
// Without that file it fails as a machine without OneNote does.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.OneNote
{
    public enum HierarchyScope
    {
        hsPages
    }

    public enum PageInfo
    {
        piAll
    }

    public enum NewPageStyle
    {
        npsDefault
    }

    public class Application
    {
        private static readonly XNamespace one = "http://schemas.microsoft.com/office/onenote/2007/onenote";
        private string _storePath;

        public Application()
        {
            _storePath = Environment.GetEnvironmentVariable("ONENOTE_STORE");
            if (_storePath == null || !File.Exists(_storePath))
            {
                throw Fail(0x80040154, "Retrieving the COM class factory for OneNote failed: Class not registered.");
            }
        }

        /// <summary>
        /// The whole tree, pages with their attributes but without their content.
        /// </summary>
        public void GetHierarchy(string bstrStartNodeID, HierarchyScope hsScope, out string pbstrHierarchyXmlOut)
        {
            // The start node and the scope are ignored, and the whole store is always returned
            // from its root, whereas OneNote starts at the given node ("" meaning the root) and
            // stops at the given scope.
            XDocument store = XDocument.Load(_storePath);
            foreach (XElement page in store.Descendants(one + "Page"))
            {
                page.RemoveNodes();
            }
            pbstrHierarchyXmlOut = store.Root.ToString();
        }

        public void GetPageContent(string bstrPageID, out string pbstrPageXmlOut, PageInfo pageInfoToExport)
        {
            pbstrPageXmlOut = FindPage(XDocument.Load(_storePath), bstrPageID).ToString();
        }

        public void UpdatePageContent(string bstrPageChangesXmlIn, DateTime dateExpectedLastModified)
        {
            // The expected last-modified date is ignored, so this stub applies the update even if
            // the page changed in between, whereas OneNote refuses it when the date does not
            // match.
            XDocument store = XDocument.Load(_storePath);
            XElement changes = XElement.Parse(bstrPageChangesXmlIn);
            Update(FindPage(store, (string)changes.Attribute("ID")), changes);
            store.Save(_storePath);
        }

        /// <summary>
        /// Each page of the given tree that exists takes its name and, when it holds any, its content.
        /// </summary>
        public void UpdateHierarchy(string bstrChangesXmlIn)
        {
            XDocument store = XDocument.Load(_storePath);
            foreach (XElement changes in XElement.Parse(bstrChangesXmlIn).DescendantsAndSelf(one + "Page"))
            {
                XElement page = store.Descendants(one + "Page").FirstOrDefault(p => (string)p.Attribute("ID") == (string)changes.Attribute("ID"));
                if (page != null)
                {
                    Update(page, changes);
                }
            }
            store.Save(_storePath);
        }

        public void CreateNewPage(string bstrSectionID, out string pbstrPageID, NewPageStyle npsNewPageStyle)
        {
            XDocument store = XDocument.Load(_storePath);
            XElement section = store.Descendants(one + "Section").FirstOrDefault(s => (string)s.Attribute("ID") == bstrSectionID);
            if (section == null)
            {
                throw Fail(0x80042004, "The section does not exist.");
            }
            pbstrPageID = NewId();
            section.Add(new XElement(one + "Page", new XAttribute("ID", pbstrPageID), new XAttribute("name", "")));
            store.Save(_storePath);
        }

        /// <summary>
        /// The page becomes the one viewed: it, its section and its notebook are marked, nothing else.
        /// </summary>
        public void NavigateTo(string bstrHierarchyObjectID, string bstrObjectID, bool fNewWindow)
        {
            // The new-window flag is ignored here; OneNote opens the object in a new window when
            // it is true.
            XDocument store = XDocument.Load(_storePath);
            XElement page = FindPage(store, bstrHierarchyObjectID);
            if (!String.IsNullOrEmpty(bstrObjectID) && !page.Descendants().Any(e => (string)e.Attribute("objectID") == bstrObjectID))
            {
                throw Fail(0x80042014, "The object does not exist.");
            }
            store.Descendants().Attributes("isCurrentlyViewed").Remove();
            foreach (XElement viewed in page.AncestorsAndSelf().Where(e => e.Name == one + "Page" || e.Name == one + "Section" || e.Name == one + "Notebook"))
            {
                viewed.SetAttributeValue("isCurrentlyViewed", "true");
            }
            store.Save(_storePath);
        }

        public void DeleteHierarchy(string bstrObjectID, DateTime dateExpectedLastModified)
        {
            XDocument store = XDocument.Load(_storePath);
            XElement removed = store.Descendants().FirstOrDefault(e => (e.Name == one + "Page" || e.Name == one + "Section" || e.Name == one + "SectionGroup")
                && (string)e.Attribute("ID") == bstrObjectID);
            if (removed == null)
            {
                throw Fail(0x80042014, "The object does not exist.");
            }
            removed.Remove();
            store.Save(_storePath);
        }

        private static XElement FindPage(XDocument store, string id)
        {
            XElement page = store.Descendants(one + "Page").FirstOrDefault(p => (string)p.Attribute("ID") == id);
            if (page == null)
            {
                throw Fail(0x80042005, "The page does not exist.");
            }
            return page;
        }

        private static void Update(XElement page, XElement changes)
        {
            if (changes.Attribute("name") != null)
            {
                page.SetAttributeValue("name", (string)changes.Attribute("name"));
            }
            if (!changes.HasElements)
            {
                return;
            }
            page.ReplaceNodes(changes.Elements());

            // Images are stored as data with a size, and those on the page itself with a position, as
            // OneNote keeps them.
            foreach (XElement image in page.Descendants(one + "Image"))
            {
                XElement file = image.Element(one + "File");
                if (file != null)
                {
                    string path = (string)file.Attribute("path");
                    if (!File.Exists(path))
                    {
                        throw Fail(0x80042006, "The file does not exist.");
                    }
                    file.ReplaceWith(new XElement(one + "Data", Convert.ToBase64String(File.ReadAllBytes(path))));
                }
                if (image.Element(one + "Size") == null)
                {
                    using (Image picture = Image.FromStream(new MemoryStream(Convert.FromBase64String((string)image.Element(one + "Data")))))
                    {
                        image.AddFirst(new XElement(one + "Size", new XAttribute("width", picture.Width), new XAttribute("height", picture.Height)));
                    }
                }
                if (image.Element(one + "Position") == null && image.Parent == page)
                {
                    image.AddFirst(new XElement(one + "Position", new XAttribute("x", 36), new XAttribute("y", 86)));
                }
            }
            foreach (XElement element in page.Descendants().Where(e => e.Name == one + "Outline" || e.Name == one + "OE" || e.Name == one + "Image"))
            {
                if (element.Attribute("objectID") == null)
                {
                    element.SetAttributeValue("objectID", NewId());
                }
            }
        }

        private static string NewId()
        {
            return "{" + Guid.NewGuid().ToString().ToUpper() + "}{1}{B0}";
        }

        private static COMException Fail(uint hresult, string message)
        {
            return new COMException(message + " Exception from HRESULT: 0x" + hresult.ToString("X8"), unchecked((int)hresult));
        }
    }
}
