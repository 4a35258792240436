using System.Linq;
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
        /// does: Aggiungi, then the name, "parametro di progetto", the walls category and the rule
        /// text, OK, and OK in the list.
        /// </summary>
        private static Dialogs DefineParameter(string name, string rule)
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
                    families.Nodes[((int)BuiltInCategory.OST_Walls).ToString()].Checked = true;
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
            using (DefineParameter("Descrizione muro", "Commenti\" - \"Lunghezza"))
            {
                Assert.Equal(Result.Succeeded, Session.Press("Parametri Mosaico"));
            }
            Assert.Equal("Muro nord - " + lunghezza, Session.Value(1001, "Mosaico - Descrizione muro"));

            // The parameter the rule reads changes: the next idle writes the new value.
            Session.Host.SetParameter(1001, "Commenti", "Muro sud");
            Session.Host.Idle(2);
            Assert.Equal("Muro sud - " + lunghezza, Session.Value(1001, "Mosaico - Descrizione muro"));
        }

        [Fact]
        public void RemovedParameterLosesItsProjectParameter()
        {
            Session.Open();
            using (DefineParameter("Descrizione muro", "Commenti"))
            {
                Assert.Equal(Result.Succeeded, Session.Press("Parametri Mosaico"));
            }
            Assert.True(Session.Element(1001).GetParameters("Mosaico - Descrizione muro").Any());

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
