using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace ReviLink2k25n
{
    /// <summary>
    /// Element and family instance helpers used by the parameter rules and their dialog.
    /// </summary>
    public static class ElementExtensions
    {
        /// <summary>
        /// An element is shown to the user when it has a model category; elements without a
        /// category, or in annotation and internal categories, are left out.
        /// </summary>
        public static bool Ext_IsVisibleByUser(this Element elem)
        {
            return elem.Category != null && elem.Category.CategoryType == CategoryType.Model;
        }

        /// <summary>
        /// The element's parameters in the order the properties palette shows them.
        /// </summary>
        public static IList<Parameter> Ext_GetElementParameters(this Element elem)
        {
            return elem.GetOrderedParameters();
        }

        public static Room Ext_GetRoom(this FamilyInstance fi)
        {
            return fi.Room;
        }

        public static Room Ext_GetFromRoom(this FamilyInstance fi)
        {
            return fi.FromRoom;
        }

        public static Room Ext_GetToRoom(this FamilyInstance fi)
        {
            return fi.ToRoom;
        }
    }
}
