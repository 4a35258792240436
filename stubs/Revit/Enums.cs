// Stand-in for the Revit API (RevitAPI.dll, RevitAPIUI.dll): the enumerations the add-in uses. Where the add-in compares
// a value with a stored number (BuiltInCategory, BuiltInParameter) the value is Revit's own.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Categories of a document (a document of this stand-in has every one of them). The value is the category's id.
    /// OST_DuctTerminalLining has no counterpart in Revit: its value is made up.
    /// </summary>
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Walls = -2000011,
        OST_Windows = -2000014,
        OST_Doors = -2000023,
        OST_Floors = -2000032,
        OST_Roofs = -2000035,
        OST_Ceilings = -2000038,
        OST_Furniture = -2000080,
        OST_IOSModelGroups = -2000095,
        OST_Columns = -2000100,
        OST_Stairs = -2000120,
        OST_GenericModel = -2000151,
        OST_Rooms = -2000160,
        OST_CurtainWallPanels = -2000170,
        OST_CurtainWallMullions = -2000171,
        OST_Levels = -2000240,
        OST_Views = -2000279,
        OST_Materials = -2000700,
        OST_Parts = -2002000,
        OST_ProjectInformation = -2003101,
        OST_StructuralFraming = -2001320,
        OST_StructuralColumns = -2001330,
        OST_DuctCurves = -2008000,
        OST_DuctTerminal = -2008013,
        OST_PipeCurves = -2008044,
        OST_DuctTerminalLining = -2008990,
    }

    /// <summary>Built-in parameters the add-in names, with Revit's values, and those the example model uses.</summary>
    public enum BuiltInParameter
    {
        INVALID = -1,
        ELEM_TYPE_PARAM = -1002050,
        ELEM_FAMILY_PARAM = -1002051,
        ELEM_PARTITION_PARAM = -1002053,
        CURVE_ELEM_LENGTH = -1004005,
        ALL_MODEL_INSTANCE_COMMENTS = -1010106,
        HOST_AREA_COMPUTED = -1012805,
        HOST_VOLUME_COMPUTED = -1012806,
        IFC_GUID = -1019000,
        IFC_TYPE_GUID = -1019001,
        ELEM_CATEGORY_PARAM_MT = -1140363,
    }

    public enum StorageType { None = 0, Integer = 1, Double = 2, String = 3, ElementId = 4 }

    public enum CategoryType { Invalid = 0, Model = 1, Annotation = 2, Internal = 3, AnalyticalModel = 4 }

    public enum PartsVisibility { Unset = -1, ShowPartsOnly = 0, ShowOriginalOnly = 1, ShowPartsAndOriginal = 2 }

    public enum UnitSystem { Imperial = 0, Metric = 1 }

    public enum TemporaryViewMode { TemporaryHideIsolate = 1, RevealHiddenElements = 2, WorksharingDisplay = 3 }

    public enum TransactionStatus { Uninitialized = 0, Started = 1, RolledBack = 2, Committed = 3, Pending = 4, Error = 5, Proceed = 6 }

    public enum MaterialFunctionAssignment { None = 0, Structure = 1, Substrate = 2, Insulation = 3, Finish1 = 4, Finish2 = 5, Membrane = 100, StructuralDeck = 200 }

    public enum ChangePriority { Annotations, Doors, FloorsRoofsStructuralWalls, FreeStandingComponents, Structure, Views }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural = 0, Beam = 1, Brace = 2, Column = 3, Footing = 4, UnknownFraming = 5 }

    public enum StructuralMaterialType { Undefined = 0, Steel = 1, Concrete = 2, Wood = 3, Other = 4, PrecastConcrete = 5, Generic = 6, Aluminum = 7 }
}

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public = 1, Vendor = 2, Application = 3 }
}

namespace Autodesk.Revit.DB.Events
{
    public enum RevitAPIEventStatus { Failed = -1, Succeeded = 0, Cancelled = 1 }
}

namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType { Unknown = -1, English_USA = 0, German = 1, Spanish = 2, French = 3, Italian = 4 }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    /// <summary>
    /// Revit's TaskDialogResult also has CommandLink1 to CommandLink4 for command-link buttons.
    /// This stub has none of them, so a dialog result here can never be a command link.
    /// </summary>
    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8 }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual = 1, ReadOnly = 2 }

    public enum RegenerationOption { Manual = 1 }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class TransactionAttribute : System.Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class RegenerationAttribute : System.Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { Option = option; }
        public RegenerationOption Option { get; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    /// <summary>Thrown when the document is changed outside a started transaction.</summary>
    public class ModificationOutsideTransactionException : System.InvalidOperationException
    {
        /// <summary>
        /// This stub derives from System.InvalidOperationException. In Revit the exception sits in
        /// the Autodesk.Revit.Exceptions hierarchy, so a catch of System.InvalidOperationException
        /// that takes it here would not take Revit's.
        /// </summary>
        public ModificationOutsideTransactionException()
            : base("Attempt to modify the model outside of transaction.") { }
    }
}
