// Stand-in for the Revit API (RevitAPI.dll): the document and what it holds (categories, phases, worksets), transactions
// and updaters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.Exceptions;

namespace Autodesk.Revit.DB
{
    public class Document : APIObject
    {
        private static int _nextDocumentId = 1;

        internal readonly SortedDictionary<long, Element> Elements = new SortedDictionary<long, Element>();
        internal readonly Units Units = new Units();
        internal readonly List<Workset> Worksets = new List<Workset>();
        internal readonly int DocumentId = _nextDocumentId++;
        internal ElementId ActiveViewId = ElementId.InvalidElementId;
        internal bool ComputeVolumes;
        internal Transaction OpenTransaction;

        internal Document(ApplicationServices.Application application, string pathName)
        {
            Application = application;
            PathName = pathName;
            Title = Path.GetFileNameWithoutExtension(pathName);
            Settings = new Settings(new Categories(this));
            ParameterBindings = new BindingMap(this);
        }

        public ApplicationServices.Application Application { get; }
        public string PathName { get; private set; }
        public string Title { get; internal set; }
        public bool IsFamilyDocument { get; internal set; }
        public Settings Settings { get; }
        public BindingMap ParameterBindings { get; }

        public View ActiveView { get { return GetElement(ActiveViewId) as View; } }
        public ProjectInfo ProjectInformation { get { return AllElements.OfType<ProjectInfo>().FirstOrDefault(); } }
        /// <summary>
        /// Phases come in ascending element id order here, while Revit lists them in the project's
        /// phase sequence; the two agree only when phases were created in sequence.
        /// </summary>
        public PhaseArray Phases { get { return new PhaseArray(AllElements.OfType<Phase>()); } }

        internal IEnumerable<Element> AllElements { get { return Elements.Values; } }

        public Element GetElement(ElementId id)
        {
            Element elem;
            return id != null && Elements.TryGetValue(id.Value, out elem) ? elem : null;
        }

        public Element GetElement(string uniqueId)
        {
            if (string.IsNullOrEmpty(uniqueId))
                return null;
            return AllElements.FirstOrDefault(e => e.UniqueId == uniqueId);
        }

        public Units GetUnits() { return Units; }

        public WorksetTable GetWorksetTable() { return new WorksetTable(Worksets); }

        /// <summary>
        /// Does nothing in this stub; Revit's Regenerate updates geometry and the values that
        /// depend on changes made in the open transaction, so values read after it here are only
        /// those already stored.
        /// </summary>
        public void Regenerate() { }

        /// <summary>
        /// Does nothing here; Revit joins the geometry of overlapping elements such as walls and
        /// floors.
        /// </summary>
        public void AutoJoinElements() { }

        /// <summary>Writes the document to a model file, which becomes the document's file.</summary>
        public void SaveAs(string filepath)
        {
            ApplicationServices.ControlledApplication events = Application.ControlledApplication;
            events.OnDocumentSavingAs(new DocumentSavingAsEventArgs(this));
            ModelFile.Write(this, filepath);
            PathName = Path.GetFullPath(filepath);
            Title = Path.GetFileNameWithoutExtension(filepath);
            events.OnDocumentSavedAs(new DocumentSavedAsEventArgs(this, RevitAPIEventStatus.Succeeded));
        }

        /// <summary>Closes the document; nothing is saved (the model file is written only by SaveAs).</summary>
        public bool Close(bool saveModified)
        {
            // Always returns true and closes even the active document; Revit throws
            // InvalidOperationException when asked to close the document active in the user
            // interface.
            ApplicationServices.ControlledApplication events = Application.ControlledApplication;
            events.OnDocumentClosing(new DocumentClosingEventArgs(this, DocumentId));
            Application.DocumentList.Remove(this);
            events.OnDocumentClosed(new DocumentClosedEventArgs(DocumentId));
            return true;
        }

        // ------------------------------------------------------------ transactions

        /// <summary>Throws unless a transaction of this document has started.</summary>
        internal void CheckModifiable()
        {
            if (OpenTransaction == null)
                throw new ModificationOutsideTransactionException();
        }

