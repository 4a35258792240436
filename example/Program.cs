using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.UI;

namespace ReviLink2k25n.Example
{
    /// <summary>
    /// ReviLinkExample model.json [step ...], steps:
    ///   premi "caption"           presses a ribbon button
    ///   seleziona 301,302         selects elements by id
    ///   imposta 301 "name" value  changes a parameter of an element
    ///   attendi 3                 stays idle 3 seconds, then prints the "Importo totale" box
    ///   invio                     presses Enter in the "Importo totale" box
    ///   esporta                   exports
    ///   salva out.json            saves as a file
    ///   apri altro.json           opens another model, which becomes the active one
    ///   nuovo                     creates a new project and shows its view
    ///   vista                     prints the selection and the active view's temporary isolation
    /// The add-in is the one named by ReviLink2k25n.addin beside this program; after the steps the
    /// open models are closed and Revit shuts down.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("uso: ReviLinkExample modello.json [premi \"caption\" | seleziona id,id | imposta id \"parametro\" valore | attendi secondi | invio | esporta | salva file | apri modello.json | nuovo | vista] ...");
                return 2;
            }

            RevitHost host = new RevitHost();
            string manifest = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReviLink2k25n.addin");
            Console.WriteLine("avvio " + manifest + ": " + host.Start(manifest));
            host.Open(args[0]);
            Console.WriteLine("aperto " + args[0]);

            int i = 1;
            while (i < args.Length)
            {
                string step = args[i++];
                switch (step)
                {
                    case "premi":
                        string caption = args[i++];
                        Console.WriteLine("premi \"" + caption + "\"");
                        string message;
                        Result? result = host.Press(caption, out message);
                        Console.WriteLine(result == null ? "  non disponibile" : "  " + result + (string.IsNullOrEmpty(message) ? "" : ": " + message));
                        break;
                    case "seleziona":
                        string ids = args[i++];
                        Console.WriteLine("seleziona " + ids);
                        host.Select(ids.Split(',').Select(long.Parse));
                        break;
                    case "imposta":
                        long id = long.Parse(args[i++]);
                        string name = args[i++];
                        string value = args[i++];
                        Console.WriteLine("imposta " + id + " \"" + name + "\" " + value);
                        Console.WriteLine("  " + host.SetParameter(id, name, value));
                        break;
                    case "attendi":
                        string seconds = args[i++];
                        Console.WriteLine("attendi " + seconds);
                        host.Idle(double.Parse(seconds, System.Globalization.CultureInfo.InvariantCulture));
                        Console.WriteLine("  Importo totale: " + host.ImportoTotale);
                        break;
                    case "invio":
                        Console.WriteLine("invio");
                        host.Enter();
                        break;
                    case "esporta":
                        Console.WriteLine("esporta");
                        host.Export();
                        break;
                    case "salva":
                        string path = args[i++];
                        Console.WriteLine("salva " + path);
                        host.SaveAs(path);
                        break;
                    case "apri":
                        string model = args[i++];
                        host.Open(model);
                        Console.WriteLine("aperto " + model);
                        break;
                    case "nuovo":
                        Console.WriteLine("nuovo: " + host.New().Title);
                        break;
                    case "vista":
                        Console.WriteLine("vista");
                        UIDocument uiDoc = host.UIControlledApp.UIApplication.ActiveUIDocument;
                        Autodesk.Revit.DB.View view = uiDoc.ActiveView;
                        Console.WriteLine("  selezionati: " + string.Join(",", uiDoc.Selection.GetElementIds().Select(e => e.Value)));
                        Console.WriteLine("  elementi isolati: " + string.Join(",", view.TemporaryIsolatedElementIds.Select(e => e.Value)));
                        Console.WriteLine("  categorie isolate: " + string.Join(", ", view.TemporaryIsolatedCategoryIds.Select(c => Autodesk.Revit.DB.Category.GetCategory(uiDoc.Document, c).Name)));
                        break;
                    default:
                        Console.Error.WriteLine("passo sconosciuto: " + step);
                        return 2;
                }
            }

            host.Close();
            Console.WriteLine("chiuso");
            Console.WriteLine("fine: " + host.Shutdown());
            return 0;
        }
    }
}
