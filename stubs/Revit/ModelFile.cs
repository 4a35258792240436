// Stand-in for Revit's project file: the model file, a plain JSON text that Application.OpenDocumentFile reads and
// Document.SaveAs writes (its format is described in the README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    internal static class ModelFile
    {
        internal static Document Read(ApplicationServices.Application app, string fileName)
        {
            return Read(app, JObject.Parse(File.ReadAllText(fileName)), Path.GetFullPath(fileName));
        }

        internal static Document Read(ApplicationServices.Application app, JObject root, string pathName)
        {
            Document doc = new Document(app, pathName);
            doc.IsFamilyDocument = (bool?)root["isFamilyDocument"] ?? false;
            doc.ComputeVolumes = (bool?)root["computeVolumes"] ?? false;

            JObject units = root["units"] as JObject ?? new JObject();
            foreach (var kv in Known.DefaultDisplayUnits)
                doc.Units.Display[Known.Specs[kv.Key]] = Known.Units[(string)units[kv.Key] ?? kv.Value];

            foreach (JObject w in Array(root, "worksets"))
                doc.Worksets.Add(new Workset { Id = new WorksetId((int)w["id"]), Name = (string)w["name"], UniqueId = w["uniqueId"] != null ? new Guid((string)w["uniqueId"]) : Guid.NewGuid() });

            foreach (JObject b in Array(root, "bindings"))
            {
                bool shared = (bool?)b["shared"] ?? true;
                // A shared binding gets a new random GUID on every read, and Write does not save
                // it, unlike Revit, where a shared project parameter keeps the GUID of its shared
                // parameter definition in the project.
                Definition key = shared ? (Definition)new ExternalDefinition { Guid = Guid.NewGuid() } : new InternalDefinition();
                key.Name = (string)b["name"];
                key.DataType = Known.FromName(Known.Specs, (string)b["spec"] ?? "Text");
                key.GroupTypeId = Known.FromName(Known.Groups, (string)b["group"] ?? "Data");
                CategorySet cats = new CategorySet();
                foreach (JToken c in Array(b, "categories"))
                    cats.Insert(doc.Settings.Categories.ById(CategoryId(c)));
                ElementBinding binding = (string)b["kind"] == "type" ? (ElementBinding)new TypeBinding(cats) : new InstanceBinding(cats);
                doc.ParameterBindings.Entries.Add(BindingMap.NewEntry(key, binding, shared));
            }

            foreach (JObject e in Array(root, "elements"))
                ReadElement(doc, e);
            if (doc.ProjectInformation == null)
                AddElement(doc, new ProjectInfo { Name = "Informazioni progetto", Category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_ProjectInformation) });
            doc.ActiveViewId = root["activeView"] != null ? new ElementId((long)root["activeView"]) : ElementId.InvalidElementId;
            if (doc.ActiveView == null)
                doc.ActiveViewId = (doc.AllElements.OfType<View>().FirstOrDefault()
                    ?? AddElement(doc, new ViewPlan { Name = "Piano terra", Category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Views) })).Id;

            // The project parameters reach every element of their categories, even those the file gives no value.
            foreach (BindingMap.Entry entry in doc.ParameterBindings.Entries)
                foreach (Element elem in doc.AllElements)
                    if (!elem.ParameterList.Any(p => p.Definition.Name == entry.Key.Name))
                        AddBoundParameter(entry, elem);
            return doc;
        }

        private static void AddBoundParameter(BindingMap.Entry entry, Element elem)
        {
            if (elem.Category == null || !entry.Binding.Categories.Contains(elem.Category.Id) || (elem is ElementType) != (entry.Binding is TypeBinding))
                return;
            elem.ParameterList.Add(new Parameter { Element = elem, Definition = entry.ElementDefinition, StorageType = entry.ElementDefinition.StorageFromDataType(), IsShared = entry.Shared });
        }

        private static Element AddElement(Document doc, Element elem)
        {
            long id = doc.Elements.Count == 0 ? 1 : doc.Elements.Keys.Max() + 1;
            elem.Id = new ElementId(id);
            elem.UniqueId = NewUniqueId(id);
            elem.Document = doc;
            doc.Elements[id] = elem;
            return elem;
        }

        private static string NewUniqueId(long id)
        {
            return Guid.NewGuid().ToString() + "-" + id.ToString("x8");
        }

        private static IEnumerable<JToken> Array(JObject parent, string name)
        {
            return parent[name] as JArray ?? new JArray();
        }

        private static ElementId CategoryId(JToken token)
        {
            if (token.Type == JTokenType.Integer)
                return new ElementId((long)token);
            return new ElementId((long)(BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), (string)token));
        }

        private static Type ElementClass(string name)
        {
            Type type = typeof(Element).Assembly.GetTypes().FirstOrDefault(t => typeof(Element).IsAssignableFrom(t) && (t.FullName == name || t.Name == name));
            if (type == null)
                throw new InvalidDataException("Unknown element class \"" + name + "\".");
            return type;
        }

        private static void ReadElement(Document doc, JObject e)
        {
            Element elem = (Element)Activator.CreateInstance(ElementClass((string)e["class"]), true);
            long id = (long)e["id"];
            elem.Id = new ElementId(id);
            elem.UniqueId = (string)e["uniqueId"] ?? NewUniqueId(id);
            elem.Name = (string)e["name"] ?? "";
            elem.Document = doc;
            if (e["category"] != null)
                elem.Category = doc.Settings.Categories.ById(CategoryId(e["category"]));
            elem.TypeId = Element.ReadId(e, "type");
            elem.LevelId = Element.ReadId(e, "level");
            elem.CreatedPhaseId = Element.ReadId(e, "createdPhase");
            elem.DemolishedPhaseId = Element.ReadId(e, "demolishedPhase");
            elem.GroupId = Element.ReadId(e, "group");
            elem.DesignOptionId = Element.ReadId(e, "designOption");
            if (e["workset"] != null)
                elem.WorksetId = new WorksetId((int)e["workset"]);
            elem.ReadExtra(e);

            foreach (JObject m in Array(e, "materials"))
                elem.Materials.Add(new MaterialQuantity
                {
                    MaterialId = new ElementId((long)m["material"]),
                    Paint = (bool?)m["paint"] ?? false,
                    Area = (double?)m["area"] ?? 0.0,
                    Volume = (double?)m["volume"] ?? 0.0,
                });

            foreach (JObject p in Array(e, "parameters"))
                elem.ParameterList.Add(ReadParameter(doc, elem, p));

            foreach (JObject en in Array(e, "entities"))
            {
                Guid guid = new Guid((string)en["schema"]);
                Schema schema = Schema.Lookup(guid);
                if (schema == null)
                {
                    schema = new Schema
                    {
                        GUID = guid,
                        SchemaName = (string)en["schemaName"],
                        VendorId = (string)en["vendorId"],
                        ReadAccessLevel = (AccessLevel)Enum.Parse(typeof(AccessLevel), (string)en["readAccess"] ?? "Public"),
                        WriteAccessLevel = (AccessLevel)Enum.Parse(typeof(AccessLevel), (string)en["writeAccess"] ?? "Public"),
                    };
                    foreach (JObject f in Array(en, "fields"))
                        schema.Fields.Add(new Field { FieldName = (string)f["name"], ValueType = Type.GetType((string)f["type"] ?? "System.String"), Documentation = (string)f["documentation"], Schema = schema });
                    Schema.Add(schema);
                }
                Entity entity = new Entity(schema);
                foreach (JObject f in Array(en, "fields"))
                {
                    Field field = schema.GetField((string)f["name"]);
                    if (field != null && f["value"] != null)
                        entity.Values[field.FieldName] = f["value"].ToObject(field.ValueType);
                }
                elem.Entities[guid] = entity;
            }

            if (doc.Elements.ContainsKey(id))
                throw new InvalidDataException("Two elements have the id " + id + ".");
            doc.Elements[id] = elem;
        }

        private static Parameter ReadParameter(Document doc, Element elem, JObject p)
        {
            string name = (string)p["name"];
            Parameter param = new Parameter { Element = elem, IsReadOnly = (bool?)p["readOnly"] ?? false };
            BindingMap.Entry entry = p["builtIn"] == null ? doc.ParameterBindings.Entries.FirstOrDefault(b => b.Key.Name == name) : null;
            if (entry != null)
            {
                param.Definition = entry.ElementDefinition;
                param.IsShared = entry.Shared;
            }
            else
            {
                InternalDefinition def = new InternalDefinition { Name = name };
                JToken builtIn = p["builtIn"];
                if (builtIn != null)
                    def.BuiltInParameter = builtIn.Type == JTokenType.Integer ? (BuiltInParameter)(int)builtIn : (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), (string)builtIn);
                def.DataType = p["spec"] != null ? Known.FromName(Known.Specs, (string)p["spec"]) : new ForgeTypeId("");
                def.GroupTypeId = Known.FromName(Known.Groups, (string)p["group"] ?? "Other");
                param.Definition = def;
                param.IsShared = (bool?)p["shared"] ?? false;
            }
            param.StorageType = p["storage"] != null
                ? (StorageType)Enum.Parse(typeof(StorageType), (string)p["storage"])
                : param.Definition.DataType.TypeId != "" ? param.Definition.StorageFromDataType() : StorageType.String;

            JToken value = p["value"];
            if (value != null && value.Type != JTokenType.Null)
            {
                switch (param.StorageType)
                {
                    case StorageType.Double: param.Value = (double)value; break;
                    case StorageType.Integer: param.Value = (int)value; break;
                    case StorageType.String: param.Value = (string)value; break;
                    case StorageType.ElementId: param.Value = new ElementId((long)value); break;
                }
            }
            return param;
        }

        // ------------------------------------------------------------ writing

        internal static void Write(Document doc, string fileName)
        {
            JObject root = new JObject();
            if (doc.IsFamilyDocument)
                root["isFamilyDocument"] = true;
            JObject units = new JObject();
            foreach (var kv in Known.DefaultDisplayUnits)
                units[kv.Key] = Known.ShortName(Known.Units, doc.Units.Display[Known.Specs[kv.Key]]);
            root["units"] = units;
            root["computeVolumes"] = doc.ComputeVolumes;
            root["activeView"] = doc.ActiveViewId.Value;
            if (doc.Worksets.Count > 0)
                root["worksets"] = new JArray(doc.Worksets.Select(w => new JObject { ["id"] = w.Id.IntegerValue, ["name"] = w.Name, ["uniqueId"] = w.UniqueId.ToString() }));

            JArray bindings = new JArray();
            foreach (BindingMap.Entry entry in doc.ParameterBindings.Entries)
                bindings.Add(new JObject
                {
                    ["name"] = entry.Key.Name,
                    ["spec"] = Known.ShortName(Known.Specs, entry.Key.DataType),
                    ["group"] = Known.ShortName(Known.Groups, entry.Key.GroupTypeId),
                    ["kind"] = entry.Binding is TypeBinding ? "type" : "instance",
                    ["shared"] = entry.Shared,
                    ["categories"] = new JArray(entry.Binding.Categories.Cast<Category>().Select(c => CategoryName(c.Id))),
                });
            root["bindings"] = bindings;

            JArray elements = new JArray();
            foreach (Element elem in doc.AllElements)
                elements.Add(WriteElement(doc, elem));
            root["elements"] = elements;
            StringWriter text = new StringWriter();
            WriteToken(text, root, 0);
            text.WriteLine();
            File.WriteAllText(fileName, text.ToString());
        }

        /// <summary>
        /// Writes indented JSON, keeping on one line the arrays of plain values and, from the third level down, the
        /// objects of plain values (a parameter, a material, a layer), so the file stays short and readable.
        /// </summary>
        private static void WriteToken(TextWriter w, JToken token, int level)
        {
            string pad = new string(' ', 2 * level);
            bool plain = token is JObject o ? o.Properties().All(p => !(p.Value is JContainer))
                : token is JArray a && a.All(i => !(i is JContainer));
            if (token is JObject obj && !(plain && level >= 3))
            {
                w.Write("{");
                bool first = true;
                foreach (JProperty prop in obj.Properties())
                {
                    w.Write(first ? "\n" : ",\n");
                    first = false;
                    w.Write(pad + "  " + JsonConvert.ToString(prop.Name) + ": ");
                    WriteToken(w, prop.Value, level + 1);
                }
                w.Write(first ? "}" : "\n" + pad + "}");
            }
            else if (token is JArray array && !plain)
            {
                w.Write("[");
                bool first = true;
                foreach (JToken item in array)
                {
                    w.Write(first ? "\n" : ",\n");
                    first = false;
                    w.Write(pad + "  ");
                    WriteToken(w, item, level + 1);
                }
                w.Write(first ? "]" : "\n" + pad + "]");
            }
            else if (token is JObject plainObject)
                w.Write("{" + string.Join(", ", plainObject.Properties().Select(p => JsonConvert.ToString(p.Name) + ": " + p.Value.ToString(Formatting.None))) + "}");
            else if (token is JArray plainArray)
                w.Write("[" + string.Join(", ", plainArray.Select(i => i.ToString(Formatting.None))) + "]");
            else
                w.Write(token.ToString(Formatting.None));
        }

        private static JToken CategoryName(ElementId id)
        {
            return Enum.IsDefined(typeof(BuiltInCategory), (int)id.Value) ? (JToken)((BuiltInCategory)(int)id.Value).ToString() : id.Value;
        }

        private static JObject WriteElement(Document doc, Element elem)
        {
            Type type = elem.GetType();
            JObject e = new JObject
            {
                ["id"] = elem.Id.Value,
                ["uniqueId"] = elem.UniqueId,
                ["class"] = type.Namespace == "Autodesk.Revit.DB" ? type.Name : type.FullName,
                ["name"] = elem.Name,
            };
            if (elem.Category != null)
                e["category"] = CategoryName(elem.Category.Id);
            Element.WriteId(e, "type", elem.TypeId);
            Element.WriteId(e, "level", elem.LevelId);
            Element.WriteId(e, "createdPhase", elem.CreatedPhaseId);
            Element.WriteId(e, "demolishedPhase", elem.DemolishedPhaseId);
            Element.WriteId(e, "group", elem.GroupId);
            Element.WriteId(e, "designOption", elem.DesignOptionId);
            if (elem.WorksetId != WorksetId.InvalidWorksetId)
                e["workset"] = elem.WorksetId.IntegerValue;
            elem.WriteExtra(e);

            if (elem.Materials.Count > 0)
                e["materials"] = new JArray(elem.Materials.Select(m => new JObject { ["material"] = m.MaterialId.Value, ["paint"] = m.Paint, ["area"] = m.Area, ["volume"] = m.Volume }));

            JArray parameters = new JArray();
            foreach (Parameter param in elem.ParameterList)
            {
                JObject p = new JObject { ["name"] = param.Definition.Name };
                bool bound = doc.ParameterBindings.Entries.Any(b => b.ElementDefinition == param.Definition);
                if (!bound)
                {
                    InternalDefinition def = (InternalDefinition)param.Definition;
                    if (def.BuiltInParameter != BuiltInParameter.INVALID)
                        p["builtIn"] = Enum.IsDefined(typeof(BuiltInParameter), def.BuiltInParameter) ? (JToken)def.BuiltInParameter.ToString() : (int)def.BuiltInParameter;
                    p["storage"] = param.StorageType.ToString();
                    if (def.DataType.TypeId != "")
                        p["spec"] = Known.ShortName(Known.Specs, def.DataType);
                    p["group"] = Known.ShortName(Known.Groups, def.GroupTypeId);
                    if (param.IsShared)
                        p["shared"] = true;
                }
                if (param.IsReadOnly)
                    p["readOnly"] = true;
                if (param.HasValue)
                    p["value"] = param.StorageType == StorageType.ElementId ? ((ElementId)param.Value).Value : JToken.FromObject(param.Value);
                parameters.Add(p);
            }
            e["parameters"] = parameters;

            if (elem.Entities.Count > 0)
                e["entities"] = new JArray(elem.Entities.Values.Select(en => new JObject
                {
                    ["schema"] = en.Schema.GUID.ToString(),
                    ["schemaName"] = en.Schema.SchemaName,
                    ["vendorId"] = en.Schema.VendorId,
                    ["readAccess"] = en.Schema.ReadAccessLevel.ToString(),
                    ["writeAccess"] = en.Schema.WriteAccessLevel.ToString(),
                    ["fields"] = new JArray(en.Schema.Fields.Select(f => new JObject
                    {
                        ["name"] = f.FieldName,
                        ["type"] = f.ValueType.FullName,
                        ["value"] = en.Values.ContainsKey(f.FieldName) && en.Values[f.FieldName] != null ? JToken.FromObject(en.Values[f.FieldName]) : null,
                    })),
                }));
            return e;
        }
    }
}
