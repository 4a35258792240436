using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ReviLink2k25n.Example
{
    /// <summary>
    /// Revit's part, and no more: loads the add-in named by its manifest, opens models or creates a
    /// project, and does what a user does in Revit (ribbon buttons, selection, a parameter edit, idle
    /// time, the total box, export, save as, close), raising the events Revit raises.
    /// </summary>
    public class RevitHost
    {
        /// <summary>The ribbon tab the add-in creates, where the user presses its buttons.</summary>
        public const string TabName = "Mosaico - ReMo";

        public UIControlledApplication UIControlledApp { get; private set; }
        public IExternalApplication AddIn { get; private set; }
        public Document Document { get; private set; }

        /// <summary>
        /// Reads the manifest, creates its application class from its assembly (relative to the
        /// manifest) and calls OnStartup, as Revit does at start.
        /// </summary>
        public Result Start(string manifestPath)
        {
            XElement addIn = XDocument.Load(manifestPath).Root.Elements("AddIn").First(a => (string)a.Attribute("Type") == "Application");
            string assemblyPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(manifestPath)), (string)addIn.Element("Assembly"));
            Guid addInId = new Guid((string)addIn.Element("AddInId"));
            AddIn = (IExternalApplication)Assembly.LoadFrom(assemblyPath).CreateInstance((string)addIn.Element("FullClassName"));
            UIControlledApp = new UIControlledApplication(new AddInId(addInId));
            return AddIn.OnStartup(UIControlledApp);
        }

        /// <summary>
        /// Opens the model file (DocumentOpened) and shows its view (ViewActivated): it becomes the
        /// active document, and those opened before stay open.
        /// </summary>
        public Document Open(string modelPath)
        {
            Document = UIControlledApp.UIApplication.Application.OpenDocumentFile(modelPath);
            UIControlledApp.RaiseViewActivated(Document);
            return Document;
        }

        /// <summary>Creates a new project (DocumentCreated) and shows its view (ViewActivated).</summary>
        public Document New()
        {
            Document = UIControlledApp.UIApplication.Application.NewProjectDocument(UnitSystem.Metric);
            UIControlledApp.RaiseViewActivated(Document);
            return Document;
        }

        /// <summary>
        /// Presses the ribbon button with this caption (a line break in the caption may be given as
        /// a space). The availability class is asked first: a greyed button runs nothing and gives
        /// null. Otherwise the command's Result; a command that throws fails, as in Revit.
        /// </summary>
        public Result? Press(string caption, out string message)
        {
            message = "";
            if (!Available(caption))
                return null;
            PushButton button = Button(caption);
            IExternalCommand command = (IExternalCommand)Assembly.LoadFrom(button.AssemblyName).CreateInstance(button.ClassName);
            try
            {
                return command.Execute(new ExternalCommandData(UIControlledApp.UIApplication), ref message, new ElementSet());
            }
            catch (Exception ex)
            {
                message = ex.ToString();
                return Result.Failed;
            }
        }

        /// <summary>
        /// Whether the ribbon button with this caption is enabled: Revit asks its availability
        /// class, with the categories of the selection.
        /// </summary>
        public bool Available(string caption)
        {
            PushButton button = Button(caption);
            if (string.IsNullOrEmpty(button.AvailabilityClassName))
                return true;
            IExternalCommandAvailability availability = (IExternalCommandAvailability)Assembly.LoadFrom(button.AssemblyName).CreateInstance(button.AvailabilityClassName);
            return availability.IsCommandAvailable(UIControlledApp.UIApplication, SelectedCategories());
        }

        /// <summary>The push buttons of the add-in's tab, panel by panel.</summary>
        public IEnumerable<PushButton> Buttons()
        {
            return UIControlledApp.GetRibbonPanels(TabName).SelectMany(p => p.GetItems()).OfType<PushButton>();
        }

        /// <summary>Selects these elements in the active view.</summary>
        public void Select(IEnumerable<long> ids)
        {
            UIControlledApp.UIApplication.ActiveUIDocument.Selection.SetElementIds(ids.Select(id => new ElementId(id)).ToList());
        }

        /// <summary>
        /// Writes a parameter of an element, as the properties palette does, in one transaction.
        /// Numbers are read with a dot for decimals.
        /// </summary>
        public TransactionStatus SetParameter(long id, string name, string value)
        {
            Parameter parameter = Document.GetElement(new ElementId(id)).GetParameters(name).First();
            using (Transaction t = new Transaction(Document, "Modifica parametro"))
            {
                t.Start();
                switch (parameter.StorageType)
                {
                    case StorageType.Double:
                        parameter.Set(double.Parse(value, CultureInfo.InvariantCulture));
                        break;
                    case StorageType.Integer:
                        parameter.Set(int.Parse(value, CultureInfo.InvariantCulture));
                        break;
                    case StorageType.ElementId:
                        parameter.Set(new ElementId(long.Parse(value, CultureInfo.InvariantCulture)));
                        break;
                    default:
                        parameter.Set(value);
                        break;
                }
                return t.Commit();
            }
        }

        /// <summary>
        /// Stays idle: Idling every 100 ms, with Windows Forms events pumped in between so dialogs
        /// and file watchers work.
        /// </summary>
        public void Idle(double seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                UIControlledApp.RaiseIdling();
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(100);
            }
        }

        /// <summary>The "Importo totale" box of the "Utilità" panel.</summary>
        public Autodesk.Revit.UI.TextBox ImportoBox
        {
            get
            {
                RibbonPanel panel = UIControlledApp.GetRibbonPanels(TabName).First(p => p.Name == "Utilità");
                return panel.GetItems().OfType<Autodesk.Revit.UI.TextBox>().First(t => t.Name == "Importo totale");
            }
        }

        /// <summary>What the "Importo totale" box shows.</summary>
        public string ImportoTotale
        {
            get { return Convert.ToString(ImportoBox.Value); }
        }

        /// <summary>Presses Enter in the "Importo totale" box.</summary>
        public void Enter()
        {
            ImportoBox.PressEnter();
        }

        /// <summary>Starts an export of the model (FileExporting).</summary>
        public void Export()
        {
            UIControlledApp.ControlledApplication.RaiseFileExporting(Document);
        }

        /// <summary>Saves the model under a new name (DocumentSavingAs, DocumentSavedAs).</summary>
        public void SaveAs(string path)
        {
            Document.SaveAs(Path.GetFullPath(path));
        }

        /// <summary>Closes every open model (DocumentClosing, DocumentClosed).</summary>
        public void Close()
        {
            foreach (Document doc in UIControlledApp.UIApplication.Application.Documents)
                doc.Close(false);
            Document = null;
        }

        /// <summary>Calls OnShutdown, as Revit does on exit.</summary>
        public Result Shutdown()
        {
            return AddIn.OnShutdown(UIControlledApp);
        }

        private PushButton Button(string caption)
        {
            return Buttons().First(b => b.ItemText == caption || b.ItemText.Replace("\n", " ") == caption);
        }

        /// <summary>The categories of the selected elements, given to availability classes.</summary>
        private CategorySet SelectedCategories()
        {
            CategorySet categories = UIControlledApp.ControlledApplication.Create.NewCategorySet();
            UIDocument uiDoc = UIControlledApp.UIApplication.ActiveUIDocument;
            if (uiDoc != null)
                foreach (ElementId id in uiDoc.Selection.GetElementIds())
                {
                    Category category = uiDoc.Document.GetElement(id).Category;
                    if (category != null)
                        categories.Insert(category);
                }
            return categories;
        }
    }
}
