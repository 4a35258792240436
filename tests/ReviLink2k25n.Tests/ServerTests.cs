using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.Revit.UI;
using ReviServerN.Stub;
using Xunit;

namespace ReviLink2k25n.Tests
{
    /// <summary>
    /// The add-in's exchanges with Mosaico's server, through the server stand-in (stubs/ReviServerN),
    /// on Models/Server.json: walls 1001 and 1002 of wall type 500 (two layers). The type has an article,
    /// a specification, a safety and a maintenance item. Wall 1001 inherits the type's articles and not
    /// its safety; wall 1002 inherits its safety and not its articles. Part 1201 is made of both walls.
    /// </summary>
    public class ServerTests
    {
        private const string Licence = "Questa operazione richiede seriale d'abilitazione e protezione hardware";
        private static readonly Encoding Cp1252 = Encoding.GetEncoding(1252);

        [Fact]
        public void IdleRecalculationGivesTotalAndCost()
        {
            Session.Open("Server.json");
            Session.Host.Idle(2.5);
            // 1001: 38.50 x 15 m² (type) + 12 x 5 m = 637.50; 1002 does not inherit: 5 x 2 = 10.
            Assert.Equal("€ 647,50", Session.Host.ImportoTotale);
        }

        [Fact]
        public void AssignmentIsWrittenBackToElementAndType()
        {
            Session.Open("Server.json");
            const string elemento = "[1!A!0!§0|7|3|2| | | |4| ";
            const string tipo = "[1!A!0!§0|8|3|1\\d5| | | |2| ";
            using (StandInFile("Scelta.txt", elemento, tipo, "", "", "", "", "", "", "", ""))
            {
                Session.Host.Select(new long[] { 1002 });
                Session.Succeeds("Assegna");
                // The stand-in answers a second later; the watcher sees it and the next idle applies it.
                Session.Host.Idle(3);
            }
            Assert.Equal(elemento, Session.Value(1002, "Mosaico - Riferimenti Elementi"));
            Assert.Equal(tipo, Session.Value(500, "Mosaico - Riferimenti Tipi"));
        }

        [Fact]
        public void AssignRequestHoldsAllLayersOfWallTypeAndPartsOfOneType()
        {
            Session.Open("Server.json");
            string wall = Session.Element(1001).UniqueId;
            DateTime start = DateTime.UtcNow.AddSeconds(-1);
            // With the walls, part 1201 made of both: its sources are of one type and category.
            Session.Host.Select(new long[] { 1001, 1002, 1201 });
            List<string> seen;
            using (Dialogs warnings = new Dialogs(f => f.Close()))
            {
                Session.Succeeds("Assegna");
                seen = warnings.Seen;
            }
            Assert.Empty(seen);
            // The request the stand-in was handed, read before its reply overwrites it a second later.
            string[] request = Directory.GetFiles(Path.GetTempPath(), "tmp*.tmp")
                .Where(f => File.GetLastWriteTimeUtc(f) >= start)
                .Select(f => File.ReadAllLines(f, Cp1252))
                .First(lines => lines.Contains(wall) && lines.Contains("WallType"));
            // Let the reply (no data picked) come and be applied.
            System.Threading.Thread.Sleep(1500);
            Session.Host.Idle(2);
            // One layer record per layer of type 500, each ending with the type's class name.
            Assert.Equal(2, request.Count(l => l == "WallType"));
            Assert.Contains(Session.Element(1201).UniqueId, request);
        }

        [Fact]
        public void LicensedCommandsAreRefusedWithoutLicence()
        {
            Session.Open("Server.json");
            string[] captions = { "Genera computo", "Genera capitolato", "Genera sicurezza", "Genera manutenzione", "Esporta QS", "Importa QS" };
            List<string> seen = new List<string>();
            foreach (string caption in captions)
            {
                string message;
                Result? result = Session.Press(caption, out message);
                seen.Add(caption + ": " + result + " " + message);
            }
            Assert.Equal(captions.Select(c => c + ": Failed " + Licence), seen);
        }

