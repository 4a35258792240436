// Stand-in for the Revit API (RevitAPI.dll): parameters, their definitions, project-parameter bindings and shared
// parameter files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Autodesk.Revit.DB
{
    public abstract class Definition : APIObject
    {
        internal ForgeTypeId DataType;
        internal ForgeTypeId GroupTypeId;

        public string Name { get; internal set; }
        public ForgeTypeId GetDataType() { return DataType; }
        public ForgeTypeId GetGroupTypeId() { return GroupTypeId; }

        /// <summary>How a value of this definition is stored, from its data type.</summary>
        internal StorageType StorageFromDataType()
        {
            if (DataType == SpecTypeId.String.Text || DataType == SpecTypeId.String.Url)
                return StorageType.String;
            if (DataType == SpecTypeId.Int.Integer || DataType == SpecTypeId.Boolean.YesNo)
                return StorageType.Integer;
            if (DataType == SpecTypeId.Reference.Material)
                return StorageType.ElementId;
            return StorageType.Double;
        }
    }

    /// <summary>The definition of a parameter as the document holds it; built-in parameters carry their id.</summary>
    public class InternalDefinition : Definition
    {
        internal InternalDefinition() { }
        public BuiltInParameter BuiltInParameter { get; internal set; } = BuiltInParameter.INVALID;
    }

    /// <summary>A definition of a shared parameter file.</summary>
    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition() { }
        internal Guid Guid;
        internal bool Visible = true;
        internal bool UserModifiable = true;
    }

    public class Parameter : APIObject
    {
        internal Element Element;
        internal object Value;

        internal Parameter() { }

        public Definition Definition { get; internal set; }
        public StorageType StorageType { get; internal set; }
        public bool IsReadOnly { get; internal set; }
        public bool IsShared { get; internal set; }
        public bool HasValue { get { return Value != null; } }

        public double AsDouble() { return StorageType == StorageType.Double && Value != null ? (double)Value : 0.0; }
        public int AsInteger() { return StorageType == StorageType.Integer && Value != null ? (int)Value : 0; }
        public string AsString() { return StorageType == StorageType.String ? (string)Value : null; }
        public ElementId AsElementId() { return StorageType == StorageType.ElementId && Value != null ? (ElementId)Value : ElementId.InvalidElementId; }

        /// <summary>The value as Revit shows it: doubles in the document's display unit with two decimals.</summary>
        public string AsValueString()
        {
            switch (StorageType)
            {
                case StorageType.Double:
                    if (Value == null)
                        return null;
                    double v = (double)Value;
                    string symbol = "";
                    ForgeTypeId unit = DisplayUnit();
                    if (unit != null)
                    {
                        v = UnitUtils.ConvertFromInternalUnits(v, unit);
                        symbol = Known.UnitSymbols[unit.TypeId];
                    }
                    string text = v.ToString("0.00", CultureInfo.CurrentCulture);
                    return symbol.Length > 0 ? text + " " + symbol : text;
                case StorageType.Integer:
                    return Value == null ? null : ((int)Value).ToString(CultureInfo.CurrentCulture);
                case StorageType.String:
                    return (string)Value;
                case StorageType.ElementId:
                    if (Value == null)
                        return null;
                    Element e = Element.Document.GetElement((ElementId)Value);
                    return e == null ? "" : e.Name;
                default:
                    return null;
            }
        }

        /// <summary>The unit the document shows this parameter in; throws for parameters without a unit.</summary>
        public ForgeTypeId GetUnitTypeId()
        {
            ForgeTypeId unit = DisplayUnit();
            if (unit == null)
                throw new InvalidOperationException("The parameter has no unit.");
            return unit;
        }

        private ForgeTypeId DisplayUnit()
        {
            ForgeTypeId unit;
            if (StorageType != StorageType.Double)
                return null;
            return Element.Document.Units.Display.TryGetValue(Definition.DataType, out unit) ? unit : null;
        }

        public bool Set(string value) { return SetValue(StorageType.String, value); }
        public bool Set(double value) { return SetValue(StorageType.Double, value); }
        public bool Set(int value) { return SetValue(StorageType.Integer, value); }
        public bool Set(ElementId value) { return SetValue(StorageType.ElementId, value); }

        private bool SetValue(StorageType storage, object value)
        {
            Element.Document.CheckModifiable();
            if (storage != StorageType || IsReadOnly)
                return false;
            object old = Value;
            Value = value;
            Element.Document.Changed(Element.Id, () => Value = old);
            return true;
        }
    }

    public class ParameterSet : APIObject, IEnumerable
    {
        private readonly List<Parameter> _items;
        internal ParameterSet(IEnumerable<Parameter> items) { _items = items.ToList(); }
        public int Size { get { return _items.Count; } }
        public ParameterSetIterator ForwardIterator() { return new ParameterSetIterator(_items); }
        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
    }

    public class ParameterSetIterator : APIObject, IEnumerator
    {
        private readonly List<Parameter> _items;
        private int _pos = -1;
        internal ParameterSetIterator(List<Parameter> items) { _items = items; }
        public bool MoveNext() { return ++_pos < _items.Count; }
        public void Reset() { _pos = -1; }
        public object Current { get { return _items[_pos]; } }
    }

    /// <summary>Parameters by name; with several of one name the first is kept.</summary>
    public class ParameterMap : APIObject, IEnumerable
    {
        private readonly List<Parameter> _items;
        internal ParameterMap(IEnumerable<Parameter> items) { _items = items.ToList(); }
        public bool Contains(string key) { return _items.Any(p => p.Definition.Name == key); }
        public Parameter this[string key] { get { return _items.FirstOrDefault(p => p.Definition.Name == key); } }
        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
    }

    // ---------------------------------------------------------------- bindings

    public class Binding : APIObject { internal Binding() { } }

    public class ElementBinding : Binding
    {
        internal ElementBinding(CategorySet categories) { Categories = categories; }
        internal CategorySet Categories;
    }

    public class InstanceBinding : ElementBinding
    {
        internal InstanceBinding(CategorySet categories) : base(categories) { }
    }

    public class TypeBinding : ElementBinding
    {
        internal TypeBinding(CategorySet categories) : base(categories) { }
    }

    public class DefinitionBindingMap : APIObject { internal DefinitionBindingMap() { } }

    /// <summary>
    /// The project parameters of a document. Binding a definition gives every element of the bound categories
    /// (instances for an instance binding, types for a type binding) a parameter of that definition, with no value.
    /// </summary>
    public class BindingMap : DefinitionBindingMap
    {
        internal class Entry
        {
            public Definition Key;
            public ElementBinding Binding;
            /// <summary>The definition the elements' parameters carry.</summary>
            public InternalDefinition ElementDefinition;
            public bool Shared;
        }

        private readonly Document _doc;
        internal readonly List<Entry> Entries = new List<Entry>();

        internal BindingMap(Document doc) { _doc = doc; }

        public DefinitionBindingMapIterator ForwardIterator() { return new DefinitionBindingMapIterator(Entries.ToList()); }

        public bool Insert(Definition key, Binding item, ForgeTypeId groupTypeId)
        {
            _doc.CheckModifiable();
            ElementBinding binding = item as ElementBinding;
            if (key == null || binding == null || Entries.Any(e => e.Key.Name == key.Name))
                return false;
            key.GroupTypeId = groupTypeId;
            Entry entry = NewEntry(key, binding, key is ExternalDefinition);
            Entries.Add(entry);
            _doc.Changed(null, () => Entries.Remove(entry));
            foreach (Element elem in _doc.AllElements.ToList())
                AddParameter(entry, elem);
            return true;
        }

        public bool Remove(Definition key)
        {
            _doc.CheckModifiable();
            Entry entry = Entries.FirstOrDefault(e => e.Key == key) ?? Entries.FirstOrDefault(e => key != null && e.Key.Name == key.Name);
            if (entry == null)
                return false;
            int index = Entries.IndexOf(entry);
            Entries.Remove(entry);
            _doc.Changed(null, () => Entries.Insert(index, entry));
            foreach (Element elem in _doc.AllElements.ToList())
            {
                Parameter p = elem.ParameterList.FirstOrDefault(q => q.Definition == entry.ElementDefinition);
                if (p == null)
                    continue;
                int pos = elem.ParameterList.IndexOf(p);
                elem.ParameterList.RemoveAt(pos);
                _doc.Changed(elem.Id, () => elem.ParameterList.Insert(pos, p));
            }
            return true;
        }

        internal static Entry NewEntry(Definition key, ElementBinding binding, bool shared)
        {
            return new Entry
            {
                Key = key,
                Binding = binding,
                Shared = shared,
                ElementDefinition = new InternalDefinition { Name = key.Name, DataType = key.DataType, GroupTypeId = key.GroupTypeId },
            };
        }

        /// <summary>Gives the element the entry's parameter if the binding covers it and it has none of that name.</summary>
        internal void AddParameter(Entry entry, Element elem)
        {
            bool isType = elem is ElementType;
            if (elem.Category == null || !entry.Binding.Categories.Contains(elem.Category.Id))
                return;
            if (isType != (entry.Binding is TypeBinding))
                return;
            if (elem.ParameterList.Any(p => p.Definition.Name == entry.Key.Name))
                return;
            Parameter param = new Parameter
            {
                Element = elem,
                Definition = entry.ElementDefinition,
                StorageType = entry.ElementDefinition.StorageFromDataType(),
                IsShared = entry.Shared,
            };
            elem.ParameterList.Add(param);
            _doc.Changed(elem.Id, () => elem.ParameterList.Remove(param));
        }
    }

    public class DefinitionBindingMapIterator : APIObject
    {
        private readonly List<BindingMap.Entry> _entries;
        private int _pos = -1;
        internal DefinitionBindingMapIterator(List<BindingMap.Entry> entries) { _entries = entries; }
        public bool MoveNext() { return ++_pos < _entries.Count; }
        public void Reset() { _pos = -1; }
        public Definition Key { get { return _pos >= 0 && _pos < _entries.Count ? _entries[_pos].Key : null; } }
        public object Current { get { return _pos >= 0 && _pos < _entries.Count ? _entries[_pos].Binding : null; } }
    }

    // ---------------------------------------------------------------- shared parameter files

    public class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId dataType)
        {
            Name = name;
            Type = dataType;
        }
        public string Name { get; set; }
        public ForgeTypeId Type { get; set; }
        public bool Visible { get; set; } = true;
        public bool UserModifiable { get; set; } = true;
        public string Description { get; set; } = "";
    }

    /// <summary>
    /// A shared parameter file, kept as text in Revit's tab-separated format (*META, *GROUP and *PARAM sections).
    /// Every change is written back to the file at once.
    /// </summary>
    public class DefinitionFile : APIObject
    {
        internal readonly string Filename;
        internal readonly List<DefinitionGroup> GroupList = new List<DefinitionGroup>();

        internal DefinitionFile(string filename)
        {
            Filename = filename;
            Groups = new DefinitionGroups(this);
            Dictionary<string, DefinitionGroup> byId = new Dictionary<string, DefinitionGroup>();
            foreach (string line in File.ReadAllLines(filename))
            {
                string[] f = line.Split('\t');
                if (f[0] == "GROUP" && f.Length >= 3)
                {
                    DefinitionGroup g = new DefinitionGroup(this, f[2]);
                    GroupList.Add(g);
                    byId[f[1]] = g;
                }
                else if (f[0] == "PARAM" && f.Length >= 7 && byId.ContainsKey(f[5]))
                {
                    string shortName = Known.SharedFileDataTypes.FirstOrDefault(kv => kv.Value == f[3]).Key;
                    byId[f[5]].DefinitionList.Add(new ExternalDefinition
                    {
                        Guid = new Guid(f[1]),
                        Name = f[2],
                        DataType = shortName != null ? Known.Specs[shortName] : new ForgeTypeId(f[3]),
                        Visible = f[6] == "1",
                        UserModifiable = f.Length < 9 || f[8] == "1",
                    });
                }
            }
        }

        public DefinitionGroups Groups { get; }

        internal void Write()
        {
            List<string> lines = new List<string>
            {
                "# This is a Revit shared parameter file.",
                "# Do not edit manually.",
                "*META\tVERSION\tMINVERSION",
                "META\t2\t1",
                "*GROUP\tID\tNAME",
            };
            for (int i = 0; i < GroupList.Count; i++)
                lines.Add(string.Format("GROUP\t{0}\t{1}", i + 1, GroupList[i].Name));
            lines.Add("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\tHIDEWHENNOENTRY");
            for (int i = 0; i < GroupList.Count; i++)
                foreach (ExternalDefinition d in GroupList[i].DefinitionList)
                {
                    string shortName = Known.ShortName(Known.Specs, d.DataType);
                    string dataType;
                    if (!Known.SharedFileDataTypes.TryGetValue(shortName, out dataType))
                        dataType = d.DataType.TypeId;
                    lines.Add(string.Format("PARAM\t{0}\t{1}\t{2}\t\t{3}\t{4}\t\t{5}\t0", d.Guid, d.Name, dataType, i + 1,
                        d.Visible ? 1 : 0, d.UserModifiable ? 1 : 0));
                }
            File.WriteAllLines(Filename, lines);
        }
    }

    public class DefinitionGroups : APIObject, IEnumerable
    {
        private readonly DefinitionFile _file;
        internal DefinitionGroups(DefinitionFile file) { _file = file; }

        /// <summary>Creates a group; a group of that name already in the file is an error, as in Revit.</summary>
        public DefinitionGroup Create(string name)
        {
            if (_file.GroupList.Any(g => g.Name == name))
                throw new ArgumentException("A group named \"" + name + "\" already exists.");
            DefinitionGroup group = new DefinitionGroup(_file, name);
            _file.GroupList.Add(group);
            _file.Write();
            return group;
        }

        public IEnumerator GetEnumerator() { return _file.GroupList.GetEnumerator(); }
    }

    public class DefinitionGroup : APIObject
    {
        internal readonly List<ExternalDefinition> DefinitionList = new List<ExternalDefinition>();

        internal DefinitionGroup(DefinitionFile file, string name)
        {
            Name = name;
            Definitions = new Definitions(file, this);
        }

        public string Name { get; }
        public Definitions Definitions { get; }
    }

    public class Definitions : APIObject, IEnumerable
    {
        private readonly DefinitionFile _file;
        private readonly DefinitionGroup _group;
        internal Definitions(DefinitionFile file, DefinitionGroup group) { _file = file; _group = group; }

        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            if (_file.GroupList.Any(g => g.DefinitionList.Any(d => d.Name == options.Name)))
                throw new ArgumentException("A definition named \"" + options.Name + "\" already exists.");
            ExternalDefinition def = new ExternalDefinition
            {
                Guid = Guid.NewGuid(),
                Name = options.Name,
                DataType = options.Type,
                Visible = options.Visible,
                UserModifiable = options.UserModifiable,
            };
            _group.DefinitionList.Add(def);
            _file.Write();
            return def;
        }

        public IEnumerator GetEnumerator() { return _group.DefinitionList.GetEnumerator(); }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class Application
    {
        internal Application() { }
        public CategorySet NewCategorySet() { return new CategorySet(); }
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) { return new InstanceBinding(categorySet); }
        public TypeBinding NewTypeBinding(CategorySet categorySet) { return new TypeBinding(categorySet); }
    }
}
