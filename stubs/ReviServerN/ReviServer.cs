// Stand-in for ReviServerN, the automation server of Mosaico (a COM server, not served here). It reads each
// request file as the add-in writes it and writes into the same file, in code page 1252, the answer the
// add-in's readers expect. Its own files are in its folder:
//   Listino.txt  price list, one "tipoDb|idArticolo|prezzo" a line ('.' decimal point);
//   Scelta.txt   what Mosaico's user picks on AssignDataToElems: line 1 the data string for the elements,
//                line 2 the data string for their types, lines 3-10 the eight text fields (";|" a line break);
//   Sostituzioni.txt  the items Mosaico's user has replaced in its archives, one "old=new" a line: an
//                article "tipoDb|idArticolo|idTipologia", a specification "tipoDb|guid"; generating the
//                computo or the capitolato hands back the replacements of the items it was sent;
//   Documenti/   the documents written by the licensed operations.
// The licensed operations answer 3, as an unlicensed Mosaico does, unless code sets Licensed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using TheCodeKing.Net.Messaging;

namespace ReviServerN.Stub
{
    public class ReviServer : Application
    {
        /// <summary>
        /// Only a test's own call sets it: no setting, file or date does.
        /// </summary>
        public static bool Licensed { get; set; }

        private static readonly Encoding Cp1252 = Encoding.GetEncoding(1252);
        private static readonly string Folder = Path.GetDirectoryName(typeof(ReviServer).Assembly.Location);
        private static readonly string OutputFolder = Path.Combine(Folder, "Documenti");

        public ReviServer()
        {
            // As the server does: the add-in finds Mosaico.exe in the folder of this path.
            XDBroadcast.SendToChannel("setReviServerNPath", typeof(ReviServer).Assembly.Location);
        }

        // Records: 1 / type UniqueId / type articles / element UniqueId / element articles, then 0.
        // Answer: 1 / type UniqueId / type cost / element UniqueId / element amount (type cost included), then 0.
        public void RicalcolaElementi(string strInfosFileName, ref uint pOperationResult)
        {
            Lines request = new Lines(strInfosFileName);
            Dictionary<string, double> prezzi = Listino();
            List<string> answer = new List<string>();
            while (request.Next() == "1")
            {
                string tipo = request.Next();
                double costoTipo = Costo(request.Next(), prezzi);
                string elemento = request.Next();
                double importo = costoTipo + Costo(request.Next(), prezzi);
                answer.AddRange(new[] { "1", tipo, costoTipo.ToString(CultureInfo.InvariantCulture), elemento, importo.ToString(CultureInfo.InvariantCulture) });
            }
            answer.Add("0");
            Write(strInfosFileName, answer);
            pOperationResult = 1;
        }

        // The whole request is read before returning 1; a moment later, once the user has picked, the file
        // is overwritten with one 21-line record per element. Without Scelta.txt the ids are left empty, so
        // the elements and types keep their data.
        public void AssignDataToElems(string strInfosFileName, ref uint pOperationResult)
        {
            Lines request = new Lines(strInfosFileName);
            request.SkipList(4); // livelli
            request.SkipList(2); // fasi
            string scelta = Path.Combine(Folder, "Scelta.txt");
            string[] picked = File.Exists(scelta) ? File.ReadAllLines(scelta, Cp1252) : new string[0];
            string Picked(int i) => i < picked.Length ? picked[i] : "";
            string[] campi = Enumerable.Range(2, 8).Select(Picked).ToArray();
            List<string> reply = new List<string>();
            while (request.Next() == "1")
            {
                string elemento = request.Next();
                request.Skip(3);     // id, commento, famiglia
                request.SkipList(2); // categorie
                request.Skip(4);     // livello, fase di creazione, fase di demolizione, workset
                request.SkipList(2); // parametri Mosaico
                request.Skip(1);     // materiali
                request.SkipList(2); // attributi
                request.Skip(4);     // dati dell'elemento
                string tipo = request.Next();
                request.Skip(5);     // nome del tipo, dati del tipo
                reply.Add("1");
                reply.Add(Picked(1) == "" ? "" : tipo);
                reply.Add(Picked(1));
                reply.AddRange(campi);
                reply.Add(Picked(0) == "" ? "" : elemento);
                reply.Add(Picked(0));
                reply.AddRange(campi);
            }
            reply.Add("0");
            pOperationResult = 1;
            new Thread(() => { Thread.Sleep(1000); Write(strInfosFileName, reply); }) { IsBackground = true }.Start();
        }