        /// <summary>Records a change of the open transaction: the element changed (null for none) and how to undo it.</summary>
        internal void Changed(ElementId modified, Action undo)
        {
            OpenTransaction.Undo.Add(undo);
            if (modified != null && !OpenTransaction.Added.Contains(modified))
                OpenTransaction.Modified.Add(modified);
        }
    }

    public class DocumentSet : APIObject, IEnumerable
    {
        private readonly List<Document> _docs;
        internal DocumentSet(IEnumerable<Document> docs) { _docs = docs.ToList(); }
        public int Size { get { return _docs.Count; } }
        public IEnumerator GetEnumerator() { return _docs.GetEnumerator(); }
    }

    public class Settings : APIObject
    {
        internal Settings(Categories categories) { Categories = categories; }
        public Categories Categories { get; }
    }

    public class Category : APIObject
    {
        internal Category() { }

        public string Name { get; internal set; }
        public ElementId Id { get; internal set; }
        /// <summary>
        /// Always null here, and SubCategories is always empty; in Revit a subcategory returns its
        /// parent category.
        /// </summary>
        public Category Parent { get { return null; } }
        public CategoryNameMap SubCategories { get; } = new CategoryNameMap(new List<Category>());
        public CategoryType CategoryType { get; internal set; }
        public bool AllowsBoundParameters { get; internal set; }

        public static Category GetCategory(Document document, ElementId categoryId)
        {
            return document.Settings.Categories.ById(categoryId);
        }
    }

    public class CategoryNameMap : APIObject, IEnumerable
    {
        internal readonly List<Category> Items;
        internal CategoryNameMap(List<Category> items) { Items = items; }
        public bool IsEmpty { get { return Items.Count == 0; } }
        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    /// <summary>The categories of a document: one for each BuiltInCategory value, with Revit's (Italian) name.</summary>
    public class Categories : CategoryNameMap
    {
        /// <summary>
        /// Only these categories exist in a stub document, each allowing bound parameters; Revit's
        /// document holds many more, and some of them do not allow bound parameters.
        /// </summary>
        private static readonly object[][] Table =
        {
            new object[] { BuiltInCategory.OST_Walls, "Muri", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_Windows, "Finestre", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_Doors, "Porte", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_Floors, "Pavimenti", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_Roofs, "Tetti", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_Ceilings, "Controsoffitti", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_Furniture, "Arredi", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_IOSModelGroups, "Gruppi di modelli", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_Columns, "Pilastri", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_Stairs, "Scale", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_GenericModel, "Modelli generici", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_Rooms, "Locali", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_CurtainWallPanels, "Pannelli di facciata continua", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_CurtainWallMullions, "Montanti di facciata continua", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_Levels, "Livelli", CategoryType.Annotation, true },
            new object[] { BuiltInCategory.OST_Views, "Viste", CategoryType.Annotation, true },
            new object[] { BuiltInCategory.OST_Materials, "Materiali", CategoryType.Internal, true },
            new object[] { BuiltInCategory.OST_Parts, "Parti", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_ProjectInformation, "Informazioni progetto", CategoryType.Internal, true },
            new object[] { BuiltInCategory.OST_StructuralFraming, "Telaio strutturale", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_StructuralColumns, "Pilastri strutturali", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_DuctCurves, "Condotti", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_DuctTerminal, "Terminali d'aria", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_PipeCurves, "Tubazioni", CategoryType.Model, true },
            new object[] { BuiltInCategory.OST_DuctTerminalLining, "Rivestimenti terminali d'aria", CategoryType.Model, true },
        };

        internal Categories(Document doc)
            : base(Table.Select(r => new Category
            {
                Id = new ElementId((long)(BuiltInCategory)r[0]),
                Name = (string)r[1],
                CategoryType = (CategoryType)r[2],
                AllowsBoundParameters = (bool)r[3],
            }).ToList())
        { }

        [IndexerName("CategoryItem")]
        public Category this[BuiltInCategory categoryId] { get { return get_Item(categoryId); } }

        /// <summary>The category, or null when the document has none of that id.</summary>
        public Category get_Item(BuiltInCategory categoryId) { return ById(new ElementId((long)categoryId)); }

