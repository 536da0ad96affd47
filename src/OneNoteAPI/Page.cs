/*
 * Wraps one page of the OneNote 2007 hierarchy and inserts images into it through the OneNote
 * interop API. The constructor reads the page's name, ID and viewed flag from a Page element. Each
 * insert method then fetches the page's current content by that ID, edits the XML and writes it
 * back with UpdatePageContent. The end and location inserts then fetch the content again to find
 * the objectID OneNote gave the new image, and navigate to it. addPictureAtCursor picks between
 * those two inserts and its own OE-splitting insert, based on the element marked selected. The
 * insert methods never use the XML kept from construction; they always fetch it fresh.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security;
using Microsoft.Office.Interop.OneNote;
using System.Xml;
using OneNoteApplication = Microsoft.Office.Interop.OneNote.Application;

namespace OneNote2007Output.OneNoteAPI
{
    public class Page
    {
        /// <summary>
        /// Set by the two-argument constructor and used for every read, update and navigation; the
        /// parameterless constructor leaves it null.
        /// </summary>
        private OneNoteApplication _oneNoteXmlAPI;
        /// <summary>
        /// Hierarchy XML as passed in at construction, not page content; it is never refreshed.
        /// </summary>
        private string _xml;
        private string _id;
        private string _name;
        private bool _isCurrentlyViewed;

        public string ID
        {
            get
            {
                return _id;
            }
        }

        public string Xml
        {
            get { 
                return _xml;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Returns the same field as ID.
        /// </summary>
        public string Id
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

        /// <summary>
        /// Leaves every field null, including the interop object, so the insert methods need the
        /// two-argument constructor.
        /// </summary>
        public Page()
        {
        }

        public Page(string Xml, OneNoteApplication oneNoteAPI)
        {
            _oneNoteXmlAPI = oneNoteAPI;
            _xml = Xml;

            XmlDocument tempXmlPage = new XmlDocument();
            tempXmlPage.LoadXml(_xml);

            XmlNamespaceManager ns = new XmlNamespaceManager(tempXmlPage.NameTable);
            ns.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2007/onenote");

            // SelectSingleNode returns null unless the root is a Page element in the 2007
            // namespace.
            XmlNode tempPageNode = tempXmlPage.SelectSingleNode("/one:Page", ns);
  
            _isCurrentlyViewed = false;
            // Only the presence of isCurrentlyViewed is tested, so any value marks the page
            // viewed; attributes that are absent leave name and ID null.
            foreach (XmlAttribute tempPageAttribute in tempPageNode.Attributes)
            {
                switch (tempPageAttribute.Name)
                {
                    case "name":
                        _name = tempPageAttribute.Value;
                        break;
                    case "ID":
                        _id = tempPageAttribute.Value;
                        break;
                    case "isCurrentlyViewed":
                        _isCurrentlyViewed = true;
                        break;
                }
            }
        }

        public bool addPictureAtEnd(string FileLocation)
        {
            // Delegates with a newly constructed ImageSize, so the Size element is written only if
            // that value reports Valid.
            return addPictureAtEnd(FileLocation, new ImageSize());
        }

        public bool addPictureAtEnd(string FileLocation, ImageSize size)
        {
            try
            {
                string tempXml;
                // Content is fetched by ID rather than taken from _xml, so the edit starts from
                // the page as OneNote holds it now.
                _oneNoteXmlAPI.GetPageContent(_id, out tempXml, PageInfo.piAll);

                XmlDocument tempXmlPage = new XmlDocument();
                tempXmlPage.LoadXml(tempXml);

                XmlNamespaceManager ns = new XmlNamespaceManager(tempXmlPage.NameTable);
                ns.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2007/onenote");

                XmlNode tempNewPage = tempXmlPage.SelectSingleNode("/one:Page", ns);

                // Escape turns quotes, ampersands and angle brackets in the path into entities so
                // the path stays a valid attribute value.
                string newContent = "<one:Image><one:File path=\"" + SecurityElement.Escape(FileLocation) + "\" />";

                if (size.Valid)
                {
                    newContent = newContent + "<one:Size width=\"" + size.Width + "\" height=\"" + size.Height + "\" />";
                }

                newContent = newContent + "</one:Image>";

                // Setting InnerXml reparses the whole page body with the new Image last; the one
                // prefix in the added text resolves against the namespaces in scope at the Page
                // element.
                tempNewPage.InnerXml = tempNewPage.InnerXml + newContent;

                _oneNoteXmlAPI.UpdatePageContent(tempNewPage.OuterXml, DateTime.MinValue);

                // The page is read again because the new image's objectID exists only after
                // OneNote has stored it; the last Image in document order is taken as the one just
                // appended.
                _oneNoteXmlAPI.GetPageContent(_id, out tempXml, PageInfo.piAll);
                tempXmlPage.LoadXml(tempXml);

                string xPath = "//one:Image";

                XmlNodeList tempNodeList = tempXmlPage.SelectNodes(xPath, ns);

                _oneNoteXmlAPI.NavigateTo(_id,
                    ((XmlElement)tempNodeList[tempNodeList.Count - 1]).GetAttribute("objectID"), false);
            }
            catch (System.Exception Ex)
            {
                // A failure whose message ends in 80042014 still counts as success after
                // navigating to the page itself; any other exception returns false.
                if (Ex.Message.Substring(Ex.Message.Length - 8).ToLower() == "80042014")
                {
                    _oneNoteXmlAPI.NavigateTo(_id, "", false); // Naviage to this is sufficent
                    return true;
                }
                return false;
            }
            return true;
        }

        public bool addPictureAtCursor(string FileLocation)
        {
            // Returns false when the page was not marked viewed at construction, since the
            // selection markers are read from the viewed page.
            if (_isCurrentlyViewed == false)
            {
                return false;
            }

            string tempXml;
            _oneNoteXmlAPI.GetPageContent(_id, out tempXml, PageInfo.piAll);

            XmlDocument tempXmlPage = new XmlDocument();
            tempXmlPage.LoadXml(tempXml);

            XmlNamespaceManager ns = new XmlNamespaceManager(tempXmlPage.NameTable);
            ns.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2007/onenote");
            
            string xPath = "//*[@selected=\"all\"]"; // Selected OE area is set to 'all', partially selected OE areas are set to 'partial'
                                                     // When simple cursor is set is selected=none :?

            XmlNodeList tempNodeList = tempXmlPage.SelectNodes(xPath, ns);
            if (tempNodeList[0].ParentNode.ParentNode.LocalName == "Title") // User is editing Title of current page                                                            
            {
                return addPictureAtEnd(FileLocation);
                }

            if (tempNodeList[0].LocalName != "T") // It's a Outline Element of normal OneNote/Word text
            {
                // Uses the first Position child of the selected element and places the image at
                // its x and y through addPictureAtLocation; with no Position child, control falls
                // to the final block below.
                for (int i = 0; i < tempNodeList[0].ChildNodes.Count; i++)
                {
                    if (tempNodeList[0].ChildNodes[i].LocalName == "Position")
                    {
                        return addPictureAtLocation(FileLocation,
                            float.Parse(tempNodeList[0].ChildNodes[i].Attributes["x"].Value, CultureInfo.InvariantCulture),
                            float.Parse(tempNodeList[0].ChildNodes[i].Attributes["y"].Value, CultureInfo.InvariantCulture));
                    }
                }
            }
            else if(tempNodeList[0].LocalName =="T") // It's a text element
            {
                // The bitmap is opened only to read its pixel size and its width-to-height ratio,
                // used when the height is cut back; for example, 400 by 200 gives 2. It is
                // disposed before the XML work.
                Bitmap tempBitmap = new Bitmap(FileLocation);

                int x = 0;
                int y = 0;
                int oldcx = 0;
                int oldcy = 0;
                int imgcx = tempBitmap.Width;
                int imgcy = tempBitmap.Height;
                double ratio = (double)imgcx / imgcy;
                tempBitmap.Dispose();
                XmlNodeList tempNodePosition = tempXmlPage.SelectNodes("//one:Position[../one:Size]", ns);
                XmlNodeList tempNodeSize = tempXmlPage.SelectNodes("//one:Size[../one:Position]", ns);
                // The last Outline marked partial is taken as the one holding the cursor. Its
                // Position gives the image origin and its Size the outline's old extent, both
                // truncated to whole numbers.
                XmlNodeList tempNodeStandardOE = tempXmlPage.SelectNodes("//one:Outline[@selected=\"partial\"]", ns);

                foreach (XmlNode node in tempNodeStandardOE[tempNodeStandardOE.Count - 1].ChildNodes)
                {
                    if (node.LocalName == "Position")
                    {
                        x = (int)Convert.ToDouble(((XmlElement)node).GetAttribute("x"), CultureInfo.InvariantCulture);
                        y = (int)Convert.ToDouble(((XmlElement)node).GetAttribute("y"), CultureInfo.InvariantCulture);

                    }
                    if (node.LocalName == "Size")
                    {
                        oldcx = (int)Convert.ToDouble(((XmlElement)node).GetAttribute("width"), CultureInfo.InvariantCulture);
                        oldcy = (int)Convert.ToDouble(((XmlElement)node).GetAttribute("height"), CultureInfo.InvariantCulture);
                    }

                }
                // Clips the width so the image ends by x = 640; for example, x = 500 with a
                // 300-wide image gives 140. The height is not rescaled here.
                if (x + imgcx > 640)
                {
                    imgcx = 640 - x;               
                }
                // Positions and Sizes are paired by index; only elements holding both are taken, so
                // an image in an outline, which has a Size but no Position, does not shift the pairs.
                for(int i = 0; i<tempNodePosition.Count ; i++)
                {
                    int tempx = (int) Convert.ToDouble(((XmlElement)tempNodePosition[i]).GetAttribute("x"), CultureInfo.InvariantCulture);
                    int tempy = (int) Convert.ToDouble(((XmlElement)tempNodePosition[i]).GetAttribute("y"), CultureInfo.InvariantCulture);
                    int tempcy = (int)Convert.ToDouble(((XmlElement)tempNodeSize[i]).GetAttribute("height"), CultureInfo.InvariantCulture);
                    int tempcx = (int)Convert.ToDouble(((XmlElement)tempNodeSize[i]).GetAttribute("width"), CultureInfo.InvariantCulture);

                    // An element is cut against when the image reaches past its top-left corner
                    // and it starts right of or below the origin. The cut is on the axis with the
                    // smaller overlap. Example: origin (0,0), image 200×100, element at (150,20)
                    // sized 100×50. The overlaps are 50 across and 80 down, so the width becomes
                    // 150 and the height stays 100. An element starting at the same x is never cut
                    // against.
                    if (x + imgcx > tempx && y + imgcy > tempy)
                    {
                        if (x < tempx || y < tempy)
                        {
                            if ( tempx != x && tempx + tempcx > x && y <tempy + tempcy )
                            {
                                if (x + imgcx - tempx < y + imgcy - tempy)
                                {
                                    imgcx = tempx - x;
                                }
                                else
                                {
                                    imgcy = tempy - y;
                                    imgcx = (int)(imgcy * ratio);
                                }
                            }
                        }
                    }
                }
                // Cuts can give zero or a negative value when the element starts left of or above
                // the origin, so both sides are raised to at least 1.
                if (imgcy < 1)
                    imgcy = 1;
                if (imgcx < 1)
                    imgcx = 1;

                // The outline's Size is overwritten with the computed image size only when it is
                // no larger than 75 by 15, or has no Size and so leaves both values 0. The
                // computed size is used only here; the inserted Image element carries no Size.
                if (oldcx <= 75 && oldcy <= 15)
                {
                    foreach (XmlNode node in tempNodeStandardOE[tempNodeStandardOE.Count - 1].ChildNodes)
                    {
                        if (node.LocalName == "Size")
                        {
                            node.Attributes["width"].Value = imgcx.ToString();
                            node.Attributes["height"].Value = imgcy.ToString();
                        }
                    }
                }
                //The Forced Break to a new Layout Is 'Filthy', however input is always
                //illegal as if OE can't fit on the Y axis OneNote will wrap it automatically. If OE
                //can fit next to another OE on the Y-Axis it will wont wrap it automatically
                {
                    string tempInsert;

                    {                
                        // The inserted text closes the OE holding the cursor, adds an OE holding
                        // only the image, and opens a new OE that the original closing tag will
                        // end.
                        tempInsert = "</one:OE>"; //break out of OE
                        tempInsert = tempInsert + "<one:OE><one:Image><one:File path=\"" + SecurityElement.Escape(FileLocation) + "\" /></one:Image>";
                        tempInsert = tempInsert + "</one:OE><one:OE>";
                    }
                    {   
                        string parentXml;
                        {//BEGIN - Replace OE Element
                            parentXml = tempNodeList[0].ParentNode.ParentNode.InnerXml;
                        }


                        {//BEGIN - Replace Parent OE element

                            // Serialized alone, each child of the OE carries the one namespace
                            // declaration, while inside parentXml only the OE tag does, so the
                            // declaration is stripped for the text to be found.
                            string OEChildrenXml = tempNodeList[0].ParentNode.InnerXml;
                            OEChildrenXml = OEChildrenXml.Replace(" xmlns:one=\"http://schemas.microsoft.com/office/onenote/2007/onenote\"", "");
                            string newOEChildrenXml;
                            newOEChildrenXml = OEChildrenXml + tempInsert;

                            // Appending tempInsert to the OE's inner text splits it into the
                            // original OE, an image OE and an empty OE.
                            parentXml = parentXml.Replace(OEChildrenXml, newOEChildrenXml);
                            // Assigning InnerXml reparses the edited text and replaces all
                            // children of the selection's grandparent.
                            tempNodeList[0].ParentNode.ParentNode.InnerXml = parentXml;
                        }//END - Replace Parent OE element

                        _oneNoteXmlAPI.UpdatePageContent(tempXmlPage.OuterXml, DateTime.MinValue); //NB XML is *not* the Page element's contents, but has Page Element first

                        return true;
                    }
                }//END if text Outline    

            }//Text Element

            {
                //Insert in at least put it next to the selected element                    
                string newOpen = "<one:OE><one:Image><one:File path=\"" + SecurityElement.Escape(FileLocation) + "\" /></one:Image>";
                newOpen = newOpen + "</one:OE>";

                // Reached only when the selected element is not T and has no Position child. The
                // image goes in a new OE appended to the selected element's parent when that
                // parent is an OEChildren; any other parent returns false with the page unchanged.
                XmlNode editElement = tempNodeList[0].ParentNode;
                if (editElement.LocalName == "OEChildren")
                {
                    editElement.InnerXml = editElement.InnerXml + newOpen;
                    _oneNoteXmlAPI.UpdatePageContent(tempXmlPage.OuterXml, DateTime.MinValue);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool addPictureAtLocation(string FileLocation, float x, float y)
        {
            return addPictureAtLocation(FileLocation, x, y, new ImageSize());
        }

        /// <summary>
        /// Follows the same fetch, append, update, refetch and navigate steps as addPictureAtEnd,
        /// but the Image carries a Position. No exception is caught here, so interop or XML
        /// failures reach the caller instead of returning false.
        /// </summary>
        public bool addPictureAtLocation(string FileLocation, float x, float y, ImageSize size)
        {
            string tempXml;
            _oneNoteXmlAPI.GetPageContent(_id, out tempXml, PageInfo.piAll);

            XmlDocument tempXmlPage = new XmlDocument();
            tempXmlPage.LoadXml(tempXml);

            XmlNamespaceManager ns = new XmlNamespaceManager(tempXmlPage.NameTable);
            ns.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2007/onenote");

            XmlNode tempNewPage = tempXmlPage.SelectSingleNode("/one:Page", ns);

            // x and y are written in the invariant culture, with a dot, as the page XML holds them.
            string newContent = "<one:Image><one:Position x=\"" + x.ToString(CultureInfo.InvariantCulture) + "\" y=\"" + y.ToString(CultureInfo.InvariantCulture) + "\" />";
            newContent = newContent + "<one:File path=\"" + SecurityElement.Escape(FileLocation) + "\" />";

            if (size.Valid)
            {
                newContent = newContent + "<one:Size width=\"" + size.Width + "\" height=\"" + size.Height + "\" />";
            }

            newContent = newContent + "</one:Image>";

            tempNewPage.InnerXml = tempNewPage.InnerXml + newContent;

            _oneNoteXmlAPI.UpdatePageContent(tempNewPage.OuterXml, DateTime.MinValue);

            _oneNoteXmlAPI.GetPageContent(_id, out tempXml, PageInfo.piAll);
            tempXmlPage.LoadXml(tempXml);

            string xPath = "//one:Image";

            XmlNodeList tempNodeList = tempXmlPage.SelectNodes(xPath, ns);

            _oneNoteXmlAPI.NavigateTo(_id,
                ((XmlElement)tempNodeList[tempNodeList.Count - 1]).GetAttribute("objectID"), false);

            return true;
        }
    }
}