        // Computo: the request kept as Documenti/Computo.txt; answer: the replaced articles sent (old tipoDb,
        // idTipologia, idArticolo, new tipoDb, idArticolo, idTipologia), then the elements.
        public void GeneraCmpCnt(string strInfosFileName, ref uint pOperationResult)
        {
            if (!Licensed) { pOperationResult = 3; return; }
            Keep(strInfosFileName, "Computo.txt");
            Lines request = new Lines(strInfosFileName);
            request.SkipList(4); // livelli
            request.SkipList(2); // fasi
            Dictionary<string, string> sostituzioni = Sostituzioni();
            HashSet<string> sostituiti = new HashSet<string>();
            List<string> remap = new List<string>();
            List<string> answer = new List<string>();
            while (request.Next() == "1")
            {
                string elemento = request.Next();
                string id = request.Next();
                request.Skip(2);     // commento, famiglia
                request.SkipList(2); // categorie
                request.Skip(4);     // livello, fase di creazione, fase di demolizione, workset
                request.SkipList(2); // parametri Mosaico
                request.Skip(2);     // parti
                string articoli = request.Next();
                request.Skip(2);     // tipo, nome del tipo
                foreach (string[] f in Articoli(articoli).Concat(Articoli(request.Next())))
                {
                    string vecchio = string.Join("|", f.Take(3));
                    if (sostituzioni.TryGetValue(vecchio, out string nuovo) && sostituiti.Add(vecchio))
                    {
                        string[] n = nuovo.Split('|');
                        remap.AddRange(new[] { "1", f[0], f[2], f[1], n[0], n[1], n[2] });
                    }
                }
                answer.AddRange(new[] { "1", elemento, id });
            }
            answer.Add("0");
            remap.Add("0");
            Write(strInfosFileName, remap.Concat(answer));
            pOperationResult = 1;
        }

        // Sicurezza: the request kept as Documenti/Sicurezza.txt; no answer is read.
        public void GeneraSic(string strInfosFileName, ref uint pOperationResult)
        {
            if (!Licensed) { pOperationResult = 3; return; }
            Keep(strInfosFileName, "Sicurezza.txt");
            pOperationResult = 1;
        }

        // Capitolato: the request kept as Documenti/Capitolato.txt; answer: the replaced specifications sent
        // (old tipoDb, guid, new tipoDb, guid).
        public void GeneraCap(string strInfosFileName, ref uint pOperationResult)
        {
            if (!Licensed) { pOperationResult = 3; return; }
            Keep(strInfosFileName, "Capitolato.txt");
            Lines request = new Lines(strInfosFileName);
            Dictionary<string, string> sostituzioni = Sostituzioni();
            List<string> answer = new List<string>();
            while (request.Next() == "1")
            {
                string tipoDb = request.Next();
                string guid = request.Next();
                if (sostituzioni.TryGetValue(tipoDb + "|" + guid, out string nuovo))
                    answer.AddRange(new[] { "1", tipoDb, guid }.Concat(nuovo.Split('|')));
            }
            answer.Add("0");
            Write(strInfosFileName, answer);
            pOperationResult = 1;
        }

        // Manutenzione: the request kept as Documenti/Manutenzione.txt; no answer is read.
        public void GeneraMan(string strInfosFileName, ref uint pOperationResult)
        {
            if (!Licensed) { pOperationResult = 3; return; }
            Keep(strInfosFileName, "Manutenzione.txt");
            pOperationResult = 1;
        }

        // The QS file kept as Documenti/QS.txt, for ImportQS.
        public void ExportQS(string strInfosFileName, ref uint pOperationResult)
        {
            if (!Licensed) { pOperationResult = 3; return; }
            Keep(strInfosFileName, "QS.txt");
            pOperationResult = 1;
        }

        // Answers the types of the elements of Documenti/QS.txt, whose data the add-in writes into the types:
        // 1 / kind / UniqueId / name / family / data string, then 0.
        public void ImportQS(string strInfosFileName, ref uint pOperationResult)
        {
            if (!Licensed) { pOperationResult = 3; return; }
            List<string> answer = new List<string>();
            string qs = Path.Combine(OutputFolder, "QS.txt");
            if (File.Exists(qs))
            {
                Lines file = new Lines(qs);
                file.SkipList(4); // livelli
                file.SkipList(2); // fasi
                while (file.Next() == "1")
                {
                    file.Skip(4);     // tipo, UniqueId, nome, famiglia dell'elemento
                    file.SkipList(2); // categorie
                    file.Skip(3);     // livello, fase di creazione, fase di demolizione
                    file.SkipList(2); // parametri
                    file.Skip(4);     // dati dell'elemento
                    string uniqueId = file.Next();
                    answer.Add("1");
                    answer.Add(file.Next());                                             // tipo
                    answer.Add(uniqueId);
                    answer.AddRange(Enumerable.Range(0, 2).Select(i => file.Next()));   // nome, famiglia
                    answer.Add(string.Concat(Enumerable.Range(0, 4).Select(i => file.Next()))); // dati del tipo
                }
            }
            answer.Add("0");
            Write(strInfosFileName, answer);
            pOperationResult = 1;
        }