        [Fact]
        public void GeneraComputoAppliesArticleReplacements()
        {
            Session.Open("Server.json");
            using (Licensed())
            using (StandInFile("Sostituzioni.txt", "0|1001|1=1|2001|3", "0|1003|2=1|2003|4"))
            {
                Session.Succeeds("Genera computo");
            }
            Assert.StartsWith("[1!A!0!§1|2001|3|38\\d50|", Session.Value(500, "Mosaico - Riferimenti Tipi"));
            Assert.Equal("[1!A!0!§1|2003|4|5|2| | | | ", Session.Value(1002, "Mosaico - Riferimenti Elementi"));
        }

        [Fact]
        public void GeneraCapitolatoAppliesSpecificationReplacements()
        {
            Session.Open("Server.json");
            using (Licensed())
            using (StandInFile("Sostituzioni.txt", "0|6a4e2c1b-0d3f-4e5a-9b8c-7d6e5f4a3b21=1|9f8e7d6c-5b4a-4321-8fed-cba987654321"))
            {
                Session.Succeeds("Genera capitolato");
            }
            Assert.Contains("[1!C!0!§1|9f8e7d6c-5b4a-4321-8fed-cba987654321[", Session.Value(500, "Mosaico - Riferimenti Tipi"));
        }

        [Fact]
        public void SafetyRequestCarriesTypeSafetyOnlyWhenInherited()
        {
            Session.Open("Server.json");
            string[] request;
            using (Licensed())
            {
                Session.Succeeds("Genera sicurezza");
                request = File.ReadAllLines(Path.Combine(Documenti, "Sicurezza.txt"), Cp1252);
            }
            // Per element: ..., its safety, type UniqueId, type name, the type's safety when inherited.
            string TypeSafety(long id)
            {
                int at = Array.IndexOf(request, Session.Element(id).UniqueId);
                return request[Array.IndexOf(request, Session.Element(500).UniqueId, at) + 2];
            }
            Assert.Equal("", TypeSafety(1001));
            Assert.Equal("[1!S!0!§0|5b3d1a0c-9e2f-4d4b-8a7c-6c5d4e3f2a10", TypeSafety(1002));
        }

        [Fact]
        public void ImportQSWritesEditedData()
        {
            Session.Open("Server.json");
            string tipo = Session.Value(500, "Mosaico - Riferimenti Tipi");
            using (Licensed())
            {
                Session.Succeeds("Esporta QS");
                // Mosaico's user edits the type's article in the QS file.
                string qs = Path.Combine(Documenti, "QS.txt");
                File.WriteAllText(qs, File.ReadAllText(qs, Cp1252).Replace("§0|1001|1|38\\d50|", "§0|1001|1|40|"), Cp1252);
                Session.Succeeds("Importa QS");
            }
            Assert.Contains("§0|1001|1|38\\d50|", tipo);
            Assert.Equal(tipo.Replace("§0|1001|1|38\\d50|", "§0|1001|1|40|"), Session.Value(500, "Mosaico - Riferimenti Tipi"));
        }

        /// <summary>The stand-in's documents (its output folder).</summary>
        internal static string Documenti { get { return Path.Combine(Session.Folder, "Documenti"); } }

        /// <summary>
        /// Licenses the stand-in until disposed (only a test's own call may), then removes the documents
        /// it wrote meanwhile.
        /// </summary>
        internal static IDisposable Licensed()
        {
            ReviServer.Licensed = true;
            return new Undo(() =>
            {
                ReviServer.Licensed = false;
                if (Directory.Exists(Documenti))
                    Directory.Delete(Documenti, true);
            });
        }

        /// <summary>A file of the stand-in's, in its folder, until disposed.</summary>
        internal static IDisposable StandInFile(string name, params string[] lines)
        {
            string path = Path.Combine(Session.Folder, name);
            File.WriteAllLines(path, lines, Cp1252);
            return new Undo(() => File.Delete(path));
        }

        private sealed class Undo : IDisposable
        {
            private readonly Action _undo;
            public Undo(Action undo) { _undo = undo; }
            public void Dispose() { _undo(); }
        }
    }
}
