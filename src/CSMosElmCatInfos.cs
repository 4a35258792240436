using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace ReviLink2k25n
{
    /// <summary>
    /// Holds one element's category chain, from the root category down to the element's own, and
    /// writes it as "1"-prefixed records (id, name) ended by a single "0" line.
    /// </summary>
    public class CSMosElmCatInfos
    {
        public class CSMosElmCatInfo
        {
            public string _Id;
            public string _strNome;
        }

        private List<CSMosElmCatInfo> _ListaCategorie = new List<CSMosElmCatInfo>();

        //--------------------------------------------------------------------------------------------------------
        //               Carica la catena delle categorie dell'elemento
        //--------------------------------------------------------------------------------------------------------
        public void LoadElmListaCategorie(Autodesk.Revit.DB.Element elm)
        {
            _ListaCategorie.Clear();
            // Each parent is put in front, so the list runs from the root to the element's
            // category; an element without a category gives an empty list.
            for (Category ctg = elm.Category; ctg != null; ctg = ctg.Parent)
            {
                _ListaCategorie.Insert(0, new CSMosElmCatInfo()
                {
                    _Id = ctg.Id.ToString(),
                    _strNome = ctg.Name
                });
            }
        }

        /// <summary>
        /// True when both chains hold the same categories in the same order.
        /// </summary>
        public bool SameChain(CSMosElmCatInfos other)
        {
            return _ListaCategorie.Select(item => item._Id).SequenceEqual(other._ListaCategorie.Select(item => item._Id));
        }

        public bool SerializeTo(StreamWriter sw)
        {
            bool bRetVal = false;
            if (sw != null)
            {
                foreach (CSMosElmCatInfo cInfo in _ListaCategorie)
                {
                    sw.WriteLine("1");
                    sw.WriteLine(cInfo._Id);
                    sw.WriteLine(cInfo._strNome);
                }
                // A lone "0" ends the chain, and an empty chain writes only this line.
                sw.WriteLine("0");
                bRetVal = true;
            }
            return bRetVal;
        }
    }
}
