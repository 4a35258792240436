using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace ReviLink2k25n.Tests
{
    /// <summary>
    /// The Opzioni dialog and the dialog of the parameters missing from article formulas.
    /// </summary>
    public class DialogTests
    {
        private static string ConfigFile { get { return Path.Combine(Session.Folder, "ReviLink2k25n.dll.config"); } }
        private static string PriceList { get { return Path.Combine(Session.Folder, "Listino.txt"); } }

        [Fact]
        public void OptionsReachConfigFileAndRebuildCache()
        {
            string config = File.ReadAllText(ConfigFile);
            string priceList = File.Exists(PriceList) ? File.ReadAllText(PriceList) : null;
            try
            {
                // The wall's article has no unit price: Mosaico takes it from its price list.
                File.WriteAllText(PriceList, "0|77|10\r\n");
                Session.Open("ListPrice.json");
                Session.Host.Idle(2.5);
                Assert.Equal("€ 50,00", Session.Host.ImportoTotale);

                // Mosaico's price changes: nothing in the model changed, so the total stays.
                File.WriteAllText(PriceList, "0|77|20\r\n");
                Session.Host.Idle(2.5);
                Assert.Equal("€ 50,00", Session.Host.ImportoTotale);

                string[] shown = null;
                using (new Dialogs(form =>
                {
                    TextBox[] boxes = new[] { "textBoxFamilyName", "textBoxElementName", "textBoxElementCommento", "textBoxCosto" }
                        .Select(name => Dialogs.AllControls(form).OfType<TextBox>().Single(t => t.Name == name)).ToArray();
                    shown = boxes.Select(t => t.Text).ToArray();
                    boxes[0].Text = "Tipo"; boxes[1].Text = "Elemento"; boxes[2].Text = "Nota"; boxes[3].Text = "Prezzo";
                    Dialogs.AllControls(form).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                }))
                {
                    Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, Session.Press("Opzioni"));
                }
                // The dialog showed GetConfigParam's defaults.
                Assert.Equal(new[] { "Descrizione", "Commenti", "", "Costo" }, shown);

                var settings = XDocument.Load(ConfigFile).Descendants("appSettings").Elements("add")
                    .ToDictionary(a => (string)a.Attribute("key"), a => (string)a.Attribute("value"));
                Assert.Equal("Tipo", settings["ParamFamilyName"]);
                Assert.Equal("Elemento", settings["ParamElementName"]);
                Assert.Equal("Nota", settings["ParamElementCommento"]);
                Assert.Equal("Prezzo", settings["ParamElementCosto"]);

                // The rebuilt cache has every element priced again, at Mosaico's new price.
                Session.Host.Idle(2.5);
                Assert.Equal("€ 100,00", Session.Host.ImportoTotale);
            }
            finally
            {
                File.WriteAllText(ConfigFile, config);
                if (priceList == null) File.Delete(PriceList); else File.WriteAllText(PriceList, priceList);
            }
        }

        /// <summary>
        /// Opens MissingParameter.json, whose wall's article takes its height and length from
        /// "Dimensioni-Larghezza" and its width from "Dimensioni-Altezza", which the wall lacks
        /// (its unit price from "Dimensioni-Altezza libera", which it has), and
        /// answers the issues dialog as the user would: for each parameter asked about, the list
        /// entry given for it. Returns the parameters asked about, in order; an error raised by an
        /// answer fails the test.
        /// </summary>
        private static List<string> OpenAndAnswer(Dictionary<string, string> answers)
        {
            List<string> asked = new List<string>();
            Exception error = null;
            using (new Dialogs(form =>
            {
                Label parametro = Dialogs.AllControls(form).OfType<Label>().SingleOrDefault(l => l.Name == "labelParametroValue");
                asked.Add(parametro == null ? form.Text : parametro.Text);
                if (parametro == null || asked.Count > 5)
                {
                    form.Close();
                    return;
                }
                Dialogs.AllControls(form).OfType<ListBox>().Single().SelectedItem = answers[parametro.Text];
                try
                {
                    Dialogs.AllControls(form).OfType<Button>().Single(b => b.Text == "Applica").PerformClick();
                }
                catch (Exception ex)
                {
                    error = ex;
                    form.Close();
                }
            }))
            {
                Session.Open("MissingParameter.json");
            }
            Assert.Null(error);
            return asked;
        }

        [Fact]
        public void MissingFormulaParameterIsAskedAndReplaced()
        {
            List<string> asked = OpenAndAnswer(new Dictionary<string, string>
            {
                { "Dimensioni-Larghezza", "Dimensioni-Lunghezza" },
                { "Dimensioni-Altezza", "Dimensioni-Area" },
            });

            // Larghezza once: its second use takes the first answer by itself.
            Assert.Equal(new[] { "Dimensioni-Larghezza", "Dimensioni-Altezza" }, asked);
            // The longer name that holds "Dimensioni-Altezza" stays as it is.
            Assert.Equal("[1!A!0!§0|1|1|\"Dimensioni-Altezza libera\"|\"Dimensioni-Lunghezza\"|\"Dimensioni-Area\"|\"Dimensioni-Lunghezza\"| | ",
                Session.Value(1001, "Mosaico - Riferimenti Elementi"));
        }

        [Fact]
        public void NoReplacementStillAppliesEarlierAnswerToLaterIssues()
        {
            // After "no replacement" for Altezza the manager applies the remembered answer for
            // Larghezza to its second use: a write into the model.
            List<string> asked = OpenAndAnswer(new Dictionary<string, string>
            {
                { "Dimensioni-Larghezza", "Dimensioni-Lunghezza" },
                { "Dimensioni-Altezza", "(nessuna sostituzione)" },
            });

            // The dialog closed by itself (opened after initialisation it asks Altezza twice:
            // the write checks the element's formulas again).
            Assert.InRange(asked.Count, 2, 3);
            Assert.Equal(new[] { "Dimensioni-Larghezza", "Dimensioni-Altezza" }, asked.Distinct());
            Assert.Equal("[1!A!0!§0|1|1|\"Dimensioni-Altezza libera\"|\"Dimensioni-Lunghezza\"|\"Dimensioni-Altezza\"|\"Dimensioni-Lunghezza\"| | ",
                Session.Value(1001, "Mosaico - Riferimenti Elementi"));
        }
    }
}
