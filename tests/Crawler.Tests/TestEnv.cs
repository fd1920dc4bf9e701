using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Crawler.Tests
{
    /// <summary>
    /// The program's folder as the tests see it: the console runner starts from the build folder, so
    /// Application.StartupPath is the folder beside Crawler.exe that holds XML_Config.xml and Files/.
    /// </summary>
    static class TestEnv
    {
        public static readonly string Bin = Application.StartupPath;
        public static readonly string Files = Path.Combine(Bin, "Files");
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>A fresh config and an empty Files folder, as a new user has them.</summary>
        public static void Reset(int cycleNo = 1, int maxCycleNo = 10, int checkDNSAtEach = 1, int perFile = 1000, bool debug = false)
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Dispose();
            if (Utils.swLog != null) { Utils.swLog.Close(); Utils.swLog = null; }
            Utils.bDebug = false;
            Utils.sRootFolder = Bin + "\\Files\\"; // as ControlFormLoad sets it
            if (Directory.Exists(Files)) Directory.Delete(Files, true);
            Directory.CreateDirectory(Files);
            WriteConfig(Bin, cycleNo, maxCycleNo, checkDNSAtEach, perFile, debug);
        }

        public static void WriteConfig(string folder, int cycleNo, int maxCycleNo, int checkDNSAtEach, int perFile, bool debug)
        {
            File.WriteAllText(Path.Combine(folder, "XML_Config.xml"),
                "<?xml version=\"1.0\" standalone=\"yes\"?>\n<Tables>\n  <Config>\n" +
                "    <CycleNo>" + cycleNo + "</CycleNo>\n    <MaxCycleNo>" + maxCycleNo + "</MaxCycleNo>\n" +
                "    <CheckDNSAtEach>" + checkDNSAtEach + "</CheckDNSAtEach>\n" +
                "    <LinksPerFile>" + perFile + "</LinksPerFile>\n    <PagesPerFile>" + perFile + "</PagesPerFile>\n" +
                "    <IndexEntriesPerFile>" + perFile + "</IndexEntriesPerFile>\n    <CycleRestartTimeStamp />\n" +
                "    <AlternateDNSServer>127.0.0.1</AlternateDNSServer>\n" +
                "    <UseOnlyAlternateDNSServer>true</UseOnlyAlternateDNSServer>\n" +
                "    <Debug>" + (debug ? "true" : "false") + "</Debug>\n  </Config>\n</Tables>\n");
        }

        /// <summary>Writes a file under Files/ (path parts joined), the first line being the header.</summary>
        public static string Write(string relativePath, params string[] lines)
        {
            string path = Path.Combine(Files, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, new[] { "header" }.Concat(lines));
            return path;
        }

        /// <summary>The lines of a file under Files/ after its header.</summary>
        public static string[] Read(string relativePath)
        {
            return File.ReadAllLines(Path.Combine(Files, relativePath)).Skip(1).Where(l => l.Trim() != "").ToArray();
        }

        public static string[] Fields(string line)
        {
            return line.Split(new[] { "<V>" }, StringSplitOptions.None);
        }

        public static ControlForm StartControl(string cmdLine = "")
        {
            ControlForm ctrl = new ControlForm(cmdLine);
            ctrl.Show();
            Application.DoEvents();
            return ctrl;
        }

        public static MainForm NewBrowse(ControlForm ctrl)
        {
            Click(ctrl, "buttonNewBrowse");
            return Application.OpenForms.OfType<MainForm>().Last();
        }

        public static T Ctl<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        public static void Click(Control form, string buttonName)
        {
            Ctl<Button>(form, buttonName).PerformClick();
            Application.DoEvents();
        }

        public static object Get(object o, string field)
        {
            return o.GetType().GetField(field, All).GetValue(o);
        }

        public static void Set(object o, string field, object value)
        {
            o.GetType().GetField(field, All).SetValue(o, value);
        }

        /// <summary>Calls a method of the program, private ones too; ref arguments come back in args.</summary>
        public static object Call(object o, string method, params object[] args)
        {
            MethodInfo m = o.GetType().GetMethods(All).Single(x => x.Name == method && Fits(x.GetParameters(), args));
            try { return m.Invoke(m.IsStatic ? null : o, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        static bool Fits(ParameterInfo[] ps, object[] args)
        {
            if (ps.Length != args.Length) return false;
            for (int i = 0; i < ps.Length; i++)
            {
                Type t = ps[i].ParameterType.IsByRef ? ps[i].ParameterType.GetElementType() : ps[i].ParameterType;
                if (args[i] != null && !t.IsInstanceOfType(args[i])) return false;
            }
            return true;
        }

        /// <summary>Runs the message loop until done() holds; false when the time ran out.</summary>
        public static bool Pump(Func<bool> done, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Application.DoEvents();
            return true;
        }

        /// <summary>A browse window's loop has ended once it is safe to close.</summary>
        public static bool WaitBrowseEnd(MainForm browse, int seconds)
        {
            return Pump(() => (bool)Get(browse, "isSafeToCloseForm"), seconds);
        }
    }

    /// <summary>
    /// Answers the modal windows (Info messages, message boxes, dialogs) that open while it runs, as a
    /// user would close them, and keeps for each its title and its message.
    /// </summary>
    sealed class Dialogs : IDisposable
    {
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        public readonly List<string> Seen = new List<string>();

        public Dialogs()
        {
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    string message;
                    try { message = Message(f); }
                    catch (NullReferenceException) { continue; } // still being built on its own thread: next tick
                    Seen.Add(f.Text + "|" + message);
                    f.Close();
                }
            };
            timer.Start();
        }

        static string Message(Form f)
        {
            FieldInfo boxText = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            if (boxText != null) return (string)boxText.GetValue(f);
            Control[] text = f.Controls.Find("tDsp", true);
            return text.Length == 1 ? text[0].Text + (((TextBox)text[0]).ReadOnly ? "|ReadOnly" : "") : "";
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }
}
