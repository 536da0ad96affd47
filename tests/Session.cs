/*
 * Builds a disposable harness around the plug-in. The constructor gives each session its own temp
 * folder holding a copy of Notebooks.xml, a red 40 by 30 PNG as the capture, and a settings file,
 * then initializes the plug-in against a SnagItHost. Send runs a plug-in call while a Windows
 * Forms timer answers dialogs from the Steps queue and records the rest in Seen. The static
 * helpers find controls to click, check, type into or pick from inside those steps. Tests run one
 * at a time because they share the process environment variable, Application.OpenForms and the
 * thread culture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using CommonUtilAssembly;
using OneNote2007Output;
using SNAGITLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The plug-in joined as the example host joins it, on a fresh copy of the sample notebooks. While
/// a call runs, a timer plays the queued steps on the dialog in front, as a user would, and notes
/// and closes every message box, every dialog left without a step, and the toaster.
/// </summary>
class Session : IDisposable
{
    /// <summary>
    /// OneNote 2007 XML namespace, imported statically by the tests to build element names.
    /// </summary>
    public static readonly XNamespace one = "http://schemas.microsoft.com/office/onenote/2007/onenote";
    /// <summary>
    /// A new GUID per session keeps each session's folder apart; Dispose deletes it recursively.
    /// </summary>
    public readonly string Dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    public readonly List<string> Seen = new List<string>();
    /// <summary>
    /// Actions played in order on the front dialog, one for each dialog that Drive does not close
    /// itself.
    /// </summary>
    public readonly Queue<Action<Form>> Steps = new Queue<Action<Form>>();
    public readonly COneNote2007Output Output = new COneNote2007Output();
    private SnagItHost _host;
    /// <summary>
    /// True from posting a step until it starts, so later ticks do not dequeue a second step for
    /// the same dialog.
    /// </summary>
    private bool _stepPosted;

    public Session()
    {
        Directory.CreateDirectory(Dir);
        // Every session starts from the sample beside the built tests, so one test's edits never
        // reach another.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Notebooks.xml"), Store);
        // The variable is process-wide, which is one reason the tests cannot run in parallel.
        Environment.SetEnvironmentVariable("ONENOTE_STORE", Store);
        string capture = Path.Combine(Dir, "capture.png");
        // The size and colour must match what HoldsCapture checks.
        using (Bitmap picture = new Bitmap(40, 30))
        {
            using (Graphics graphics = Graphics.FromImage(picture))
            {
                graphics.Clear(Color.Red);
            }
            picture.Save(capture, ImageFormat.Png);
        }
        _host = new SnagItHost(capture);
        // Initialization comes before the preferences, which name the plug-in folder and this
        // session's prefs folder.
        Output.InitializeComponent(_host, null, componentInitializeType.citInitialize);
        // The folder of the built plug-in, not the test runner's shadow copy of it.
        Output.SetComponentCategoryPreferences(new SnagItOutputPreferences(AppDomain.CurrentDomain.BaseDirectory, Path.Combine(Dir, "prefs")));
        // Default for every test: only InsertAtCursor True, with an empty section name and id.
        WriteSettings("", "", "InsertAtCursor");
    }

    public string Store
    {
        get { return Path.Combine(Dir, "Notebooks.xml"); }
    }

    public string SettingsFile
    {
        get { return Path.Combine(Dir, "prefs", "Settings.XML"); }
    }

    public XDocument Notebooks
    {
        // Reloaded from disk on each access; edits to the returned document count only once saved
        // to Store.
        get { return XDocument.Load(Store); }
    }

    public XElement Named(string element, string name)
    {
        return Notebooks.Descendants(one + element).Single(e => (string)e.Attribute("name") == name);
    }

    public XElement Settings
    {
        get { return XElement.Load(SettingsFile); }
    }

    /// <summary>
    /// Settings.XML with the given elements True and the others False.
    /// </summary>
    public void WriteSettings(string sectionName, string sectionId, params string[] trueElements)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
        new XElement("output_config",
            new[] { "PromptForPage", "InsertAtCursor", "InsertInUnfiled", "InsertInNewPage", "AlwaysInSection" }
                .Select(name => new XElement(name, trueElements.Contains(name) ? "True" : "False")),
            new XElement("SectionName", sectionName),
            new XElement("SectionId", sectionId)).Save(SettingsFile);
    }

    public void Send(Action<COneNote2007Output> call)
    {
        // A Windows Forms timer ticks on this thread, so Drive runs only while the call pumps
        // messages, as a modal dialog does; disposing the timer when the call returns stops
        // further ticks.
        using (Timer timer = new Timer())
        {
            timer.Interval = 50;
            timer.Tick += delegate { Drive(); };
            timer.Start();
            call(Output);
        }
        // Drive leaves toasters open so they can be read here. The list is copied first because
        // closing a form changes OpenForms.
        foreach (Toaster toaster in Application.OpenForms.OfType<Toaster>().ToList())
        {
            Seen.Add(toaster.Text + " " + toaster.Controls.OfType<Label>().Last().Text);
            toaster.Close();
        }
    }

    private void Drive()
    {
        // The last visible open form is taken as the dialog in front.
        Form front = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
        if (_stepPosted || front == null || front is Toaster)
        {
            return;
        }
        // Message boxes are always recorded and closed, even with steps queued, so steps act only
        // on other dialogs.
        if (Steps.Count == 0 || front.GetType().Name == "MessageBoxForm")
        {
            Seen.Add(front.Text);
            front.Close();
        }
        else
        {
            // Posted rather than run here, so that a dialog the step opens still gets ticks.
            Action<Form> step = Steps.Dequeue();
            _stepPosted = true;
            front.BeginInvoke((MethodInvoker)delegate { _stepPosted = false; step(front); });
        }
    }

    public static IEnumerable<Control> All(Control parent)
    {
        // Depth-first across every nesting level, each parent before its children.
        return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }

    public static Control Find(Form form, string text)
    {
        // Takes the first control whose text matches exactly; First throws if none does.
        return All(form).First(c => c.Text == text);
    }

    public static void Click(Form form, string text)
    {
        ((Button)Find(form, text)).PerformClick();
    }

    public static void Check(Form form, string text)
    {
        Control box = Find(form, text);
        // A control that is neither a RadioButton nor a CheckBox throws on the cast.
        if (box is RadioButton)
        {
            ((RadioButton)box).Checked = true;
        }
        else
        {
            ((CheckBox)box).Checked = true;
        }
    }

    public static void Type(Form form, string text)
    {
        // Fills the first TextBox in depth-first order; text is the value to enter, not a label to
        // match.
        All(form).OfType<TextBox>().First().Text = text;
    }

    public static void Pick(Form form, string text)
    {
        TreeView tree = All(form).OfType<TreeView>().First();
        // Searches every level of the tree, not only the roots, and takes the first node with that
        // text.
        tree.SelectedNode = Nodes(tree.Nodes).First(n => n.Text == text);
    }

    private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
    {
        return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));
    }

    /// <summary>
    /// Whether the image element holds the session's capture: 40 by 30 and red.
    /// </summary>
    public static bool HoldsCapture(XElement image)
    {
        // A missing image, or one without a Data child, counts as not holding the capture.
        XElement data = image == null ? null : image.Element(one + "Data");
        if (data == null)
        {
            return false;
        }
        using (Bitmap picture = new Bitmap(new MemoryStream(Convert.FromBase64String(data.Value))))
        {
            // Checks the exact 40 by 30 size and the colour of the centre pixel only.
            return picture.Width == 40 && picture.Height == 30 && picture.GetPixel(20, 15).ToArgb() == Color.Red.ToArgb();
        }
    }

    public void Dispose()
    {
        // Disposes the host's window, then removes the session folder along with its notebooks
        // copy, capture and prefs.
        _host.Window.Dispose();
        Directory.Delete(Dir, true);
    }
}
