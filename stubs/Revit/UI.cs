// Stand-in for the Revit API UI (RevitAPIUI.dll): the session as the add-in sees it, commands, the ribbon and TaskDialog.
// The members marked "(stand-in)" are what Revit itself does as the host; a small program uses them to play Revit's part.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    /// <summary>
    /// (stand-in constructor) One Revit session: it owns the ControlledApplication, the Application and the UIApplication,
    /// the ribbon, and raises the UI events.
    /// </summary>
    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> _tabs = new Dictionary<string, List<RibbonPanel>>();

        public UIControlledApplication(AddInId activeAddInId)
        {
            ActiveAddInId = activeAddInId;
            ControlledApplication = new ControlledApplication();
            UIApplication = new UIApplication(ControlledApplication.Application);
        }

        public AddInId ActiveAddInId { get; }
        public ControlledApplication ControlledApplication { get; }
        /// <summary>(stand-in) The session's UIApplication.</summary>
        public UIApplication UIApplication { get; }

        public event EventHandler<IdlingEventArgs> Idling;
        public event EventHandler<ViewActivatedEventArgs> ViewActivated;

        /// <summary>Adds a ribbon tab; a tab of that name already there is an error, as in Revit.</summary>
        public void CreateRibbonTab(string tabName)
        {
            if (_tabs.ContainsKey(tabName))
                throw new ArgumentException("A tab named \"" + tabName + "\" already exists.");
            _tabs[tabName] = new List<RibbonPanel>();
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            List<RibbonPanel> panels;
            if (!_tabs.TryGetValue(tabName, out panels))
                throw new ArgumentException("There is no tab named \"" + tabName + "\".");
            if (panels.Any(p => p.Name == panelName))
                throw new ArgumentException("A panel named \"" + panelName + "\" already exists.");
            RibbonPanel panel = new RibbonPanel(panelName);
            panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            List<RibbonPanel> panels;
            if (!_tabs.TryGetValue(tabName, out panels))
                throw new ArgumentException("There is no tab named \"" + tabName + "\".");
            return panels.ToList();
        }

        /// <summary>(stand-in) The user activates a view of the document: it becomes the active document, then ViewActivated is raised.</summary>
        public void RaiseViewActivated(Document doc)
        {
            if (UIApplication.ActiveUIDocument == null || UIApplication.ActiveUIDocument.Document != doc)
                UIApplication.ActiveUIDocument = new UIDocument(doc);
            ViewActivated?.Invoke(UIApplication, new ViewActivatedEventArgs(doc));
        }

        /// <summary>(stand-in) Revit has nothing to do: Idling is raised once.</summary>
        public void RaiseIdling()
        {
            Idling?.Invoke(UIApplication, new IdlingEventArgs());
        }
    }

    public class UIApplication
    {
        internal UIApplication(Application application) { Application = application; }
        public Application Application { get; }

        /// <summary>The document the user works in; null when it has been closed.</summary>
        public UIDocument ActiveUIDocument
        {
            get { return _active != null && Application.DocumentList.Contains(_active.Document) ? _active : null; }
            internal set { _active = value; }
        }

        private UIDocument _active;
    }

    public class UIDocument
    {
        internal UIDocument(Document document)
        {
            Document = document;
            Selection = new Selection.Selection();
        }

        public Document Document { get; }
        public Selection.Selection Selection { get; }
        public View ActiveView { get { return Document.ActiveView; } }
        /// <summary>
        /// Does nothing in this stub. In Revit it redraws the active view, so that changes made
        /// during a command show at once.
        /// </summary>
        public void RefreshActiveView() { }
    }

    public class ExternalCommandData
    {
        /// <summary>(stand-in) The data Revit hands to a command it runs.</summary>
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    // ---------------------------------------------------------------- ribbon

    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();
        internal RibbonPanel(string name) { Name = name; }

        public string Name { get; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            if (_items.Any(i => i.Name == itemData.Name))
                throw new ArgumentException("An item named \"" + itemData.Name + "\" already exists.");
            RibbonItem item = itemData.CreateItem();
            _items.Add(item);
            return item;
        }

        public IList<RibbonItem> GetItems() { return _items.ToList(); }
    }

    public abstract class RibbonItemData
    {
        internal RibbonItemData(string name) { Name = name; }
        public string Name { get; }
        public string Text { get; set; }
        internal abstract RibbonItem CreateItem();
    }

    public abstract class ButtonData : RibbonItemData
    {
        internal ButtonData(string name, string text) : base(name) { Text = text; }
        public System.Windows.Media.ImageSource Image { get; set; }
        public System.Windows.Media.ImageSource LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string AvailabilityClassName { get; set; }

        internal override RibbonItem CreateItem()
        {
            return new PushButton(Name)
            {
                ItemText = Text,
                Image = Image,
                LargeImage = LargeImage,
                AssemblyName = AssemblyName,
                ClassName = ClassName,
                AvailabilityClassName = AvailabilityClassName,
            };
        }
    }

    public class TextBoxData : RibbonItemData
    {
        public TextBoxData(string name) : base(name) { }

        internal override RibbonItem CreateItem()
        {
            return new TextBox(Name) { ItemText = Text };
        }
    }

    public class RibbonItem
    {
        internal RibbonItem(string name) { Name = name; }
        public string Name { get; }
        public string ItemText { get; set; }
    }

    public class RibbonButton : RibbonItem
    {
        internal RibbonButton(string name) : base(name) { }
        public System.Windows.Media.ImageSource Image { get; set; }
        public System.Windows.Media.ImageSource LargeImage { get; set; }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(string name) : base(name) { }
        public string AssemblyName { get; internal set; }
        public string ClassName { get; internal set; }
        public string AvailabilityClassName { get; set; }
    }

    public class TextBox : RibbonItem
    {
        internal TextBox(string name) : base(name) { }

        public object Value { get; set; }

        public event EventHandler<TextBoxEnterPressedEventArgs> EnterPressed;

        /// <summary>(stand-in) The user presses Enter in the box: EnterPressed is raised.</summary>
        public void PressEnter()
        {
            EnterPressed?.Invoke(this, new TextBoxEnterPressedEventArgs());
        }
    }

    // ---------------------------------------------------------------- dialogs

    /// <summary>A Revit task dialog, shown here as a Windows Forms message box (title, main instruction and content).</summary>
    public class TaskDialog
    {
        public TaskDialog(string title) { Title = title; }

        public string Title { get; }
        public string MainInstruction { get; set; }
        public string MainContent { get; set; }

        public TaskDialogResult Show()
        {
            string text = string.IsNullOrEmpty(MainContent) ? MainInstruction : MainInstruction + Environment.NewLine + Environment.NewLine + MainContent;
            System.Windows.Forms.MessageBox.Show(text, Title);
            return TaskDialogResult.Close;
        }

        /// <summary>
        /// Frees nothing in this stub. In Revit the task dialog is an API object, and Dispose
        /// releases it.
        /// </summary>
        public void Dispose() { }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    using Autodesk.Revit.DB;

    public class Selection
    {
        private List<ElementId> _ids = new List<ElementId>();
        internal Selection() { }
        public ICollection<ElementId> GetElementIds() { return _ids.ToList(); }
        public void SetElementIds(ICollection<ElementId> elementIds) { _ids = elementIds.ToList(); }
    }
}