        internal Category ById(ElementId id) { return Items.FirstOrDefault(c => c.Id == id); }
    }

    public class CategorySet : APIObject, IEnumerable
    {
        private readonly List<Category> _items = new List<Category>();
        public CategorySet() { }
        public bool Insert(Category item)
        {
            if (Contains(item.Id))
                return false;
            _items.Add(item);
            return true;
        }
        internal bool Contains(ElementId categoryId) { return _items.Any(c => c.Id == categoryId); }
        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
    }

    public class ElementSet : APIObject, IEnumerable
    {
        private readonly List<Element> _items = new List<Element>();
        public ElementSet() { }
        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
    }

    public class PhaseArray : APIObject, IEnumerable
    {
        private readonly List<Phase> _items;
        internal PhaseArray(IEnumerable<Phase> items) { _items = items.ToList(); }
        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
    }

    public class WorksetPreview
    {
        internal WorksetPreview() { }
        public WorksetId Id { get; internal set; }
        public string Name { get; internal set; }
        public Guid UniqueId { get; internal set; }
    }

    public class Workset : WorksetPreview { internal Workset() { } }

    public class WorksetTable
    {
        private readonly List<Workset> _worksets;
        internal WorksetTable(List<Workset> worksets) { _worksets = worksets; }
        public Workset GetWorkset(WorksetId id) { return _worksets.FirstOrDefault(w => w.Id == id); }
    }

    // ---------------------------------------------------------------- transactions

    /// <summary>
    /// One change of the document. Changes are made only while it is started; Commit runs the updaters whose triggers
    /// match the changed elements, then raises DocumentChanged; RollBack (or Dispose while started) undoes them.
    /// </summary>
    public class Transaction : APIObject, IDisposable
    {
        private readonly Document _doc;
        private string _name;
        private TransactionStatus _status = TransactionStatus.Uninitialized;
        internal readonly List<Action> Undo = new List<Action>();
        internal readonly HashSet<ElementId> Added = new HashSet<ElementId>();
        internal readonly HashSet<ElementId> Modified = new HashSet<ElementId>();
        internal readonly HashSet<ElementId> Deleted = new HashSet<ElementId>();

        public Transaction(Document document) : this(document, "") { }

        public Transaction(Document document, string name)
        {
            _doc = document;
            _name = name;
        }

        public bool HasStarted() { return _status == TransactionStatus.Started; }

        public TransactionStatus Start(string name)
        {
            _name = name;
            return Start();
        }

        public TransactionStatus Start()
        {
            if (_status != TransactionStatus.Uninitialized)
                throw new InvalidOperationException("The transaction has already been started.");
            if (_doc.OpenTransaction != null)
                throw new InvalidOperationException("Starting a new transaction is not permitted: another transaction has already started and has not been completed.");
            if (string.IsNullOrEmpty(_name))
                throw new InvalidOperationException("The transaction has no name.");
            _doc.OpenTransaction = this;
            _status = TransactionStatus.Started;
            return _status;
        }

        public TransactionStatus Commit()
        {
            // Commit always ends Committed here, with no failure processing; in Revit unresolved
            // errors can end the transaction RolledBack instead.
            if (_status != TransactionStatus.Started)
                throw new InvalidOperationException("The transaction has not been started.");
            UpdaterRegistry.RunUpdaters(_doc, this);
            _doc.OpenTransaction = null;
            _status = TransactionStatus.Committed;
            if (Added.Count + Modified.Count + Deleted.Count > 0 || Undo.Count > 0)
                _doc.Application.ControlledApplication.OnDocumentChanged(
                    new DocumentChangedEventArgs(_doc, Added.ToList(), Modified.ToList(), Deleted.ToList()));
            return _status;
        }

        public TransactionStatus RollBack()
        {
            if (_status != TransactionStatus.Started)
                throw new InvalidOperationException("The transaction has not been started.");
            for (int i = Undo.Count - 1; i >= 0; i--)
                Undo[i]();
            Undo.Clear();
            _doc.OpenTransaction = null;
            _status = TransactionStatus.RolledBack;
            return _status;
        }

