using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ReviLink2k25n.Example;
using Xunit;

namespace ReviLink2k25n.Tests
{
    /// <summary>
    /// The add-in's start (ribbon, application events, cost toggle, updater), recalculation of a
    /// changed type and the unique ids written on export. In Esempio.json the wall type 500 prices 38.50 a square
    /// metre of each wall (walls of 15 and 12 m²) and wall 1002 adds 12 a metre of its 4 m length:
    /// 577.50 + 510.00 = 1087.50.
    /// </summary>
    public class StartupTests
    {
        private static readonly string[] Commands =
        {
            "CSCmdInit", "CSCmdMosaico", "CSCmdOpzioni", "CSCmdAssocia", "CSCmdElemsReport", "CSCmdCopia",
            "CSCmdConvertFrm", "CSCmdParametri", "CSCmdGeneraCmpCnt", "CSCmdGeneraCap", "CSCmdGeneraSic",
            "CSCmdGeneraMan", "CSCmdExportQS", "CSCmdImportQS", "CSCmdExportXlsx", "CSCmdGenera", "CSCmdParametroCosto",
        };

        [Fact]
        public void StartupBuildsRibbonAndSubscribesEvents()
        {
            Session.Open();
            // The tab holds a button for each command, each naming a command and an availability class.
            PushButton[] buttons = Session.Host.Buttons().ToArray();
            Assert.Equal(Commands.Select(c => "ReviLink2k25n." + c).OrderBy(c => c), buttons.Select(b => b.ClassName).OrderBy(c => c));
            Assert.Contains(buttons, b => b.ItemText == "Parametri Mosaico");
            RibbonPanel utilita = Session.Host.UIControlledApp.GetRibbonPanels(RevitHost.TabName).Single(p => p.Name == "Utilità");
            Assert.Contains(utilita.GetItems(), i => i is Autodesk.Revit.UI.TextBox && i.Name == "Importo totale");
            Assert.Contains(utilita.GetItems(), i => i is PushButton && i.ItemText == "Mosaico-Costo\nOff");

            // A model opened after initialisation (DocumentOpened) gets the Mosaico parameters.
            Document doc = Session.Open();
            foreach (string name in new[] { "Mosaico - Commento Elementi", "Mosaico - UniqueId", "Mosaico - Costo" })
                Assert.NotEmpty(doc.GetElement(new ElementId(1101)).GetParameters(name));
            // Its view shown (ViewActivated), the idle (Idling) writes its total.
            Session.Host.Idle(2);
            Assert.Contains("1.087,50", Session.Host.ImportoTotale);
            // An element's change (DocumentChanged) is priced again: 20 instead of 12 a metre.
            Assert.Equal(TransactionStatus.Committed, Session.Host.SetParameter(1002, "Mosaico - Riferimenti Elementi", "[1!A!1!§0|1002|1|20|\"Dimensioni-Lunghezza\"| | | | "));
            Session.Host.Idle(2);
            Assert.Contains("1.119,50", Session.Host.ImportoTotale);
        }

        [Fact]
        public void CostButtonTogglesWritingTheCostParameter()
        {
            Session.Open();
            try
            {
                // Off: the idle prices the walls but writes no cost.
                Session.Host.Idle(2);
                Assert.Equal(0.0, Cost(1001));
                Assert.Equal(Result.Succeeded, Session.Press("Mosaico-Costo Off"));
                Assert.Contains(Session.Host.Buttons(), b => b.ItemText == "Mosaico-Costo\nOn");
                // On: the next pricing (Enter rebuilds the cache) writes each wall's amount.
                Session.Host.Enter();
                Session.Host.Idle(2);
                Assert.Equal(577.5, Cost(1001), 6);
                Assert.Equal(510.0, Cost(1002), 6);
            }
            finally
            {
                if (Session.Host.Buttons().Any(b => b.ItemText == "Mosaico-Costo\nOn"))
                    Session.Press("Mosaico-Costo On");
            }
            Assert.Contains(Session.Host.Buttons(), b => b.ItemText == "Mosaico-Costo\nOff");
        }

        [Fact]
        public void ChangingAnElementWaitingForMosaicoEndsTheWait()
        {
            Session.Open();
            Session.Host.Select(new long[] { 1001 });
            const string elemento = "[1!A!0!§0|7|3|2| | | |4| ";
            using (ServerTests.StandInFile("Scelta.txt", elemento, "", "", "", "", "", "", "", "", ""))
            using (Dialogs.Click("OK"))
            {
                Assert.Equal(Result.Succeeded, Session.Press("Assegna"));
                // Mosaico answers a second later: meanwhile "Assegna" is greyed...
                Assert.False(Session.Host.Available("Assegna"));
                // ...and stays so when an element not sent changes...
                Session.Host.SetParameter(1101, "Commenti", "solaio");
                Assert.False(Session.Host.Available("Assegna"));
                // ...but not once a sent one changes.
                Session.Host.SetParameter(1001, "Commenti", "muro");
                Assert.True(Session.Host.Available("Assegna"));
                // The answer that arrives then is not written.
                Session.Host.Idle(2);
                Assert.True(string.IsNullOrEmpty(Session.Value(1001, "Mosaico - Riferimenti Elementi")));
                // Assigned again, the new wait holds until its answer arrives, and that is written.
                Assert.Equal(Result.Succeeded, Session.Press("Assegna"));
                Assert.False(Session.Host.Available("Assegna"));
                Session.Host.Idle(2);
            }
            Assert.Equal(elemento, Session.Value(1001, "Mosaico - Riferimenti Elementi"));
        }

        [Fact]
        public void ChangingATypeRecalculatesItsInstances()
        {
            Session.Open();
            Session.Host.Idle(2);
            Assert.Contains("1.087,50", Session.Host.ImportoTotale);
            // The type's price 100 instead of 38.50 a square metre: 1500 + 1200 + 48.
            Assert.Equal(TransactionStatus.Committed, Session.Host.SetParameter(500, "Mosaico - Riferimenti Tipi", "[1!A!0!§0|1001|1|100|\"Dimensioni-Area\"| | | | "));
            Session.Host.Idle(2);
            Assert.Contains("2.748,00", Session.Host.ImportoTotale);
        }

        [Fact]
        public void ExportWritesUniqueIdOfElementsWithArticles()
        {
            Session.Open();
            Session.Host.Export();
            Assert.Equal(Session.Element(1001).UniqueId, Session.Value(1001, "Mosaico - UniqueId"));
            Assert.Equal(Session.Element(1002).UniqueId, Session.Value(1002, "Mosaico - UniqueId"));
            Assert.True(string.IsNullOrEmpty(Session.Value(1101, "Mosaico - UniqueId")));
        }

        [Fact]
        public void NewProjectGetsMosaicoParameters()
        {
            Session.Open();
            // A project created after initialisation (DocumentCreated) gets them too.
            Document doc = Session.Host.New();
            foreach (string name in new[] { "Mosaico - Commento Elementi", "Mosaico - UniqueId", "Mosaico - Costo" })
                Assert.NotEmpty(doc.ProjectInformation.GetParameters(name));
        }

        private static double Cost(long id)
        {
            return Session.Element(id).GetParameters("Mosaico - Costo").Single().AsDouble();
        }
    }
}
