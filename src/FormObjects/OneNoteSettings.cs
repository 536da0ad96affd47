/*
 * Keeps the accessory's output settings in static fields shared by every caller, and stores them
 * as XML in Settings.XML under a preference directory. Exactly one of the four insert modes is
 * meant to be set: each Select method, and each true mode element read from the file, clears the
 * other three. PreferenceDirectory must be assigned before ReadXmlSettings or WriteXmlSettings,
 * since both build their path from it. ReadXmlSettings loads the file and, when the file is
 * missing or fails validation, writes the current in-memory values back to it.
 */
namespace OneNote2007Output.FormObjects
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;
    using System.Text;
    using OneNote2007Output.OneNoteAPI;

    internal class OneNoteSettings
    {
        /// <summary>
        /// The leading backslash joins this name to the preference directory by plain
        /// concatenation.
        /// </summary>
        private static string _file = @"\Settings.XML";
        private static string _preferenceDirectory;
        /// <summary>
        /// Insert-at-cursor is the only mode on by default, matching the fallback used in Read.
        /// </summary>
        private static bool _InsertAtCursor = true;
        private static bool _InsertInUnfiled = false;
        private static bool _PromptForPage = false;
        private static bool _InsertInNewPage = false;
        /// <summary>
        /// AlwaysInSection is separate from the four modes. In the output code it only changes what
        /// the new-page mode does, together with SectionId.
        /// </summary>
        private static bool _AlwaysInSection = false;
        private static string _SectionName = "";
        private static string _SectionId = "";

        public static bool PromptForPage
        {
            get
            {
                return _PromptForPage;
            }
        }
        public static bool InsertInUnfiled
        {
            get
            {
                return _InsertInUnfiled;
            }
        }
        public static bool InsertAtCursor
        {
            get
            {
                return _InsertAtCursor;
            }
        }
        public static bool InsertInNewPage
        {
            get
            {
                return _InsertInNewPage;
            }
        }
        public static bool AlwaysInSection
        {
            get
            {
                return _AlwaysInSection;
            }
            set
            {
                _AlwaysInSection = value;
            }
        }
        public static string SectionName
        {
            set
            {
                _SectionName = value;
            }
            get
            {
                return _SectionName;
            }
        }
        public static string SectionId
        {
            set
            {
                _SectionId = value;
            }
            get
            {
                return _SectionId;
            }
        }
        public static string PreferenceDirectory
        {
            set
            {
                _preferenceDirectory = value;
            }
            get
            {
                return _preferenceDirectory;
            }
        }

      
        /// <summary>
        /// Read runs only when both the directory and the file exist. A false result, from a
        /// missing file, a read error or a mode count other than one, makes this method rewrite the
        /// file from the current fields.
        /// </summary>
        public static void ReadXmlSettings()
        {
            bool valid = false;
            if (Directory.Exists(_preferenceDirectory) && File.Exists(_preferenceDirectory + _file))
            {
                valid = Read();
            }
            if (!valid)
            {
                WriteXmlSettings();
            }
        }

        /// <summary>
        /// Writes every field as a child of output_config. Booleans are written as True or False
        /// through Convert.ToString, which is the exact text Read compares against. Errors while
        /// writing are shown in a message box and not rethrown; an error from creating the
        /// directory is raised outside the try.
        /// </summary>
        public static void WriteXmlSettings()
        {
            if (!Directory.Exists(_preferenceDirectory))
            {
                Directory.CreateDirectory(_preferenceDirectory + "\\");
            }
            try
            {
                XmlTextWriter writer = new XmlTextWriter(_preferenceDirectory + _file, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartElement("output_config");

                writer.WriteStartElement("PromptForPage");
                writer.WriteString(Convert.ToString(_PromptForPage));
                writer.WriteEndElement();

                writer.WriteStartElement("InsertAtCursor");
                writer.WriteString(Convert.ToString(_InsertAtCursor));
                writer.WriteEndElement();

                writer.WriteStartElement("InsertInUnfiled");
                writer.WriteString(Convert.ToString(_InsertInUnfiled));
                writer.WriteEndElement();

                writer.WriteStartElement("InsertInNewPage");
                writer.WriteString(Convert.ToString(_InsertInNewPage));
                writer.WriteEndElement();

                writer.WriteStartElement("AlwaysInSection");
                writer.WriteString(Convert.ToString(_AlwaysInSection));
                writer.WriteEndElement();

                writer.WriteStartElement("SectionName");
                writer.WriteString(_SectionName);
                writer.WriteEndElement();

                writer.WriteStartElement("SectionId");
                writer.WriteString(_SectionId);
                writer.WriteEndElement();

                writer.WriteEndElement();
                writer.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        private static bool Read()
        {
            // count tracks how many mode elements read as True. For example, InsertAtCursor True
            // plus InsertInUnfiled True gives count 2, so the fallback below turns on
            // insert-at-cursor alone, returns false, and ReadXmlSettings rewrites the file.
            ushort count = 0;
            XmlTextReader reader = null;
            try
            {
                reader = new XmlTextReader(_preferenceDirectory + _file);
                // With XmlResolver null, the reader does not resolve external resources such as a
                // DTD named in the file.
                reader.XmlResolver = null;

                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "PromptForPage":
                                // ReadInnerXml returns the element's content and moves past it.
                                // The comparison is exact and case-sensitive, so a lower-case true
                                // counts as false.
                                if (reader.ReadInnerXml() == "True")
                                {
                                    _PromptForPage = true;
                                    _InsertAtCursor = false;
                                    _InsertInUnfiled = false;
                                    _InsertInNewPage = false;
                                    count++;
                                }
                                else
                                    _PromptForPage = false;
                                break;
                            case "InsertAtCursor":
                                if (reader.ReadInnerXml() == "True")
                                {
                                    _PromptForPage = false;
                                    _InsertAtCursor = true;
                                    _InsertInUnfiled = false;
                                    _InsertInNewPage = false;
                                    count++;
                                }
                                else
                                    _InsertAtCursor = false;
                                break;
                            case "InsertInUnfiled":
                                if (reader.ReadInnerXml() == "True")
                                {
                                    _PromptForPage = false;
                                    _InsertAtCursor = false;
                                    _InsertInUnfiled = true;
                                    _InsertInNewPage = false;
                                    count++;
                                }
                                else
                                    _InsertInUnfiled = false;
                                break;
                            case "InsertInNewPage":
                                if (reader.ReadInnerXml() == "True")
                                {
                                    _PromptForPage = false;
                                    _InsertInNewPage = true;
                                    _InsertAtCursor = false;
                                    _InsertInUnfiled = false;
                                    count++;
                                }
                                else
                                    _InsertInNewPage = false;
                                break;
                            // AlwaysInSection does not count towards the mode total.
                            case "AlwaysInSection":
                                if (reader.ReadInnerXml() == "True")
                                    _AlwaysInSection = true;
                                else
                                    _AlwaysInSection = false;
                                break;
                            case "SectionName":
                                _SectionName = reader.ReadInnerXml();
                                break;
                            case "SectionId":
                                _SectionId = reader.ReadInnerXml();
                                break;
                        }
                    }
                }
                reader.Close();
            }
            catch (Exception e)
            {
                // Closed here too, so that the defaults can be written over a malformed file.
                if (reader != null)
                    reader.Close();
                // The error is shown and false is returned, so ReadXmlSettings rewrites the file
                // from whatever the fields hold at this point, including any values already read.
                MessageBox.Show(e.Message);
                return false;
            }
            // On zero or several true modes this falls back to insert-at-cursor alone.
            if (count != 1)
            {
                _InsertAtCursor = true;
                _InsertInUnfiled = false;
                _PromptForPage = false;
                _InsertInNewPage = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The Select methods change only the in-memory flags. WriteXmlSettings must be called for
        /// the choice to reach the file.
        /// </summary>
        public static void SelectInsertAtCursor()
        {
            _InsertAtCursor = true;
            _InsertInUnfiled = false;
            _PromptForPage = false;
            _InsertInNewPage = false;
        }
        public static void SelectPromptForPage()
        {
            _InsertAtCursor = false;
            _InsertInUnfiled = false;
            _PromptForPage = true;
            _InsertInNewPage = false;
        }
        public static void SelectInsertInUnfiled()
        {
            _InsertAtCursor = false;
            _InsertInUnfiled = true;
            _PromptForPage = false;
            _InsertInNewPage = false;
        }
        public static void SelectInsertInNewPage()
        {
            _InsertAtCursor = false;
            _InsertInUnfiled = false;
            _PromptForPage = false;
            _InsertInNewPage = true;
        }

    }
}
