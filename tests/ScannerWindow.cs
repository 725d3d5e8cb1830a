/*
 * Runs frmIDC_V on a dedicated STA thread with its own message loop, against a temporary copy of
 * the scanner folder named by IDCV_SCANNER. The constructor resets the settings file and API.conn,
 * opens the form and waits until it is shown. Tests then drive controls through Do, Get and Click,
 * which run on the UI thread through Form.Invoke. Dispose closes the form, waits for the thread,
 * deletes the folders, and fails the test if the UI thread recorded an exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IDC_V_Sample;
using Xunit;

namespace Tests
{
    /// <summary>
    /// frmIDC_V running on its own UI thread against a copy of the sample scanner folder.
    /// </summary>
    sealed class ScannerWindow : IDisposable
    {
        static readonly string Output = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string Ini = Path.Combine(Output, "ini", "sysSetup.ini");
        /// <summary>
        /// A new GUID for each instance gives every window its own folder under the temp path.
        /// </summary>
        public readonly string Scanner = Path.Combine(Path.GetTempPath(), "scanner-" + Guid.NewGuid().ToString("N"));
        // The form writes its images under Result in the program's folder, which under dotnet test is the test host's.
        public static readonly string Results = Path.Combine(Application.StartupPath, "Result");
        public frmIDC_V Form;
        readonly Thread ui;
        Exception failure;

        public ScannerWindow(bool hasScanner = true, bool connect = true, bool card = true, bool resetSettings = true)
        {
            Directory.SetCurrentDirectory(Output);
            // The settings are overwritten with the shipped copy, unless the test wants to keep
            // the settings an earlier window saved.
            if (resetSettings) File.Copy(Path.Combine(Output, "shipped", "sysSetup.ini"), Ini, true);
            Directory.CreateDirectory(Scanner);
            Directory.CreateDirectory(Results);
            foreach (string file in Directory.GetFiles(Path.Combine(Output, "scanner")))
                File.Copy(file, Path.Combine(Scanner, Path.GetFileName(file)));
            // card=false starts the scanner with no card; PlaceCard can put one back later.
            if (!card) File.Delete(Path.Combine(Scanner, "card.txt"));
            // hasScanner=false clears the variable, so the form finds no scanner folder.
            Environment.SetEnvironmentVariable("IDCV_SCANNER", hasScanner ? Scanner : null);
            // API.conn is static, so without this reset an earlier window in the same process
            // would leave it connected.
            Connection.SetValue(null, false); // as at the program's start
            // Set when the form is shown, or when creating it fails, so a crash does not make the
            // wait below run the full 30 s.
            var shown = new ManualResetEventSlim();
            ui = new Thread(() =>
            {
                try
                {
                    Form = new frmIDC_V();
                    Form.Shown += (s, e) => shown.Set();
                    // Keeps the first exception thrown in this thread's event handlers. With a
                    // ThreadException handler attached, Application.Run passes these exceptions to
                    // it instead of showing its error dialog.
                    Application.ThreadException += (s, e) => failure = failure ?? e.Exception;
                    Application.Run(Form);
                }
                catch (Exception e)
                {
                    failure = failure ?? e;
                    shown.Set();
                }
            });
            // WinForms controls and modal message boxes need a single-threaded apartment.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(shown.Wait(30000) && failure == null, "the window did not open: " + (failure == null ? "not shown within 30 s" : failure.ToString()));
            if (connect) Click("btnConnect");
        }

        /// <summary>
        /// The static field conn of IDC_V_Sample.API, found by reflection and read without going
        /// through the UI thread.
        /// </summary>
        static readonly FieldInfo Connection = typeof(frmIDC_V).Assembly.GetType("IDC_V_Sample.API").GetField("conn");

        public static bool Connected
        {
            get { return (bool)Connection.GetValue(null); }
        }

        public T Find<T>(string name) where T : Control
        {
            // The search includes nested controls. Single throws if no control has the name or
            // more than one does.
            return (T)Form.Controls.Find(name, true).Single();
        }

        public void Do(Action action)
        {
            // Invoke waits until the action has run on the UI thread, so its effects are in place
            // when Do returns.
            Form.Invoke(action);
        }

        public T Get<T>(Func<T> read)
        {
            return (T)Form.Invoke(read);
        }

        public void Click(string name)
        {
            Do(() => Find<Button>(name).PerformClick());
        }

        public string Info
        {
            get { return Get(() => Find<TextBox>("txtInfo").Text); }
        }

        public System.Drawing.Image Picture(string name)
        {
            return Get(() => Find<PictureBox>(name).Image);
        }

        public void SetChecked(string name, bool value)
        {
            Do(() => Find<CheckBox>(name).Checked = value);
        }

        /// <summary>
        /// Presses a button and answers each modal message box it opens with the next answer.
        /// </summary>
        public void ClickAnswering(string name, params DialogResult[] answers)
        {
            // next counts the answers given. It is read after Do returns, and the check below
            // requires exactly one message box per answer.
            int next = 0;
            Do(() =>
            {
                // PerformClick blocks inside the modal loop of any message box it opens. This
                // WinForms timer still ticks on the UI thread during that loop and closes the box
                // by setting its DialogResult. A box that appears after the last answer is used
                // stays open, and the click never returns.
                using (var answering = new System.Windows.Forms.Timer { Interval = 200 })
                {
                    answering.Tick += (s, e) =>
                    {
                        // Any visible form other than the main window counts as the open message
                        // box.
                        Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Visible);
                        if (box != null && next < answers.Length) box.DialogResult = answers[next++];
                    };
                    answering.Start();
                    Find<Button>(name).PerformClick();
                }
            });
            Assert.Equal(answers.Length, next);
        }

        public void PlaceCard(bool present)
        {
            string card = Path.Combine(Scanner, "card.txt");
            // Copying the original card.txt back places the card; deleting the file takes it away.
            if (present) File.Copy(Path.Combine(Output, "scanner", "card.txt"), card, true);
            else File.Delete(card);
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Polls every 100 ms, at most 100 times (about 10 s). The final assert checks once
            // more, so a condition that becomes true late still passes.
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(100);
            Assert.True(condition(), "timed out");
        }

        public void Dispose()
        {
            // The form is closed through its own button, unless the test has already closed it.
            if (!Form.IsDisposed) Click("btnClose");
            // Waits at most 30 s, so a UI thread that hangs does not stop cleanup.
            ui.Join(30000);
            Directory.Delete(Scanner, true);
            // Results is the program folder's Result, which all windows share. The constructor
            // creates it again, so deleting it here removes only this test's images.
            Directory.Delete(Results, true);
            // An exception on the UI thread fails the test only here, after the cleanup.
            Assert.Null(failure);
        }
    }
}
