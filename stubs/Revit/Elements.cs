// Stand-in for the Revit API (RevitAPI.dll): the element classes. The add-in classifies elements by their class's
// full name, so each class here has Revit's name and namespace; the model file names the class of each element.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    public class Element : IDisposable
    {
        internal ElementId TypeId = ElementId.InvalidElementId;
        internal ElementId DesignOptionId = ElementId.InvalidElementId;
        internal readonly List<Parameter> ParameterList = new List<Parameter>();
        internal readonly List<MaterialQuantity> Materials = new List<MaterialQuantity>();
        internal readonly Dictionary<Guid, Entity> Entities = new Dictionary<Guid, Entity>();

        internal Element() { }

        public ElementId Id { get; internal set; }
        public string UniqueId { get; internal set; }
        public virtual string Name { get; internal set; }
        public Document Document { get; internal set; }
        public Category Category { get; internal set; }
        public ElementId LevelId { get; internal set; } = ElementId.InvalidElementId;
        public ElementId CreatedPhaseId { get; internal set; } = ElementId.InvalidElementId;
        public ElementId DemolishedPhaseId { get; internal set; } = ElementId.InvalidElementId;
        public ElementId GroupId { get; internal set; } = ElementId.InvalidElementId;
        public WorksetId WorksetId { get; internal set; } = WorksetId.InvalidWorksetId;

        public DesignOption DesignOption { get { return Document.GetElement(DesignOptionId) as DesignOption; } }

        public ElementId GetTypeId() { return TypeId; }

        public bool IsPhaseCreatedValid(ElementId phaseId)
        {
            return Document.GetElement(phaseId) is Phase;
        }

        /// <summary>A phase is valid for demolition if it exists and does not come before the phase of creation.</summary>
        public bool IsPhaseDemolishedValid(ElementId phaseId)
        {
            Phase phase = Document.GetElement(phaseId) as Phase;
            if (phase == null)
                return false;
            Phase created = Document.GetElement(CreatedPhaseId) as Phase;
            if (created == null)
                return true;
            List<Phase> order = Document.Phases.Cast<Phase>().ToList();
            return order.IndexOf(phase) >= order.IndexOf(created);
        }

        public ParameterSet Parameters { get { return new ParameterSet(ParameterList); } }
        public IList<Parameter> GetOrderedParameters() { return ParameterList.ToList(); }
        public IList<Parameter> GetParameters(string name) { return ParameterList.Where(p => p.Definition.Name == name).ToList(); }
        public ParameterMap ParametersMap { get { return new ParameterMap(ParameterList); } }

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            return ParameterList.FirstOrDefault(p => p.Definition is InternalDefinition d && d.BuiltInParameter == parameterId && parameterId != BuiltInParameter.INVALID);
        }

        public ICollection<ElementId> GetMaterialIds(bool returnPaintMaterials)
        {
            return Materials.Where(m => m.Paint == returnPaintMaterials).Select(m => m.MaterialId).ToList();
        }

        public double GetMaterialArea(ElementId materialId, bool usePaintMaterial)
        {
            MaterialQuantity m = Materials.FirstOrDefault(q => q.MaterialId == materialId && q.Paint == usePaintMaterial);
            return m == null ? 0.0 : m.Area;
        }

        public double GetMaterialVolume(ElementId materialId)
        {
            MaterialQuantity m = Materials.FirstOrDefault(q => q.MaterialId == materialId && !q.Paint);
            return m == null ? 0.0 : m.Volume;
        }

        /// <summary>
        /// A null schema gives a new Entity in this stub, unlike Revit, which throws
        /// ArgumentNullException for a null argument.
        /// </summary>
        public Entity GetEntity(Schema schema)
        {
            Entity entity;
            if (schema != null && Entities.TryGetValue(schema.GUID, out entity))
                return entity.Copy();
            return new Entity();
        }

        public void SetEntity(Entity entity)
        {
            Document.CheckModifiable();
            Guid guid = entity.Schema.GUID;
            Entity old;
            bool had = Entities.TryGetValue(guid, out old);
            Entities[guid] = entity.Copy();
            Document.Changed(Id, () => { if (had) Entities[guid] = old; else Entities.Remove(guid); });
        }

        public static ChangeType GetChangeTypeAny() { return ChangeType.Any; }
        public static ChangeType GetChangeTypeElementDeletion() { return ChangeType.Deletion; }

        /// <summary>
        /// Dispose does nothing in this stub, unlike Revit, where it releases the native object
        /// that the managed element wraps.
        /// </summary>
        public void Dispose() { }

        /// <summary>Reads the fields of the model file that belong to this class.</summary>
        internal virtual void ReadExtra(JObject json) { }
        /// <summary>Writes the fields of the model file that belong to this class.</summary>
        internal virtual void WriteExtra(JObject json) { }

        internal static ElementId ReadId(JObject json, string name)
        {
            JToken t = json[name];
            return t == null || t.Type == JTokenType.Null ? ElementId.InvalidElementId : new ElementId((long)t);
        }

        internal static void WriteId(JObject json, string name, ElementId id)
        {
            if (id != null && id != ElementId.InvalidElementId)
                json[name] = id.Value;
        }
    }

    /// <summary>Quantity of one material in an element, in internal units (ft², ft³).</summary>
    internal class MaterialQuantity
    {
        public ElementId MaterialId;
        public bool Paint;
        public double Area;
        public double Volume;
    }

    public class ElementType : Element
    {
        internal ElementType() { }
        public string FamilyName { get; internal set; } = "";
        internal override void ReadExtra(JObject json) { FamilyName = (string)json["familyName"] ?? ""; }
        internal override void WriteExtra(JObject json) { json["familyName"] = FamilyName; }
    }

    public class HostObjAttributes : ElementType
    {
        internal CompoundStructure Structure;
        internal HostObjAttributes() { }
        public CompoundStructure GetCompoundStructure() { return Structure; }

        internal override void ReadExtra(JObject json)
        {
            base.ReadExtra(json);
            JArray layers = json["layers"] as JArray;
            if (layers == null)
                return;
            Structure = new CompoundStructure();
            int layerId = 0;
            foreach (JObject l in layers)
            {
                Structure.Layers.Add(new CompoundStructureLayer
                {
                    LayerId = layerId++,
                    Width = (double?)l["width"] ?? 0.0,
                    MaterialId = ReadId(l, "material"),
                    Function = (MaterialFunctionAssignment)Enum.Parse(typeof(MaterialFunctionAssignment), (string)l["function"] ?? "Structure"),
                });
            }
        }

        internal override void WriteExtra(JObject json)
        {
            base.WriteExtra(json);
            if (Structure == null)
                return;
            JArray layers = new JArray();
            foreach (CompoundStructureLayer l in Structure.Layers)
            {
                JObject jl = new JObject { ["function"] = l.Function.ToString(), ["width"] = l.Width };
                WriteId(jl, "material", l.MaterialId);
                layers.Add(jl);
            }
            json["layers"] = layers;
        }
    }

    public class CompoundStructure
    {
        internal readonly List<CompoundStructureLayer> Layers = new List<CompoundStructureLayer>();
        internal CompoundStructure() { }
        public IList<CompoundStructureLayer> GetLayers() { return Layers.ToList(); }
    }

    public class CompoundStructureLayer
    {
        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;
        public double Width { get; set; }
        public int LayerId { get; internal set; }
        public MaterialFunctionAssignment Function { get; set; }
    }

    public class WallType : HostObjAttributes { internal WallType() { } }
    public class FloorType : HostObjAttributes { internal FloorType() { } }
    public class RoofType : HostObjAttributes { internal RoofType() { } }
    public class CeilingType : HostObjAttributes { internal CeilingType() { } }
    public class HostedSweepType : HostObjAttributes { internal HostedSweepType() { } }
    public class SlabEdgeType : HostedSweepType { internal SlabEdgeType() { } }

    public class InsertableObject : ElementType { internal InsertableObject() { } }

    public class FamilySymbol : InsertableObject
    {
        internal ElementId FamilyId = ElementId.InvalidElementId;
        internal FamilySymbol() { }
        public Family Family { get { return Document.GetElement(FamilyId) as Family; } }
        internal override void ReadExtra(JObject json) { base.ReadExtra(json); FamilyId = ReadId(json, "family"); }
        internal override void WriteExtra(JObject json) { base.WriteExtra(json); WriteId(json, "family", FamilyId); }
    }

    public class MullionType : FamilySymbol { internal MullionType() { } }
    public class GroupType : ElementType { internal GroupType() { } }

    public class Family : Element
    {
        internal Family() { }
        public ISet<ElementId> GetFamilySymbolIds()
        {
            return new HashSet<ElementId>(Document.AllElements.OfType<FamilySymbol>().Where(s => s.FamilyId == Id).Select(s => s.Id));
        }
    }

    public class HostObject : Element { internal HostObject() { } }

    public class Wall : HostObject
    {
        internal readonly List<ElementId> StackedMembers = new List<ElementId>();
        internal Wall() { }
        public double Width { get; internal set; }
        public bool IsStackedWall { get { return StackedMembers.Count > 0; } }
        public bool IsStackedWallMember { get { return Document.AllElements.OfType<Wall>().Any(w => w.StackedMembers.Contains(Id)); } }
        public IList<ElementId> GetStackedWallMemberIds() { return StackedMembers.ToList(); }

        internal override void ReadExtra(JObject json)
        {
            Width = (double?)json["width"] ?? 0.0;
            if (json["stackedMembers"] is JArray members)
                StackedMembers.AddRange(members.Select(m => new ElementId((long)m)));
        }

        internal override void WriteExtra(JObject json)
        {
            json["width"] = Width;
            if (StackedMembers.Count > 0)
                json["stackedMembers"] = new JArray(StackedMembers.Select(m => m.Value));
        }
    }

    public class CeilingAndFloor : HostObject { internal CeilingAndFloor() { } }
    public class Floor : CeilingAndFloor { internal Floor() { } }
    public class Ceiling : CeilingAndFloor { internal Ceiling() { } }
    public class RoofBase : HostObject { internal RoofBase() { } }
    public class FootPrintRoof : RoofBase { internal FootPrintRoof() { } }
    public class ExtrusionRoof : RoofBase { internal ExtrusionRoof() { } }
    public class WallSweep : HostObject { internal WallSweep() { } }
    public class MEPCurve : HostObject { internal MEPCurve() { } }

    public class Instance : Element { internal Instance() { } }

    public class FamilyInstance : Instance
    {
        internal ElementId HostId = ElementId.InvalidElementId;
        internal ElementId RoomId = ElementId.InvalidElementId;
        internal ElementId FromRoomId = ElementId.InvalidElementId;
        internal ElementId ToRoomId = ElementId.InvalidElementId;
        internal ElementId SuperComponentId = ElementId.InvalidElementId;
        internal FamilyInstance() { }

        public Element Host { get { return Document.GetElement(HostId); } }
        public FamilySymbol Symbol { get { return Document.GetElement(TypeId) as FamilySymbol; } }
        public Structure.StructuralType StructuralType { get; internal set; }
        public Architecture.Room Room { get { return Document.GetElement(RoomId) as Architecture.Room; } }
        public Architecture.Room FromRoom { get { return Document.GetElement(FromRoomId) as Architecture.Room; } }
        public Architecture.Room ToRoom { get { return Document.GetElement(ToRoomId) as Architecture.Room; } }
        public Element SuperComponent { get { return Document.GetElement(SuperComponentId); } }

        public ICollection<ElementId> GetSubComponentIds()
        {
            return Document.AllElements.OfType<FamilyInstance>().Where(f => f.SuperComponentId == Id).Select(f => f.Id).ToList();
        }

        internal override void ReadExtra(JObject json)
        {
            HostId = ReadId(json, "host");
            RoomId = ReadId(json, "room");
            FromRoomId = ReadId(json, "fromRoom");
            ToRoomId = ReadId(json, "toRoom");
            SuperComponentId = ReadId(json, "superComponent");
            StructuralType = (Structure.StructuralType)Enum.Parse(typeof(Structure.StructuralType), (string)json["structuralType"] ?? "NonStructural");
        }

        internal override void WriteExtra(JObject json)
        {
            WriteId(json, "host", HostId);
            WriteId(json, "room", RoomId);
            WriteId(json, "fromRoom", FromRoomId);
            WriteId(json, "toRoom", ToRoomId);
            WriteId(json, "superComponent", SuperComponentId);
            json["structuralType"] = StructuralType.ToString();
        }
    }

    public class Mullion : FamilyInstance { internal Mullion() { } }

    public class Level : Element
    {
        internal Level() { }
        public double Elevation { get; internal set; }
        public double ProjectElevation { get; internal set; }

        internal override void ReadExtra(JObject json)
        {
            Elevation = (double?)json["elevation"] ?? 0.0;
            ProjectElevation = (double?)json["projectElevation"] ?? Elevation;
        }

        internal override void WriteExtra(JObject json)
        {
            json["elevation"] = Elevation;
            json["projectElevation"] = ProjectElevation;
        }
    }

    public class Material : Element { internal Material() { } }
    public class Phase : Element { internal Phase() { } }
    public class ProjectInfo : Element { internal ProjectInfo() { } }
    public class CurveElement : Element { internal CurveElement() { } }
    public class ModelCurve : CurveElement { internal ModelCurve() { } }
    public class SpatialElement : Element { internal SpatialElement() { } }

    public class DesignOption : Element
    {
        internal DesignOption() { }
        public bool IsPrimary { get; internal set; }
        internal override void ReadExtra(JObject json) { IsPrimary = (bool?)json["isPrimary"] ?? false; }
        internal override void WriteExtra(JObject json) { json["isPrimary"] = IsPrimary; }
    }

    public class Group : Element
    {
        internal Group() { }
        public IList<ElementId> GetMemberIds()
        {
            return Document.AllElements.Where(e => e.GroupId == Id).Select(e => e.Id).ToList();
        }
    }

    public class Part : Element
    {
        internal readonly List<ElementId> SourceIds = new List<ElementId>();
        internal Part() { }
        public bool Excluded { get; internal set; }
        public IList<LinkElementId> GetSourceElementIds() { return SourceIds.Select(id => new LinkElementId(id)).ToList(); }

        internal override void ReadExtra(JObject json)
        {
            Excluded = (bool?)json["excluded"] ?? false;
            if (json["sourceElements"] is JArray sources)
                SourceIds.AddRange(sources.Select(s => new ElementId((long)s)));
        }

        internal override void WriteExtra(JObject json)
        {
            json["excluded"] = Excluded;
            json["sourceElements"] = new JArray(SourceIds.Select(s => s.Value));
        }
    }

    public static class PartUtils
    {
        public static bool HasAssociatedParts(Document document, ElementId elementId)
        {
            return document.AllElements.OfType<Part>().Any(p => p.SourceIds.Contains(elementId));
        }
    }

    /// <summary>Area and volume computation settings of a document.</summary>
    public class AreaVolumeSettings : Element
    {
        internal AreaVolumeSettings() { }

        /// <summary>
        /// Each call here builds a new object with an invalid id and an empty name, unlike Revit,
        /// where these settings are an element stored in the document with its own id.
        /// </summary>
        public static AreaVolumeSettings GetAreaVolumeSettings(Document document)
        {
            return new AreaVolumeSettings { Document = document, Id = ElementId.InvalidElementId, UniqueId = "", Name = "" };
        }

        /// <summary>
        /// Setting this here needs no open transaction, unlike Revit, which throws when the
        /// document is not modifiable.
        /// </summary>
        public bool ComputeVolumes
        {
            get { return Document.ComputeVolumes; }
            set { Document.ComputeVolumes = value; }
        }
    }

    public class View : Element
    {
        internal readonly List<ElementId> IsolatedElements = new List<ElementId>();
        internal readonly List<ElementId> IsolatedCategories = new List<ElementId>();
        internal View() { }

        public PartsVisibility PartsVisibility { get; set; } = PartsVisibility.ShowPartsAndOriginal;

        /// <summary>(stand-in) The elements isolated by the temporary hide/isolate mode, empty when it is off.</summary>
        public ICollection<ElementId> TemporaryIsolatedElementIds { get { return IsolatedElements.ToList(); } }
        /// <summary>(stand-in) The categories isolated by the temporary hide/isolate mode, empty when it is off.</summary>
        public ICollection<ElementId> TemporaryIsolatedCategoryIds { get { return IsolatedCategories.ToList(); } }

        public void IsolateElementTemporary(ElementId elementId) { IsolateElementsTemporary(new List<ElementId> { elementId }); }
        public void IsolateCategoryTemporary(ElementId categoryId) { IsolateCategoriesTemporary(new List<ElementId> { categoryId }); }

        public void IsolateElementsTemporary(ICollection<ElementId> elementIds)
        {
            IsolatedElements.Clear();
            IsolatedCategories.Clear();
            IsolatedElements.AddRange(elementIds);
        }

        public void IsolateCategoriesTemporary(ICollection<ElementId> categoryIds)
        {
            IsolatedElements.Clear();
            IsolatedCategories.Clear();
            IsolatedCategories.AddRange(categoryIds);
        }

        /// <summary>
        /// Only TemporaryHideIsolate is acted on in this stub, and any other mode is ignored,
        /// unlike Revit, which turns off whichever temporary mode is passed.
        /// </summary>
        public void DisableTemporaryViewMode(TemporaryViewMode mode)
        {
            if (mode == TemporaryViewMode.TemporaryHideIsolate)
            {
                IsolatedElements.Clear();
                IsolatedCategories.Clear();
            }
        }

        internal override void ReadExtra(JObject json)
        {
            PartsVisibility = (PartsVisibility)Enum.Parse(typeof(PartsVisibility), (string)json["partsVisibility"] ?? "ShowPartsAndOriginal");
        }

        internal override void WriteExtra(JObject json) { json["partsVisibility"] = PartsVisibility.ToString(); }
    }

    public class ViewPlan : View { internal ViewPlan() { } }
    public class View3D : View { internal View3D() { } }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement { internal Room() { } }
    public class FasciaType : HostedSweepType { internal FasciaType() { } }
    public class GutterType : HostedSweepType { internal GutterType() { } }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : MEPCurve { internal Pipe() { } }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Duct : MEPCurve { internal Duct() { } }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class Conduit : MEPCurve { internal Conduit() { } }
}

namespace Autodesk.Revit.DB.Analysis
{
    public class MassZone : Element { internal MassZone() { } }
}
