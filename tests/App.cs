using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GDIExplorerUI.Tests
{
    /// <summary>
    /// The program started as Program.Main starts it, on a thread of its own, and driven through
    /// its main window.
    /// </summary>
    public sealed class App : IDisposable
    {
        public readonly MainForm Main;
        private readonly Thread thread;

        public App(params string[] args)
        {
            thread = new Thread(() => Program.Main(args));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Main = WaitFor(() => Application.OpenForms.OfType<MainForm>().FirstOrDefault(f => f.IsHandleCreated));
        }

        public static T WaitFor<T>(Func<T> found)
        {
            for (DateTime end = DateTime.Now.AddSeconds(30); DateTime.Now < end; Thread.Sleep(50))
            {
                T result = found();
                if (result != null && !false.Equals(result))
                    return result;
            }
            throw new TimeoutException();
        }

        public T OnUI<T>(Func<T> action)
        {
            IAsyncResult call = Main.BeginInvoke(action);
            if (!call.AsyncWaitHandle.WaitOne(30000))
                throw new TimeoutException("The window's thread did not answer.");
            return (T)Main.EndInvoke(call);
        }

        /// <summary>
        /// Waits for a message box or a folder dialog, presses its accept button and returns
        /// "caption: text".
        /// </summary>
        public string Accept()
        {
            Form box = WaitFor(() => OnUI(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.AcceptButton != null && f.Visible)));
            return OnUI(() =>
            {
                FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                string shown = box.Text + ": " + (text == null ? "" : text.GetValue(box));
                box.AcceptButton.PerformClick();
                return shown;
            });
        }

        /// <summary>
        /// Clicks the main window's button that shows the given text once it can be clicked, as a
        /// user does.
        /// </summary>
        public void Click(string text)
        {
            Button button = OnUI(() => Main.Controls[0].Controls.Cast<Button>().First(b => b.Text == text));
            WaitFor(() => OnUI(() => button.CanSelect));
            Main.BeginInvoke(new MethodInvoker(button.PerformClick));
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public void Dispose()
        {
            WaitFor(() => OnUI(() => Main.Enabled));
            Main.BeginInvoke(new MethodInvoker(Main.Close));
            thread.Join(30000);
        }
    }
}
