using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ClosedXML.Excel;
using TheCodeKing.Net.Messaging;
using Xunit;

namespace ReviLink2k25n.Tests
{
    /// <summary>
    /// The commands of the "Mosaico" panel that work on the model and its views, pressed as a user
    /// does, and the requests Mosaico sends over XDMessaging.
    /// </summary>
    public class CommandTests
    {
        [Fact]
        public void EsportaXlsxWritesARowPerElementAndTypeWithOnlyMosaicoColumnsEditable()
        {
            Session.Open("Xlsx.json");
            using (XLWorkbook workbook = ExportXlsx())
            {
                IXLWorksheet sheet = workbook.Worksheet(1);
                // The type row (empty Tipo) sorts first; 1003 has no IFC GUID and gets no row.
                Assert.Equal(new[]
                {
                    "IfcGUID|Categoria|Famiglia|Tipo|Nome|ID|Mosaico - EP Codice|Mosaico - Prezzari Elementi",
                    "0TipoMuro30000000000000||Muro di base||Muro 30 cm|500|B.02|Prezzario 2024",
                    "1MuroUno00000000000000|Muri|Muro di base|Muro 30 cm|Muro 30 cm|1001|A.01|",
                    "1MuroDue00000000000000|Muri|Muro di base|Muro 30 cm|Muro 30 cm|1002||",
                }, Enumerable.Range(1, sheet.LastRowUsed().RowNumber()).Select(r =>
                    string.Join("|", Enumerable.Range(1, 8).Select(c => sheet.Cell(r, c).GetString()))));
                Assert.Equal(8, sheet.LastColumnUsed().ColumnNumber());
                Assert.Equal(XLTableTheme.TableStyleLight11, sheet.Table("Table1").Theme);
                Assert.True(sheet.Protection.IsProtected);
                Assert.False(sheet.Cell("G2").Style.Protection.Locked);
                Assert.False(sheet.Cell("H4").Style.Protection.Locked);
                Assert.True(sheet.Cell("F2").Style.Protection.Locked);
            }

            // Only the type carries an EP code now: it still gets its column.
            Session.Host.SetParameter(1001, "Mosaico - EP Codice", null);
            using (XLWorkbook workbook = ExportXlsx())
            {
                Assert.Equal("Mosaico - EP Codice", workbook.Worksheet(1).Cell("G1").GetString());
                Assert.Equal("B.02", workbook.Worksheet(1).Cell("G2").GetString());
            }
        }

        /// <summary>Presses Esporta Xlsx, saves as the user does and reads back the file written.</summary>
        private static XLWorkbook ExportXlsx()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            string message;
            Result? result;
            using (new Dialogs(f =>
            {
                // The save dialog: the user types the file name and saves.
                Dialogs.AllControls(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                Press(f, "Save");
            }))
                result = Session.Press("Esporta Xlsx", out message);
            // Then it opens the file with the program for .xlsx files; this machine has none, so
            // the command ends Failed after the file is written, and says why.
            Assert.True(result == Result.Succeeded || !string.IsNullOrEmpty(message), "Esporta Xlsx: " + result + " without a message");
            try
            {
                return new XLWorkbook(new MemoryStream(File.ReadAllBytes(file)));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void CopiaProprietaCopiesTheChosenValueOfTheSelection()
        {
            Session.Open();
            // Nothing selected: the button is greyed.
            Session.Host.Select(new long[0]);
            Assert.Null(Session.Press("Copia proprietà"));

            Session.Host.Select(new long[] { 1001 });
            List<string> nodes = null;
            string copied = null;
            using (new Dialogs(f =>
            {
                if (Dialogs.AllControls(f).OfType<ProgressBar>().First().Visible)
                    return; // still filling the tree
                TreeView tree = Dialogs.AllControls(f).OfType<TreeView>().First();
                nodes = Nodes(tree.Nodes).Select(n => n.Text).ToList();
                tree.SelectedNode = Nodes(tree.Nodes).FirstOrDefault(n => n.Text.StartsWith("Lunghezza : "));
                Press(f, "Copia");
                copied = Clipboard.GetText();
                Press(f, "Chiudi");
            }))
                Assert.Equal(Result.Succeeded, Session.Press("Copia proprietà"));
            Assert.Contains("Elementi selezionati: 1", nodes);
            Assert.Contains("Elemento: Muro in laterizio 30 cm", nodes);
            // The wall is 16.4 ft long, shown and copied in the model's length unit, the metre.
            Assert.Contains("Lunghezza : 5", nodes);
            Assert.Equal("5", copied);
            // An integer parameter, and one of another kind shown as Revit shows it (its level).
            Assert.Contains("Numero strati : 2", nodes);
            Assert.Contains("Vincolo di base : Piano terra", nodes);
        }

        private const string Riepilogo = "Elementi del disegno collegati a Mosaico";

        [Fact]
        public void ElementiCollegatiListsLinkedElementsAndSelectsTheChosenOne()
        {
            Session.Open();
            Session.Host.Select(new long[0]);
            List<string> istanze = null, tutti = null, tipi = null, altri = new List<string>();
            using (new Dialogs(f =>
            {
                if (f.Text != Riepilogo)
                {
                    altri.Add(f.Text + ": " + MessageText(f));
                    f.Close();
                    return;
                }
                CheckedListBox filtri = Dialogs.AllControls(f).OfType<CheckedListBox>().First();
                if (!filtri.GetItemChecked(4))
                    return; // not shown yet: the filters are set when it is
                DataGridView grid = Dialogs.AllControls(f).OfType<DataGridView>().First();
                ComboBox riepilogo = Dialogs.AllControls(f).OfType<ComboBox>().First();
                istanze = Rows(grid, 5);
                filtri.SetItemChecked(0, true); // "Elementi senza dati"
                tutti = Rows(grid, 5);
                filtri.SetItemChecked(0, false);
                riepilogo.SelectedIndex = 1; // "Tipi": id and number of instances
                tipi = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + ":" + r.Cells[1].Value).ToList();
                riepilogo.SelectedIndex = 0;
                grid.ClearSelection();
                grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells[5].Value.ToString().EndsWith("(ID: 1002)")).Selected = true;
                Press(f, "OK");
            }))
                Session.Succeeds("Elementi collegati");
            // 1001 has data through its type, 1002 its own; the floor has none.
            Assert.Equal(new[] { "Muro in laterizio 30 cm (ID: 1001)", "Muro in laterizio 30 cm (ID: 1002)" }, istanze);
            Assert.Equal(new[] { "Muro in laterizio 30 cm (ID: 1001)", "Muro in laterizio 30 cm (ID: 1002)", "Solaio in laterocemento 25 cm (ID: 1101)" }, tutti);
            Assert.Equal(new[] { "500:2" }, tipi);
            Assert.Equal(new long[] { 1002 }, Selected());
            // Nothing else, such as an image of the dialog that can't be loaded.
            Assert.Empty(altri);
        }

