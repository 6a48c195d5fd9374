using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GDIExplorerUI;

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
            return (T)Main.Invoke(action);
        }

        /// <summary>
        /// Waits for the message box that the program shows, closes it and returns
        /// "caption: text".
        /// </summary>
        public string CloseMessageBox()
        {
            Form box = WaitFor(() => OnUI(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible)));
            return OnUI(() =>
            {
                string text = box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                box.Close();
                return text;
            });
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public void Dispose()
        {
            Main.BeginInvoke(new MethodInvoker(Main.Close));
            thread.Join();
        }
    }
}
