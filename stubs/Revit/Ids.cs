// Stand-in for the Revit API (RevitAPI.dll): ids, type ids and units. Revit, the host program, can't be had here.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class APIObject : IDisposable
    {
        /// <summary>
        /// Dispose does nothing in this stub. In Revit it releases the object's native counterpart.
        /// </summary>
        public void Dispose() { }
    }

    public class AddInId
    {
        private readonly Guid _guid;
        public AddInId(Guid val) { _guid = val; }
        public Guid GetGUID() { return _guid; }
    }

    /// <summary>Element id; equal by value, written as its number.</summary>
    public class ElementId : IEquatable<ElementId>
    {
        public static ElementId InvalidElementId { get; } = new ElementId(-1L);

        public ElementId(long id) { Value = id; }
        public ElementId(BuiltInParameter parameterId) { Value = (long)parameterId; }
        public ElementId(BuiltInCategory categoryId) { Value = (long)categoryId; }

        public long Value { get; }
        public int IntegerValue { get { return (int)Value; } }

        public bool Equals(ElementId other) { return !ReferenceEquals(other, null) && other.Value == Value; }
        public override bool Equals(object obj) { return Equals(obj as ElementId); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        public static bool operator ==(ElementId a, ElementId b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(ElementId a, ElementId b) { return !(a == b); }
    }

    public class WorksetId : IEquatable<WorksetId>
    {
        public static WorksetId InvalidWorksetId { get; } = new WorksetId(-1);

        public WorksetId(int id) { IntegerValue = id; }
        public int IntegerValue { get; }

        public bool Equals(WorksetId other) { return !ReferenceEquals(other, null) && other.IntegerValue == IntegerValue; }
        public override bool Equals(object obj) { return Equals(obj as WorksetId); }
        public override int GetHashCode() { return IntegerValue; }
        public override string ToString() { return IntegerValue.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        public static bool operator ==(WorksetId a, WorksetId b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(WorksetId a, WorksetId b) { return !(a == b); }
    }

    public class LinkElementId
    {
        /// <summary>
        /// Revit's LinkElementId also carries the link instance id and the linked element's id.
        /// This stub keeps only the host element id.
        /// </summary>
        public LinkElementId(ElementId hostElementId) { HostElementId = hostElementId; }
        public ElementId HostElementId { get; }
    }

    /// <summary>Identifier of a spec, unit or parameter group; equal by its TypeId string.</summary>
    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId(string typeId) { TypeId = typeId ?? ""; }
        public string TypeId { get; }
        public bool IsValidObject { get { return true; } }

        public bool Equals(ForgeTypeId other) { return !ReferenceEquals(other, null) && other.TypeId == TypeId; }
        public override bool Equals(object obj) { return Equals(obj as ForgeTypeId); }
        public override int GetHashCode() { return TypeId.GetHashCode(); }
        public override string ToString() { return TypeId; }
        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) { return !(a == b); }
    }

    public static class SpecTypeId
    {
        public static ForgeTypeId Number { get; } = new ForgeTypeId("autodesk.spec.aec:number-2.0.0");
        public static ForgeTypeId Currency { get; } = new ForgeTypeId("autodesk.spec.aec:currency-2.0.0");
        public static ForgeTypeId Length { get; } = new ForgeTypeId("autodesk.spec.aec:length-2.0.0");
        public static ForgeTypeId Area { get; } = new ForgeTypeId("autodesk.spec.aec:area-2.0.0");
        public static ForgeTypeId Volume { get; } = new ForgeTypeId("autodesk.spec.aec:volume-2.0.0");

        public static class Boolean
        {
            public static ForgeTypeId YesNo { get; } = new ForgeTypeId("autodesk.spec:spec.bool-1.0.0");
        }
        public static class Int
        {
            public static ForgeTypeId Integer { get; } = new ForgeTypeId("autodesk.spec:spec.int64-2.0.0");
        }
        public static class Reference
        {
            public static ForgeTypeId Material { get; } = new ForgeTypeId("autodesk.spec.aec:material-2.0.0");
        }
        public static class String
        {
            public static ForgeTypeId Text { get; } = new ForgeTypeId("autodesk.spec:spec.string-2.0.0");
            public static ForgeTypeId Url { get; } = new ForgeTypeId("autodesk.spec.string:url-2.0.0");
        }
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Meters { get; } = new ForgeTypeId("autodesk.unit.unit:meters-1.0.1");
        public static ForgeTypeId Centimeters { get; } = new ForgeTypeId("autodesk.unit.unit:centimeters-1.0.1");
        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId("autodesk.unit.unit:millimeters-1.0.1");
        public static ForgeTypeId SquareMeters { get; } = new ForgeTypeId("autodesk.unit.unit:squareMeters-1.0.1");
        public static ForgeTypeId SquareCentimeters { get; } = new ForgeTypeId("autodesk.unit.unit:squareCentimeters-1.0.1");
        public static ForgeTypeId SquareMillimeters { get; } = new ForgeTypeId("autodesk.unit.unit:squareMillimeters-1.0.1");
        public static ForgeTypeId CubicMeters { get; } = new ForgeTypeId("autodesk.unit.unit:cubicMeters-1.0.1");
        public static ForgeTypeId CubicCentimeters { get; } = new ForgeTypeId("autodesk.unit.unit:cubicCentimeters-1.0.1");
        public static ForgeTypeId CubicMillimeters { get; } = new ForgeTypeId("autodesk.unit.unit:cubicMillimeters-1.0.1");
    }

    public static class GroupTypeId
    {
        public static ForgeTypeId Data { get; } = new ForgeTypeId("autodesk.parameter.group:data-1.0.0");
    }

    /// <summary>Conversion from internal units (feet, square feet, cubic feet) to display units.</summary>
    public static class UnitUtils
    {
        /// <summary>
        /// Gives true only for the fourteen units in Known.UnitFactors. Revit knows many more
        /// units, and those give false here.
        /// </summary>
        public static bool IsUnit(ForgeTypeId typeId)
        {
            return typeId != null && Known.UnitFactors.ContainsKey(typeId.TypeId);
        }

        /// <summary>
        /// Multiplies by the table's factor, so 10 internal feet to Meters gives 10 × 0.3048 =
        /// 3.048. A unit Revit would convert but the table lacks throws ArgumentException here, as
        /// a non-unit does in Revit.
        /// </summary>
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId)
        {
            double factor;
            if (unitTypeId == null || !Known.UnitFactors.TryGetValue(unitTypeId.TypeId, out factor))
                throw new ArgumentException("unitTypeId is not a unit.", nameof(unitTypeId));
            return value * factor;
        }
    }

    public static class LabelUtils
    {
        /// <summary>
        /// Labels come from the fixed Italian table in Known, whatever the language. Revit gives
        /// the label in the session's language and covers groups this table lacks, which throw
        /// here.
        /// </summary>
        public static string GetLabelForGroup(ForgeTypeId groupTypeId)
        {
            string label;
            if (groupTypeId == null || !Known.GroupLabels.TryGetValue(groupTypeId.TypeId, out label))
                throw new ArgumentException("groupTypeId is not a parameter group.", nameof(groupTypeId));
            return label;
        }
    }

    /// <summary>The document's display units for each measurable spec.</summary>
    public class Units
    {
        internal readonly Dictionary<ForgeTypeId, ForgeTypeId> Display = new Dictionary<ForgeTypeId, ForgeTypeId>();

        /// <summary>
        /// A spec without an entry in Display throws, even a measurable one that Revit would give
        /// options for.
        /// </summary>
        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId)
        {
            ForgeTypeId unit;
            if (!Display.TryGetValue(specTypeId, out unit))
                throw new ArgumentException("specTypeId is not a measurable spec.", nameof(specTypeId));
            return new FormatOptions(unit);
        }
    }

    public class FormatOptions
    {
        /// <summary>
        /// These options hold only the unit. Revit's FormatOptions also carry rounding, a symbol
        /// and whether the project default is used.
        /// </summary>
        private readonly ForgeTypeId _unit;
        internal FormatOptions(ForgeTypeId unit) { _unit = unit; }
        public ForgeTypeId GetUnitTypeId() { return _unit; }
    }

    /// <summary>Fixed tables of the stand-in: short names of specs, units and groups (used by the model file), unit factors, group labels (Italian, as the Revit here speaks Italian).</summary>
    internal static class Known
    {
        internal static readonly Dictionary<string, double> UnitFactors = new Dictionary<string, double>
        {
            { "autodesk.unit.unit:feet-1.0.1", 1.0 },
            { UnitTypeId.Meters.TypeId, 0.3048 },
            { UnitTypeId.Centimeters.TypeId, 30.48 },
            { UnitTypeId.Millimeters.TypeId, 304.8 },
            { "autodesk.unit.unit:squareFeet-1.0.1", 1.0 },
            { UnitTypeId.SquareMeters.TypeId, 0.09290304 },
            { UnitTypeId.SquareCentimeters.TypeId, 929.0304 },
            { UnitTypeId.SquareMillimeters.TypeId, 92903.04 },
            { "autodesk.unit.unit:cubicFeet-1.0.1", 1.0 },
            { UnitTypeId.CubicMeters.TypeId, 0.028316846592 },
            { UnitTypeId.CubicCentimeters.TypeId, 28316.846592 },
            { UnitTypeId.CubicMillimeters.TypeId, 28316846.592 },
            { "autodesk.unit.unit:currency-1.0.0", 1.0 },
            { "autodesk.unit.unit:general-1.0.1", 1.0 },
        };

        internal static readonly Dictionary<string, string> UnitSymbols = new Dictionary<string, string>
        {
            { "autodesk.unit.unit:feet-1.0.1", "'" },
            { UnitTypeId.Meters.TypeId, "m" },
            { UnitTypeId.Centimeters.TypeId, "cm" },
            { UnitTypeId.Millimeters.TypeId, "mm" },
            { "autodesk.unit.unit:squareFeet-1.0.1", "SF" },
            { UnitTypeId.SquareMeters.TypeId, "m²" },
            { UnitTypeId.SquareCentimeters.TypeId, "cm²" },
            { UnitTypeId.SquareMillimeters.TypeId, "mm²" },
            { "autodesk.unit.unit:cubicFeet-1.0.1", "CF" },
            { UnitTypeId.CubicMeters.TypeId, "m³" },
            { UnitTypeId.CubicCentimeters.TypeId, "cm³" },
            { UnitTypeId.CubicMillimeters.TypeId, "mm³" },
            { "autodesk.unit.unit:currency-1.0.0", "" },
            { "autodesk.unit.unit:general-1.0.1", "" },
        };

        internal static readonly Dictionary<string, ForgeTypeId> Units = new Dictionary<string, ForgeTypeId>
        {
            { "Feet", new ForgeTypeId("autodesk.unit.unit:feet-1.0.1") },
            { "Meters", UnitTypeId.Meters },
            { "Centimeters", UnitTypeId.Centimeters },
            { "Millimeters", UnitTypeId.Millimeters },
            { "SquareFeet", new ForgeTypeId("autodesk.unit.unit:squareFeet-1.0.1") },
            { "SquareMeters", UnitTypeId.SquareMeters },
            { "SquareCentimeters", UnitTypeId.SquareCentimeters },
            { "SquareMillimeters", UnitTypeId.SquareMillimeters },
            { "CubicFeet", new ForgeTypeId("autodesk.unit.unit:cubicFeet-1.0.1") },
            { "CubicMeters", UnitTypeId.CubicMeters },
            { "CubicCentimeters", UnitTypeId.CubicCentimeters },
            { "CubicMillimeters", UnitTypeId.CubicMillimeters },
            { "Currency", new ForgeTypeId("autodesk.unit.unit:currency-1.0.0") },
            { "General", new ForgeTypeId("autodesk.unit.unit:general-1.0.1") },
        };

        internal static readonly Dictionary<string, ForgeTypeId> Specs = new Dictionary<string, ForgeTypeId>
        {
            { "Text", SpecTypeId.String.Text },
            { "Url", SpecTypeId.String.Url },
            { "Number", SpecTypeId.Number },
            { "Integer", SpecTypeId.Int.Integer },
            { "YesNo", SpecTypeId.Boolean.YesNo },
            { "Material", SpecTypeId.Reference.Material },
            { "Length", SpecTypeId.Length },
            { "Area", SpecTypeId.Area },
            { "Volume", SpecTypeId.Volume },
            { "Currency", SpecTypeId.Currency },
        };

        /// <summary>Display unit of each measurable spec when the model file names none.</summary>
        internal static readonly Dictionary<string, string> DefaultDisplayUnits = new Dictionary<string, string>
        {
            { "Length", "Meters" }, { "Area", "SquareMeters" }, { "Volume", "CubicMeters" },
            { "Currency", "Currency" }, { "Number", "General" },
        };

        /// <summary>Text written in the DATATYPE column of a shared parameter file.</summary>
        internal static readonly Dictionary<string, string> SharedFileDataTypes = new Dictionary<string, string>
        {
            { "Text", "TEXT" }, { "Url", "URL" }, { "Number", "NUMBER" }, { "Integer", "INTEGER" }, { "YesNo", "YESNO" },
            { "Material", "MATERIAL" }, { "Length", "LENGTH" }, { "Area", "AREA" }, { "Volume", "VOLUME" }, { "Currency", "CURRENCY" },
        };

        internal static readonly Dictionary<string, ForgeTypeId> Groups = new Dictionary<string, ForgeTypeId>
        {
            { "Data", GroupTypeId.Data },
            { "Geometry", new ForgeTypeId("autodesk.parameter.group:geometry-1.0.0") },
            { "IdentityData", new ForgeTypeId("autodesk.parameter.group:identityData-1.0.0") },
            { "Constraints", new ForgeTypeId("autodesk.parameter.group:constraints-1.0.0") },
            { "Phasing", new ForgeTypeId("autodesk.parameter.group:phasing-1.0.0") },
            { "Materials", new ForgeTypeId("autodesk.parameter.group:materials-1.0.0") },
            { "Construction", new ForgeTypeId("autodesk.parameter.group:construction-1.0.0") },
            { "Text", new ForgeTypeId("autodesk.parameter.group:text-1.0.0") },
            { "Other", new ForgeTypeId("") },
        };

        internal static readonly Dictionary<string, string> GroupLabels = new Dictionary<string, string>
        {
            { GroupTypeId.Data.TypeId, "Dati" },
            { "autodesk.parameter.group:geometry-1.0.0", "Dimensioni" },
            { "autodesk.parameter.group:identityData-1.0.0", "Dati identità" },
            { "autodesk.parameter.group:constraints-1.0.0", "Vincoli" },
            { "autodesk.parameter.group:phasing-1.0.0", "Fasi" },
            { "autodesk.parameter.group:materials-1.0.0", "Materiali e finiture" },
            { "autodesk.parameter.group:construction-1.0.0", "Costruzione" },
            { "autodesk.parameter.group:text-1.0.0", "Testo" },
            { "", "Altro" },
        };

        /// <summary>Short name of a type id in one of the tables, else its TypeId.</summary>
        internal static string ShortName(Dictionary<string, ForgeTypeId> table, ForgeTypeId id)
        {
            if (id == null) return null;
            foreach (var kv in table)
                if (kv.Value == id) return kv.Key;
            return id.TypeId;
        }

        /// <summary>Type id named by a short name of the table, or given as a full TypeId.</summary>
        internal static ForgeTypeId FromName(Dictionary<string, ForgeTypeId> table, string name)
        {
            if (name == null) return null;
            ForgeTypeId id;
            return table.TryGetValue(name, out id) ? id : new ForgeTypeId(name);
        }
    }
}
