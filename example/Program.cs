// An example host: it does the capture host's part for the plug-in and no more.
// Usage: ExampleHost.exe capture.png [menu id]
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using OneNote2007Output;
using SNAGITLib;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        SnagItHost host = new SnagItHost(args[0]);
        host.Window.Show();

        COneNote2007Output output = new COneNote2007Output();
        output.InitializeComponent(host, null, componentInitializeType.citInitialize);
        string packageDir = Path.GetDirectoryName(typeof(COneNote2007Output).Assembly.Location);
        output.SetComponentCategoryPreferences(new SnagItOutputPreferences(packageDir, Path.Combine(packageDir, "Preferences")));
        Console.WriteLine(output.GetOutputMenuData());

        if (args.Length > 1)
        {
            output.SelectOutputMenuItem(args[1]);
        }
        else
        {
            output.Output();
        }
        output.TerminateComponent(componentTerminateType.cttShutdown);

        // The host's message loop runs on while the toaster is up.
        while (Application.OpenForms.Count > 1)
        {
            Application.DoEvents();
            Thread.Sleep(50);
        }
        host.Window.Close();
    }
}
