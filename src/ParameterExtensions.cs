using System;
using Autodesk.Revit.DB;

namespace ReviLink2k25n
{
    public static class ParameterExtensions
    {
        /// <summary>
        /// True when the parameter has a unit it is displayed in; GetUnitTypeId throws for a
        /// parameter without one.
        /// </summary>
        public static bool Ext_HasDisplayUnitType(this Parameter p)
        {
            try
            {
                p.GetUnitTypeId();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
