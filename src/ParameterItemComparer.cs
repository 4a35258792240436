using System;
using System.Collections.Generic;

namespace ReviLink2k25n
{
    /// <summary>
    /// Used for sorting DataGridView list on received data type
    /// </summary>
    public class ParameterItemComparer : IComparer<ParameterItem>
    {
        /// <summary>
        /// Orders by DefinitionName alone, using culture-sensitive comparison. Null names sort
        /// before any string.
        /// </summary>
        public int Compare(ParameterItem x, ParameterItem y)
        {
            return String.Compare(x.DefinitionName, y.DefinitionName);
        }
    }


    /// <summary>
    /// Used for comparing ParameterItemLinked list on received data
    /// </summary>
    public class ParameterItemEqualityComparer : IEqualityComparer<ParameterItem>
    {
        private bool _checkBuiltInParam;

        /// <summary>
        /// Passing false matches items on DefinitionName only, ignoring BuiltInParam.
        /// </summary>
        public ParameterItemEqualityComparer(bool checkBuiltInParam = true)
        {
            _checkBuiltInParam = checkBuiltInParam;
        }

        /// <summary>
        /// Used for comparing ParameterItemLinked list on received data
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public bool Equals(ParameterItem x, ParameterItem y)
        {
            if (_checkBuiltInParam)
                return x.BuiltInParam == y.BuiltInParam && x.DefinitionName == y.DefinitionName;
            else
                return x.DefinitionName == y.DefinitionName;
        }

        public int GetHashCode(ParameterItem obj)
        {
            return base.GetHashCode();
        }
    }
}