        [Fact]
        public void ElementiCollegatiEliminaDatiClearsTheDataOfTheSelectedInstance()
        {
            Session.Open();
            string tipo = Session.Value(500, "Mosaico - Riferimenti Tipi");
            int step = 0;
            string question = null;
            using (new Dialogs(f =>
            {
                if (f.Text == "Elimina dati")
                {
                    question = MessageText(f);
                    Press(f, "Yes");
                    return;
                }
                if (f.Text != Riepilogo)
                {
                    f.Close();
                    return;
                }
                CheckedListBox filtri = Dialogs.AllControls(f).OfType<CheckedListBox>().First();
                DataGridView grid = Dialogs.AllControls(f).OfType<DataGridView>().First();
                if (step == 0 && filtri.GetItemChecked(4))
                {
                    grid.ClearSelection();
                    grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells[5].Value.ToString().EndsWith("(ID: 1002)")).Selected = true;
                    step = 1;
                    // Clicked from the dialog's own loop, so the question it asks is answered here.
                    f.BeginInvoke((Action)(() => Press(f, "Elimina Dati...")));
                }
                else if (step == 1 && question != null && Application.OpenForms.Cast<Form>().All(x => x.Text != "Elimina dati"))
                {
                    step = 2;
                    Press(f, "OK");
                }
            }))
                Session.Succeeds("Elementi collegati");
            Assert.Equal("Eliminare tutti i dati di Mosaico associati alle ISTANZE delle righe selezionate nella tabella?", question);
            Assert.Equal("", Session.Value(1002, "Mosaico - Riferimenti Elementi"));
            Assert.Equal(tipo, Session.Value(500, "Mosaico - Riferimenti Tipi"));
        }

        [Fact]
        public void AggiornaFormulePrefixesParameterNamesOnlyWhenConfirmed()
        {
            Session.Open();
            // Formulas written with the bare parameter names, as Mosaico wrote them before the
            // names carried their group.
            string elemento = "[1!A!1!§0|1002|1|12|\"Lunghezza\"| | | | ";
            string tipo = "[1!A!0!§0|1001|1|38\\d50|\"Area\"| | | | ";
            Session.Host.SetParameter(1002, "Mosaico - Riferimenti Elementi", elemento);
            Session.Host.SetParameter(500, "Mosaico - Riferimenti Tipi", tipo);

            using (new Dialogs(f => Press(f, "No")))
                Assert.Equal(Result.Cancelled, Session.Press("Aggiorna formule"));
            Assert.Equal(elemento, Session.Value(1002, "Mosaico - Riferimenti Elementi"));

            List<string> seen = new List<string>();
            using (new Dialogs(f =>
            {
                seen.Add(f.Text + ": " + MessageText(f));
                Press(f, f.Text == "Conferma" ? "Yes" : "OK");
            }))
                Assert.Equal(Result.Succeeded, Session.Press("Aggiorna formule"));
            Assert.Equal(elemento.Replace("\"Lunghezza\"", "\"Dimensioni-Lunghezza\""), Session.Value(1002, "Mosaico - Riferimenti Elementi"));
            Assert.Equal(tipo.Replace("\"Area\"", "\"Dimensioni-Area\""), Session.Value(500, "Mosaico - Riferimenti Tipi"));
            Assert.Contains("Aggiornamento formule: Aggiornamento formule concluso" + Environment.NewLine + Environment.NewLine
                + "Sono state aggiornate le formule di 2 elementi del disegno di Revit", seen);
        }