        public new void Dispose()
        {
            if (_status == TransactionStatus.Started)
                RollBack();
        }
    }

    // ---------------------------------------------------------------- updaters

    public class ChangeType
    {
        internal static readonly ChangeType Any = new ChangeType();
        internal static readonly ChangeType Deletion = new ChangeType();
        private ChangeType() { }
    }

    public class UpdaterId
    {
        public UpdaterId(AddInId id, Guid guid)
        {
            AddInId = id;
            Guid = guid;
        }
        internal readonly AddInId AddInId;
        internal readonly Guid Guid;
        public Guid GetGUID() { return Guid; }
    }

    public interface IUpdater
    {
        void Execute(UpdaterData data);
        string GetAdditionalInformation();
        ChangePriority GetChangePriority();
        UpdaterId GetUpdaterId();
        string GetUpdaterName();
    }

    public class UpdaterData
    {
        private readonly List<ElementId> _modified, _deleted;

        internal UpdaterData(List<ElementId> modified, List<ElementId> deleted)
        {
            _modified = modified;
            _deleted = deleted;
        }

        /// <summary>
        /// Only modified and deleted ids are given; Revit's UpdaterData also reports added elements
        /// through GetAddedElementIds, which this stub does not offer.
        /// </summary>
        public ICollection<ElementId> GetModifiedElementIds() { return _modified.ToList(); }
        public ICollection<ElementId> GetDeletedElementIds() { return _deleted.ToList(); }
    }

    /// <summary>The updaters of the session (the last UIControlledApplication made), kept across its documents.</summary>
    public static class UpdaterRegistry
    {
        internal class Trigger
        {
            public ElementFilter Filter;
            public ChangeType Change;
        }

        /// <summary>The registered updaters of one session with their triggers.</summary>
        internal class Registry
        {
            public readonly List<IUpdater> Updaters = new List<IUpdater>();
            public readonly Dictionary<IUpdater, List<Trigger>> Triggers = new Dictionary<IUpdater, List<Trigger>>();
        }

        private static Registry Current { get { return ApplicationServices.ControlledApplication.Current.Updaters; } }

        public static void RegisterUpdater(IUpdater updater)
        {
            if (Find(updater.GetUpdaterId()) != null)
                throw new ArgumentException("An updater with this id is already registered.");
            Current.Updaters.Add(updater);
            Current.Triggers[updater] = new List<Trigger>();
        }

        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change)
        {
            IUpdater updater = Find(id);
            if (updater == null)
                throw new ArgumentException("No updater with this id is registered.");
            Current.Triggers[updater].Add(new Trigger { Filter = filter, Change = change });
        }

        private static bool SameId(UpdaterId a, UpdaterId b)
        {
            return a.Guid == b.Guid && a.AddInId.GetGUID() == b.AddInId.GetGUID();
        }

        private static IUpdater Find(UpdaterId id) { return Current.Updaters.FirstOrDefault(u => SameId(u.GetUpdaterId(), id)); }

        /// <summary>
        /// Executes, inside the transaction being committed, each updater with a trigger matching a changed element: the
        /// "any change" type matches modified elements, the deletion type deleted ones.
        /// </summary>
        internal static void RunUpdaters(Document doc, Transaction t)
        {
            Registry registry = doc.Application.ControlledApplication.Updaters;
            foreach (IUpdater updater in registry.Updaters.ToList())
            {
                List<Trigger> triggers = registry.Triggers[updater];
                List<ElementId> modified = t.Modified.Where(id => triggers.Any(tr => tr.Change == ChangeType.Any && Passes(tr.Filter, doc, id))).ToList();
                List<ElementId> deleted = t.Deleted.Where(id => triggers.Any(tr => tr.Change == ChangeType.Deletion && Passes(tr.Filter, doc, id))).ToList();
                if (modified.Count + deleted.Count > 0)
                    updater.Execute(new UpdaterData(modified, deleted));
            }
        }

        private static bool Passes(ElementFilter filter, Document doc, ElementId id)
        {
            // A deleted element is gone: its id matches whatever the filter.
            Element e = doc.GetElement(id);
            return e == null || filter.Passes(e);
        }
    }
}
