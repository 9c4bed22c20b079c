using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Obnozo.IntelligentAudioFile;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyneRio.Tests
{
    /// <summary>Folders, dictation files, settings and dialogs for the tests.</summary>
    static class TestEnv
    {
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "SyneRioTests", Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>A dictation file in the audio-file stand-in's format; fields are name, value pairs.</summary>
        public static string Dictation(string folder, string name, int status, params string[] fields)
        {
            Engine engine = new Engine();
            string path = Path.Combine(folder, name);
            // Written elsewhere and moved into place whole, so a queue watching the folder never
            // opens it while it is being written.
            string part = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            engine.CreateVirtualIaf(part);
            engine.Status = status;
            engine.SampleRate = 11025;
            Engine.Fields values = new Engine.Fields(engine);
            for (int i = 0; i + 1 < fields.Length; i += 2)
            {
                values.Add(fields[i], fields[i + 1]);
            }
            engine.Save();
            engine.Close();
            File.Move(part, path);
            return path;
        }

        public static Engine.Fields Read(string path)
        {
            Engine engine = new Engine();
            Assert.True(engine.Open(path), path);
            return new Engine.Fields(engine);
        }

        /// <summary>The yyMMdd_HHmm_ prefix for a file due at the given time.</summary>
        public static string Due(DateTime time, string name)
        {
            return time.ToString("yyMMdd_HHmm") + "_" + name;
        }

        /// <summary>
        /// Makes the test thread a UI thread like the program's: background workers report back
        /// through its message loop, not through xunit's context, which would wait for them after
        /// the test without pumping messages.
        /// </summary>
        public static void UiThread()
        {
            if (!(System.Threading.SynchronizationContext.Current is WindowsFormsSynchronizationContext))
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            }
        }

        public static void ResetSettings()
        {
            UiThread();
            _answers.Clear();
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"Software\Obnozo\QSConsoleManager", false);
            File.Delete(Path.Combine(SyneRio.Library.ConsoleSetting.ConsoleSettings.ApplicationDataPath, "ConsoleSettings.reg"));
        }

        /// <summary>Pumps messages until the condition holds; false when it never did.</summary>
        public static bool Pump(Func<bool> until, int milliseconds = 15000)
        {
            UiThread();
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                if (until())
                {
                    return true;
                }
                System.Threading.Thread.Sleep(20);
            }
            return until();
        }

        public static object Call(object target, string method, params object[] args)
        {
            UiThread();
            MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            try
            {
                return info.Invoke(target, args);
            }
            catch (TargetInvocationException err)
            {
                throw err.InnerException;
            }
        }

        public static T Get<T>(object target, string field)
        {
            for (Type type = target.GetType(); ; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (info != null)
                {
                    return (T)info.GetValue(target);
                }
            }
        }

        static Queue<KeyValuePair<string, Action<Form>>> _answers = new Queue<KeyValuePair<string, Action<Form>>>();
        static Timer _answerer;

        /// <summary>
        /// Answers the next modal form whose type is named type_name (for example "MessageBoxForm"):
        /// fill sets it up and closes it with the result it chooses.
        /// </summary>
        public static void Answer(string type_name, Action<Form> fill)
        {
            _answers.Enqueue(new KeyValuePair<string, Action<Form>>(type_name, fill));
            if (_answerer == null)
            {
                _answerer = new Timer();
                _answerer.Interval = 50;
                _answerer.Tick += delegate
                {
                    if (_answers.Count == 0)
                    {
                        return;
                    }
                    foreach (Form form in Application.OpenForms)
                    {
                        if (form.Visible && form.GetType().Name == _answers.Peek().Key)
                        {
                            _answers.Dequeue().Value(form);
                            return;
                        }
                    }
                };
            }
            _answerer.Start();
        }

        public static void Answer(string type_name, DialogResult result)
        {
            Answer(type_name, delegate(Form form) { form.DialogResult = result; });
        }

        /// <summary>Answers the next message box, handing on its text.</summary>
        public static void AnswerMessage(Action<string> text)
        {
            Answer("MessageBoxForm", delegate(Form form)
            {
                text(Get<string>(form, "msgbox_text"));
                form.DialogResult = DialogResult.OK;
            });
        }

        /// <summary>Answers the next common dialog (file, folder or colour) after setting up its owner.</summary>
        public static void AnswerDialog<T>(Action<T> choose) where T : CommonDialog
        {
            Answer("DialogForm", delegate(Form form)
            {
                choose((T)form.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form));
                form.DialogResult = DialogResult.OK;
            });
        }

        /// <summary>Answers the next file dialog: types the path and presses Open or Save.</summary>
        public static void AnswerFile(string path)
        {
            Answer("DialogForm", delegate(Form form)
            {
                FileDialog dialog = (FileDialog)form.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                Get<ComboBox>(dialog, "fileNameComboBox").Text = path;
                Get<Button>(dialog, "openSaveButton").PerformClick();
            });
        }

        public static int Unanswered
        {
            get { return _answers.Count; }
        }

        /// <summary>Every line the companion-program stand-in has logged; callers skip the lines they saw before.</summary>
        public static string[] CompanionLog()
        {
            string log = Path.Combine(SyneRio.Library.General.Shell.GetPathForApplicationShell(), "companion.log");
            List<string> lines = new List<string>();
            if (File.Exists(log))
            {
                // Shared for writing, as a companion may be appending its line at this moment.
                using (StreamReader reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                    {
                        lines.Add(line);
                    }
                }
            }
            return lines.ToArray();
        }
    }
}
