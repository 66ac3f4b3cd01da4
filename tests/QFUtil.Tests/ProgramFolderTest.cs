using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QFUtil.Tests
{
    /// <summary>
    /// A test run in the program's folder, Application.StartupPath, as the current folder, as
    /// the start command runs the program. What the test leaves there is removed: setting.ini,
    /// hex/, COM entries, boards and windows.
    /// </summary>
    public abstract class ProgramFolderTest : IDisposable
    {
        private static readonly BlockingCollection<Action> UI_WORK = StartUiThread();
        protected readonly string Folder = Application.StartupPath;
        private List<IDisposable> _owned = new List<IDisposable>();

        protected ProgramFolderTest()
        {
            Directory.SetCurrentDirectory(this.Folder);
            this.Clean();
        }

        public void Dispose()
        {
            OnUiThread(() => this._owned.ForEach(owned => owned.Dispose()));
            this.Clean();
        }

        private static BlockingCollection<Action> StartUiThread()
        {
            BlockingCollection<Action> work = new BlockingCollection<Action>();
            Thread thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        /// <summary>
        /// Runs the action on the one thread that every window of the tests lives on, as the
        /// program's windows live on its UI thread.
        /// </summary>
        protected static void OnUiThread(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                UI_WORK.Add(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        private void Clean()
        {
            File.Delete(Path.Combine(this.Folder, "setting.ini"));
            if (Directory.Exists(Path.Combine(this.Folder, "hex")))
            {
                Directory.Delete(Path.Combine(this.Folder, "hex"), true);
            }
            foreach (string entry in Directory.GetFileSystemEntries(this.Folder).Where(entry => Regex.IsMatch(Path.GetFileName(entry), @"^COM[0-9]+(\.bin|\.name)?$")))
            {
                File.Delete(entry);
            }
        }

        protected T Own<T>(T owned) where T : IDisposable
        {
            this._owned.Add(owned);
            return owned;
        }

        /// <summary>
        /// Shows the window as Program does, so that its Load runs, with the context that
        /// Application.Run gives the UI thread.
        /// </summary>
        protected frmMain ShowForm()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            frmMain form = this.Own(new frmMain());
            form.Show();
            Pump(() => false, 200);
            return form;
        }

        protected static T Get<T>(object obj, string name)
        {
            return (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
        }

        protected static void Call(object obj, Type type, string name, params object[] args)
        {
            type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(obj, args);
        }

        /// <summary>
        /// Runs the window's messages until the condition holds or the time is up.
        /// </summary>
        protected static void Pump(Func<bool> until, int timeout_msec)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeout_msec);
            while (!until() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Application.RaiseIdle(EventArgs.Empty);
        }

        /// <summary>
        /// Writes data as NorroroArduino.ino.hex in Intel HEX under the program's folder.
        /// </summary>
        protected void WriteHex(string folder, byte[] data)
        {
            StringBuilder hex = new StringBuilder();
            for (int offset = 0; offset < data.Length; offset += 16)
            {
                byte[] record = new byte[] { (byte)Math.Min(16, data.Length - offset), (byte)(offset >> 8), (byte)offset, 0 }
                    .Concat(data.Skip(offset).Take(16)).ToArray();
                hex.AppendFormat(":{0}{1:X2}\n", BitConverter.ToString(record).Replace("-", ""), (byte)-record.Sum(b => b));
            }
            hex.Append(":00000001FF\n");
            Directory.CreateDirectory(Path.Combine(this.Folder, folder));
            File.WriteAllText(Path.Combine(this.Folder, folder, "NorroroArduino.ino.hex"), hex.ToString());
        }
    }
}
