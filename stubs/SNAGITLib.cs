// Stand-in for the screen-capture host's COM types (SNAGITLib). The host program is not rebuilt:
// these are the interfaces the plug-in implements or calls, written from its callers, beside one
// host object that holds a capture loaded from a file and a top-level window, and the
// preferences object that carries the package and preferences directories.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace SNAGITLib
{
    public enum componentInitializeType
    {
        citInitialize
    }

    public enum componentTerminateType
    {
        cttShutdown
    }

    public enum snagImageFileType
    {
        siftPNG
    }

    public interface IComponent
    {
    }

    public interface IPackageSetup
    {
        void Install();
        void Uninstall();
    }

    public interface IComponentInitialize
    {
        void InitializeComponent(object obj, IComponent component, componentInitializeType type);
    }

    public interface IComponentTerminate
    {
        void TerminateComponent(componentTerminateType termType);
    }

    public interface IOutput
    {
        void Output();
    }

    public interface IOutputMenu
    {
        string GetOutputMenuData();
        void SelectOutputMenuItem(string id);
    }

    public interface IPackageOptionsUI
    {
        void ShowPackageOptionsUI();
    }

    public interface IComponentWantsCategoryPreferences
    {
        void SetComponentCategoryPreferences(SnagItOutputPreferences prefs);
    }

    public interface IComponentCategoryPreferences
    {
        string PackageDir { get; }
        string PreferencesDir { get; }
    }

    public interface ISnagItDocument
    {
        void SaveToFile(string path, snagImageFileType fileType, object options);
    }

    public interface ISnagIt
    {
        int TopLevelHWnd { get; }
        ISnagItDocument SelectedDocument { get; }
    }

    public class SnagItOutputPreferences : IComponentCategoryPreferences
    {
        private string _packageDir;
        private string _preferencesDir;

        public SnagItOutputPreferences(string PackageDir, string PreferencesDir)
        {
            _packageDir = PackageDir;
            _preferencesDir = PreferencesDir;
        }

        public string PackageDir
        {
            get { return _packageDir; }
        }

        public string PreferencesDir
        {
            get { return _preferencesDir; }
        }
    }

    /// <summary>
    /// The current capture: an image that saves itself to a file.
    /// </summary>
    public class SnagItDocument : ISnagItDocument
    {
        private Image _image;

        public SnagItDocument(Image image)
        {
            _image = image;
        }

        public void SaveToFile(string path, snagImageFileType fileType, object options)
        {
            _image.Save(path, ImageFormat.Png);
        }
    }

    /// <summary>
    /// The host: its top-level window shows the capture that was loaded from a file.
    /// </summary>
    public class SnagItHost : ISnagIt
    {
        private Form _window;
        private SnagItDocument _document;

        public SnagItHost(string capturePath)
        {
            Image capture = Image.FromStream(new MemoryStream(File.ReadAllBytes(capturePath)));
            _document = new SnagItDocument(capture);
            _window = new Form();
            _window.Text = "Capture host - " + Path.GetFileName(capturePath);
            _window.BackgroundImage = capture;
            _window.BackgroundImageLayout = ImageLayout.None;
            _window.StartPosition = FormStartPosition.CenterScreen;
            _window.ClientSize = new Size(Math.Max(capture.Width, 480), Math.Max(capture.Height, 360));
        }

        public Form Window
        {
            get { return _window; }
        }

        public int TopLevelHWnd
        {
            get { return (int)_window.Handle; }
        }

        public ISnagItDocument SelectedDocument
        {
            get { return _document; }
        }
    }
}
