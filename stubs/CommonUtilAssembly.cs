// Replacement for the host maker's helper assembly (CommonUtilAssembly): a window wrapper over a
// native handle, and a small toaster window that shows an icon, a title and a text, closes itself
// after a few seconds and calls back when clicked.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace CommonUtilAssembly
{
    public class Win32HWndWrapper : IWin32Window
    {
        private IntPtr _handle;

        public Win32HWndWrapper(IntPtr handle)
        {
            _handle = handle;
        }

        public IntPtr Handle
        {
            get { return _handle; }
        }
    }

    public static class ToasterWrapper
    {
        public static void DisplayToaster(string title, string text, string iconPath, Action callback)
        {
            new Toaster(title, text, iconPath, callback).Show();
        }
    }

    public class Toaster : Form
    {
        private Timer _timer = new Timer();

        public Toaster(string title, string text, string iconPath, Action callback)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(280, 70);
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(area.Right - Width - 10, area.Bottom - Height - 10);

            PictureBox icon = new PictureBox();
            icon.Bounds = new Rectangle(10, 19, 32, 32);
            icon.SizeMode = PictureBoxSizeMode.Zoom;
            try
            {
                // A FileStream takes the host's backslash path where GDI+ would not.
                using (FileStream stream = File.OpenRead(iconPath))
                {
                    icon.Image = new Icon(stream, 32, 32).ToBitmap();
                }
            }
            catch (IOException)
            {
                // Without its icon the toaster still shows.
            }

            Label titleLabel = new Label();
            titleLabel.Text = title;
            titleLabel.Font = new Font(Font, FontStyle.Bold);
            titleLabel.Bounds = new Rectangle(50, 10, 220, 20);

            Label textLabel = new Label();
            textLabel.Text = text;
            textLabel.Bounds = new Rectangle(50, 32, 220, 30);

            Controls.AddRange(new Control[] { icon, titleLabel, textLabel });
            foreach (Control clicked in new Control[] { this, icon, titleLabel, textLabel })
            {
                clicked.Click += delegate { Close(); callback(); };
            }

            _timer.Interval = 5000;
            _timer.Tick += delegate { Close(); };
            FormClosed += delegate { _timer.Dispose(); };
            _timer.Start();
        }
    }
}
