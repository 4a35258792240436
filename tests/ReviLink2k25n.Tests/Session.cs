using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ReviLink2k25n.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReviLink2k25n.Tests
{
    /// <summary>
    /// One Revit session for the whole run, as the example joins the add-in: the add-in keeps its
    /// state in statics (CSGlobals, CSCmdInit), as it does inside Revit.
    /// </summary>
    public static class Session
    {
        private static RevitHost _host;

        public static string Folder { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        public static RevitHost Host
        {
            get
            {
                if (_host == null)
                {
                    _host = new RevitHost();
                    Assert.Equal(Result.Succeeded, _host.Start(Path.Combine(Folder, "ReviLink2k25n.addin")));
                }
                return _host;
            }
        }

        /// <summary>
        /// Opens a copy of a model of Models/ and initialises the add-in the first time.
        /// </summary>
        public static Document Open(string model = "Esempio.json")
        {
            if (Host.Document != null)
                Host.Close();
            string copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
            File.Copy(Path.Combine(Folder, "Models", model), copy);
            Document doc = Host.Open(copy);
            // The first time the user initialises the add-in; then the button stays greyed (null).
            Assert.NotEqual(Result.Failed, Press("Inizializza"));
            return doc;
        }

        /// <summary>Presses a ribbon button; null when it is greyed.</summary>
        public static Result? Press(string caption)
        {
            string message;
            return Host.Press(caption, out message);
        }

        public static Result? Press(string caption, out string message)
        {
            return Host.Press(caption, out message);
        }

        /// <summary>Presses a ribbon button; the command succeeds, else its message is shown.</summary>
        public static void Succeeds(string caption)
        {
            string message;
            Result? result = Press(caption, out message);
            Assert.True(result == Result.Succeeded, caption + ": " + result + " " + message);
        }

        public static Element Element(long id)
        {
            return Host.Document.GetElement(new ElementId(id));
        }

        public static string Value(long id, string name)
        {
            Parameter p = Element(id).GetParameters(name).FirstOrDefault();
            if (p == null) return null;
            return p.StorageType == StorageType.String ? p.AsString() : p.AsValueString();
        }
    }

    /// <summary>
    /// Answers the dialogs the add-in opens while an action runs, as a user would: each modal form
    /// that appears is handed to the given answer, on the UI thread.
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        private readonly Timer _timer = new Timer { Interval = 150 };
        public readonly System.Collections.Generic.List<string> Seen = new System.Collections.Generic.List<string>();

        public Dialogs(Action<Form> answer)
        {
            _timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    _timer.Stop();
                    Seen.Add(form.Text + ": " + Texts(form));
                    answer(form);
                    _timer.Start();
                }
            };
            _timer.Start();
        }

        /// <summary>Closes every dialog with the button whose text is given, else closes it.</summary>
        public static Dialogs Click(string buttonText)
        {
            return new Dialogs(f =>
            {
                Button b = AllControls(f).OfType<Button>().FirstOrDefault(x => x.Text.Replace("&", "") == buttonText);
                if (b != null) b.PerformClick(); else f.Close();
            });
        }

        public static System.Collections.Generic.IEnumerable<Control> AllControls(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control x in AllControls(child)) yield return x;
            }
        }

        private static string Texts(Form f)
        {
            return string.Join(" | ", AllControls(f).Select(c => c.Text).Where(t => !string.IsNullOrEmpty(t)));
        }

        public void Dispose()
        {
            _timer.Stop();
            _timer.Dispose();
        }
    }
}
