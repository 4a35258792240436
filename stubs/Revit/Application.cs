// Stand-in for the Revit API (RevitAPI.dll): the application objects of a Revit session. The members marked
// "(stand-in)" are what Revit itself does as the host; a small program uses them to play Revit's part.
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>The session's application as commands and documents see it.</summary>
    public class Application
    {
        internal readonly List<Document> DocumentList = new List<Document>();

        internal Application(ControlledApplication controlledApplication) { ControlledApplication = controlledApplication; }

        internal ControlledApplication ControlledApplication { get; }

        public DocumentSet Documents { get { return new DocumentSet(DocumentList); } }
        public LanguageType Language { get { return LanguageType.Italian; } }
        /// <summary>Opens a model file (JSON, see the README) as a new document, then raises DocumentOpened.</summary>
        public Document OpenDocumentFile(string fileName)
        {
            Document doc = ModelFile.Read(this, fileName);
            DocumentList.Add(doc);
            ControlledApplication.OnDocumentOpened(new DocumentOpenedEventArgs(doc));
            return doc;
        }

        private int _newProjects;

        /// <summary>
        /// Creates a project from no template, as a model file without elements gives it (project information
        /// and a view) in the units of the unit system, untitled ("Progetto1", ...), then raises DocumentCreated.
        /// </summary>
        public Document NewProjectDocument(UnitSystem unitSystem)
        {
            JObject units = unitSystem == UnitSystem.Imperial ? new JObject { ["Length"] = "Feet", ["Area"] = "SquareFeet", ["Volume"] = "CubicFeet" } : new JObject();
            Document doc = ModelFile.Read(this, new JObject { ["units"] = units }, "");
            doc.Title = "Progetto" + ++_newProjects;
            DocumentList.Add(doc);
            ControlledApplication.OnDocumentCreated(new DocumentCreatedEventArgs(doc));
            return doc;
        }
    }

    /// <summary>The session's application as an add-in's OnStartup sees it: the application events.</summary>
    public class ControlledApplication
    {
        /// <summary>The session made last; the updater registry belongs to it.</summary>
        internal static ControlledApplication Current;

        internal readonly UpdaterRegistry.Registry Updaters = new UpdaterRegistry.Registry();

        internal ControlledApplication()
        {
            Application = new Application(this);
            Current = this;
        }

        internal Application Application { get; }

        public Creation.Application Create { get; } = new Creation.Application();

        public string SharedParametersFilename { get; set; } = "";

        /// <summary>Opens the shared parameter file named by SharedParametersFilename; null when there is none.</summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            if (string.IsNullOrEmpty(SharedParametersFilename) || !File.Exists(SharedParametersFilename))
                return null;
            return new DefinitionFile(SharedParametersFilename);
        }

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;
        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs;
        public event EventHandler<DocumentSavedAsEventArgs> DocumentSavedAs;
        public event EventHandler<FileExportingEventArgs> FileExporting;
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        /// <summary>(stand-in) Raises FileExporting for the document, as Revit does when the user exports it.</summary>
        public void RaiseFileExporting(Document doc)
        {
            FileExporting?.Invoke(Application, new FileExportingEventArgs(doc));
        }

        internal void OnDocumentOpened(DocumentOpenedEventArgs e) { DocumentOpened?.Invoke(Application, e); }
        internal void OnDocumentCreated(DocumentCreatedEventArgs e) { DocumentCreated?.Invoke(Application, e); }
        internal void OnDocumentClosing(DocumentClosingEventArgs e) { DocumentClosing?.Invoke(Application, e); }
        internal void OnDocumentClosed(DocumentClosedEventArgs e) { DocumentClosed?.Invoke(Application, e); }
        internal void OnDocumentSavingAs(DocumentSavingAsEventArgs e) { DocumentSavingAs?.Invoke(Application, e); }
        internal void OnDocumentSavedAs(DocumentSavedAsEventArgs e) { DocumentSavedAs?.Invoke(Application, e); }
        internal void OnDocumentChanged(DocumentChangedEventArgs e) { DocumentChanged?.Invoke(Application, e); }
    }
}
