namespace OneNote2007Output
{
    using System;
    using System.IO;
    using SNAGITLib;

    public partial class COneNote2007Output
    {
        // The last capture file saved, which the catch in SelectOutputMenuItem deletes.
        private string m_capturePath = null;

        /// <summary>
        /// Saves the host's current capture to a new temporary PNG file and returns its path; the
        /// caller deletes the file after the insert.
        /// </summary>
        private string SaveScreenCapture()
        {
            string ImagePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".png");
            m_pSnagIt.SelectedDocument.SaveToFile(ImagePath, snagImageFileType.siftPNG, null);
            m_capturePath = ImagePath;
            return ImagePath;
        }
    }
}