        [Fact]
        public void RigeneraCommitsAndLeavesTheModelEditable()
        {
            Session.Open();
            Assert.Equal(Result.Succeeded, Session.Press("Rigenera"));
            // Its transaction is closed: the user's next edit goes through.
            Assert.Equal(TransactionStatus.Committed, Session.Host.SetParameter(1001, "Commenti", "dopo"));
        }

        [Fact]
        public void LanciaMosaicoStartsMosaicoBesideTheServer()
        {
            Session.Open();
            // The server announces its path over XDMessaging when it is created.
            Session.Host.Idle(1);
            int[] before = MosaicoProcesses();
            Assert.Equal(Result.Succeeded, Session.Press("Lancia Mosaico"));
            int[] started = WaitFor(() => MosaicoProcesses().Except(before).ToArray(), a => a.Length > 0);
            foreach (int pid in started)
                Process.GetProcessById(pid).Kill();
            Assert.Single(started);
        }

        [Fact]
        public void MosaicoSelectElementsSelectsTheIdsFoundInTheModel()
        {
            Session.Open();
            Session.Host.Select(new long[0]);
            XDBroadcast.SendToChannel("selectElements", "1001|x|1101|99999");
            Assert.Equal(new long[] { 1001, 1101 }, WaitFor(Selected, s => s.Length > 0));
        }

        [Fact]
        public void MosaicoIsolateRequestsIsolateInTheActiveViewAndReset()
        {
            Session.Open();
            Autodesk.Revit.DB.View view = Session.Host.Document.ActiveView;
            XDBroadcast.SendToChannel("isolateElements", "1001|1002");
            Assert.Equal(new long[] { 1001, 1002 }, WaitFor(() => view.TemporaryIsolatedElementIds.Select(i => i.Value).ToArray(), a => a.Length > 0));

            // A new request replaces the isolation: here the category of the floor.
            XDBroadcast.SendToChannel("isolateCategoryByElementId", "1101");
            Assert.Equal(new[] { (long)BuiltInCategory.OST_Floors }, WaitFor(() => view.TemporaryIsolatedCategoryIds.Select(i => i.Value).ToArray(), a => a.Length > 0));
            Assert.Empty(view.TemporaryIsolatedElementIds);

            XDBroadcast.SendToChannel("resetHideIsolate", "");
            Assert.Empty(WaitFor(() => view.TemporaryIsolatedCategoryIds.ToArray(), a => a.Length == 0));
        }

        [Fact]
        public void ShutdownEndsNoProcessButTheAnnouncedServer()
        {
            Session.Open();
            // A process that is not Mosaico's server is announced as the server's.
            Process other = Process.Start("sleep", "30");
            try
            {
                XDBroadcast.SendToChannel("setReviServerProccessId", other.Id.ToString());
                Session.Host.Idle(1);
                new CSReviMessage().OnReviLinkShutdown();
                Assert.False(other.WaitForExit(500));
            }
            finally
            {
                if (!other.HasExited) other.Kill();
            }
        }

        // ------------------------------------------------------------ helpers

        /// <summary>Clicks the button of a dialog with this text.</summary>
        private static void Press(Form form, string text)
        {
            Dialogs.AllControls(form).OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();
        }

        /// <summary>The text of a message box, which Mono draws rather than puts in a control.</summary>
        private static string MessageText(Form form)
        {
            FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return field == null ? "" : (string)field.GetValue(form);
        }

        private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in Nodes(node.Nodes))
                    yield return child;
            }
        }

        private static List<string> Rows(DataGridView grid, int column)
        {
            return grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[column].Value)).ToList();
        }

        private static long[] Selected()
        {
            return Session.Host.UIControlledApp.UIApplication.ActiveUIDocument.Selection.GetElementIds().Select(i => i.Value).ToArray();
        }

        /// <summary>Stays idle until the value is as wanted, at most 10 seconds; gives the last value.</summary>
        private static T WaitFor<T>(Func<T> value, Func<T, bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            T current = value();
            while (!done(current) && DateTime.Now < end)
            {
                Session.Host.Idle(0.2);
                current = value();
            }
            return current;
        }

        /// <summary>The Mosaico.exe processes of the test folder that this process started.</summary>
        private static int[] MosaicoProcesses()
        {
            string exe = Path.Combine(Session.Folder, "Mosaico.exe");
            int self = Process.GetCurrentProcess().Id;
            List<int> found = new List<int>();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(dir), out pid))
                    continue;
                try
                {
                    string stat = File.ReadAllText(Path.Combine(dir, "stat"));
                    int parent = int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
                    if (parent == self && File.ReadAllText(Path.Combine(dir, "cmdline")).Contains(exe))
                        found.Add(pid);
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
            return found.ToArray();
        }
    }
}