        private static void Keep(string strInfosFileName, string name)
        {
            Directory.CreateDirectory(OutputFolder);
            File.Copy(strInfosFileName, Path.Combine(OutputFolder, name), true);
        }

        // In one write, so the add-in's watcher never sees half an answer.
        private static void Write(string path, IEnumerable<string> lines)
        {
            File.WriteAllBytes(path, Cp1252.GetBytes(string.Join("\r\n", lines) + "\r\n"));
        }

        private static Dictionary<string, double> Listino()
        {
            Dictionary<string, double> prezzi = new Dictionary<string, double>();
            string listino = Path.Combine(Folder, "Listino.txt");
            if (File.Exists(listino))
            {
                foreach (string line in File.ReadAllLines(listino, Cp1252))
                {
                    string[] f = line.Split('|');
                    if (f.Length == 3 && double.TryParse(f[2], NumberStyles.Float, CultureInfo.InvariantCulture, out double prezzo))
                        prezzi[f[0].Trim() + "|" + f[1].Trim()] = prezzo;
                }
            }
            return prezzi;
        }

        private static Dictionary<string, string> Sostituzioni()
        {
            Dictionary<string, string> sostituzioni = new Dictionary<string, string>();
            string file = Path.Combine(Folder, "Sostituzioni.txt");
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file, Cp1252))
                {
                    string[] f = line.Split('=');
                    if (f.Length == 2)
                        sostituzioni[f[0].Trim()] = f[1].Trim();
                }
            }
            return sostituzioni;
        }

        // The items of an article section "[1!A!1!§tipoDb|idArticolo|idTipologia|PU|Lun|Lar|Alt|Qta|FmtQta§...".
        private static IEnumerable<string[]> Articoli(string articoli)
        {
            return articoli.Split('§').Select(articolo => articolo.Split('|')).Where(f => f.Length == 9);
        }

        // Each article adds unit price (PU, else the price list) times quantity (Qta, else the product of
        // the Lun, Lar, Alt given).
        private static double Costo(string articoli, Dictionary<string, double> prezzi)
        {
            double costo = 0;
            foreach (string[] f in Articoli(articoli))
            {
                double prezzo;
                if (f[3].Trim() != "")
                    prezzo = Formula(f[3]);
                else
                    prezzi.TryGetValue(f[0] + "|" + f[1], out prezzo);
                double quantita = 1;
                if (f[7].Trim() != "")
                    quantita = Formula(f[7]);
                else
                    foreach (string misura in f.Skip(4).Take(3).Where(m => m.Trim() != ""))
                        quantita *= Formula(misura);
                costo += prezzo * quantita;
            }
            return costo;
        }

        // + - * / and brackets over numbers with "\d" or '.' as decimal point; [comments] are dropped.
        // A formula that cannot be read counts 0.
        private static double Formula(string formula)
        {
            string s = Regex.Replace(formula.Replace("\\d", "."), @"\[[^\]]*\]|\s", "");
            int p = 0;
            double Somma()
            {
                double v = Prodotto();
                while (p < s.Length && (s[p] == '+' || s[p] == '-'))
                    v = s[p++] == '+' ? v + Prodotto() : v - Prodotto();
                return v;
            }
            double Prodotto()
            {
                double v = Fattore();
                while (p < s.Length && (s[p] == '*' || s[p] == '/'))
                    v = s[p++] == '*' ? v * Fattore() : v / Fattore();
                return v;
            }
            double Fattore()
            {
                if (s[p] == '-') { p++; return -Fattore(); }
                if (s[p] == '+') { p++; return Fattore(); }
                if (s[p] == '(')
                {
                    p++;
                    double v = Somma();
                    if (s[p++] != ')') throw new FormatException();
                    return v;
                }
                int start = p;
                while (p < s.Length && (char.IsDigit(s[p]) || s[p] == '.'))
                    p++;
                return double.Parse(s.Substring(start, p - start), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
            }
            try
            {
                double risultato = Somma();
                return p == s.Length ? risultato : 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        // The lines of an exchange file, read in order; past the end every line is empty.
        private class Lines
        {
            private readonly string[] _lines;
            private int _next;

            public Lines(string path)
            {
                _lines = File.ReadAllLines(path, Cp1252);
            }

            public string Next() => _next < _lines.Length ? _lines[_next++] : "";

            public void Skip(int count)
            {
                for (int i = 0; i < count; i++)
                    Next();
            }

            // A list of records "1" followed by recordLines lines, ended by a line that is not "1".
            public void SkipList(int recordLines)
            {
                while (Next() == "1")
                    Skip(recordLines);
            }
        }
    }
}
