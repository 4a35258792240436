using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace ReviLink2k25n.Tests
{
    /// <summary>
    /// "Parametri Mosaico": a rule defined in its dialogs gives the elements a computed parameter.
    /// </summary>
    public class ParametriTests
    {
        /// <summary>
        /// Answers the list window and the rule dialog as a user defining a new project parameter
        /// does: Aggiungi, then the name, "parametro di progetto", the categories and the rule text,
        /// OK, and OK in the list. The parameters the dialog then offers go into shown.
        /// </summary>
        private static Dialogs DefineParameter(string name, string rule, ICollection<string> shown, params BuiltInCategory[] categories)
        {
            bool added = false, defined = false;
            return new Dialogs(form =>
            {
                Control Find(string controlName) => Dialogs.AllControls(form).Single(c => c.Name == controlName);
                if (form.Name == "ParametriMosaicoListDlg")
                {
                    // The rule dialog opens modal from the click: outside this timer's Tick.
                    if (!added)
                        form.BeginInvoke((MethodInvoker)(() => ((Button)Find("btnAggiungi")).PerformClick()));
                    else if (defined && Application.OpenForms.Cast<Form>().All(f => f.Name != "ParametroMosaicoDlg" || !f.Visible))
                        ((Button)Find("btnOK")).PerformClick();
                    added = true;
                }
                else if (form.Name == "ParametroMosaicoDlg" && !defined)
                {
                    Find("textBoxMosParName").Text = name;
                    ((CheckBox)Find("checkBoxIsProjectParameter")).Checked = true;
                    TreeView families = (TreeView)Find("treeViewFamilies");
                    foreach (BuiltInCategory category in categories)
                        families.Nodes[((int)category).ToString()].Checked = true;
                    foreach (ListViewItem item in ((ListView)Find("listViewParameters")).Items)
                        shown?.Add(item.Text);
                    Find("textBoxRule").Text = rule;
                    defined = true;
                    ((Button)Find("buttonOK")).PerformClick();
                }
                else
                    form.Close();
            });
        }

        [Fact]
        public void RuleGivesComputedValueAndFollowsParameterChange()
        {
            Session.Open();
            // The idle first ends what the model before left queued: an id it has just updated
            // takes no new change until an idle with nothing to update empties the queue.
            Session.Host.Idle(2.5);
            Assert.Equal(TransactionStatus.Committed, Session.Host.SetParameter(1001, "Commenti", "Muro nord"));
            string lunghezza = Session.Value(1001, "Lunghezza");

            // The rule: the element's Commenti, " - ", its Lunghezza.
            using (DefineParameter("Descrizione muro", "Commenti\" - \"Lunghezza", null, BuiltInCategory.OST_Walls))
            {
                Assert.Equal(Result.Succeeded, Session.Press("Parametri Mosaico"));
            }
            Assert.Equal("Muro nord - " + lunghezza, Session.Value(1001, "Mosaico - Descrizione muro"));

            // The parameter the rule reads changes: the next idle writes the new value.
            Session.Host.SetParameter(1001, "Commenti", "Muro\r\nsud");
            Session.Host.Idle(2);
            Assert.Equal("Muro\r\nsud - " + lunghezza, Session.Value(1001, "Mosaico - Descrizione muro"));

            // Sent to Mosaico with the computo, the value stays on its line: its line break is dropped.
            string[] request;
            using (ServerTests.Licensed())
            {
                Session.Succeeds("Genera computo");
                request = File.ReadAllLines(Path.Combine(ServerTests.Documenti, "Computo.txt"), Encoding.GetEncoding(1252));
            }
            Assert.Contains("Murosud - " + lunghezza, request);
        }

        [Fact]
        public void RuleOfTwoFamiliesOffersTheParametersOfTheirRooms()
        {
            // Two door families, each door in the same room.
            Session.Open("Rooms.json");
            List<string> shown = new List<string>();
            using (DefineParameter("Locale porta", "ID Elemento", shown, BuiltInCategory.OST_Doors))
            {
                Assert.Equal(Result.Succeeded, Session.Press("Parametri Mosaico"));
            }
            Assert.Contains("Locale:Mosaico - Commento Elementi", shown);
        }

        [Fact]
        public void RemovedParameterLosesItsProjectParameter()
        {
            Session.Open();
            // A second category keeps the parameters both have, those of their material too.
            List<string> shown = new List<string>();
            using (DefineParameter("Descrizione muro", "Commenti", shown, BuiltInCategory.OST_Walls, BuiltInCategory.OST_Floors))
            {
                Assert.Equal(Result.Succeeded, Session.Press("Parametri Mosaico"));
            }
            Assert.Contains("Materiale:Mosaico - Commento Elementi", shown);
            Assert.DoesNotContain("Lunghezza", shown);
            Assert.True(Session.Element(1001).GetParameters("Mosaico - Descrizione muro").Any());
            Assert.True(Session.Element(1101).GetParameters("Mosaico - Descrizione muro").Any());

            // Elimina on the only parameter, then OK.
            using (new Dialogs(form =>
            {
                ((ListView)Dialogs.AllControls(form).Single(c => c.Name == "listViewParametri")).Items[0].Selected = true;
                Dialogs.AllControls(form).OfType<Button>().Single(b => b.Text == "Elimina").PerformClick();
                Dialogs.AllControls(form).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            }))
            {
                Assert.Equal(Result.Succeeded, Session.Press("Parametri Mosaico"));
            }
            Assert.False(Session.Element(1001).GetParameters("Mosaico - Descrizione muro").Any());
        }
    }
}
