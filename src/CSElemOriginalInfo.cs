/*
 * Collects, from a Revit element, the family names, type unique ids, type names, element kinds and
 * category chains that describe where it came from, so callers can ask whether these agree and
 * read the shared value. A Part is not described by itself: SetOriginalInfo follows its source
 * elements and recurses for Parts made of Parts, and every non-part it reaches adds to the same
 * collections. Sets and the SameChain check drop repeats, so two sources of one type count once.
 * The accessors return an empty value or TEUnknow unless exactly one distinct value was gathered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;

using System.IO;
using System.Windows.Forms;

namespace ReviLink2k25n

{
    public class CSElemOriginalInfo
    {
        /// <summary>
        /// A null element leaves every collection empty, so the family and type checks report
        /// unique while HasUniqueCategoryChain reports false.
        /// </summary>
        public CSElemOriginalInfo(Element elem = null)
        {
            //Questo metodo ricorsivo
            SetOriginalInfo(elem, 0);
        }


        /// <summary>
        /// The single chain is written only when all sources agreed; with no chain or with several
        /// different ones a lone "0" line is written instead.
        /// </summary>
        public void SerializeCategoriesTo(StreamWriter sw)
        {
            if(HasUniqueCategoryChain())
            {
                _catInfos[0].SerializeTo(sw);
            }
            else
            {
                sw.WriteLine("0"); //Nessuna categoria
            }
        }

        public bool HasUniqueFamily()
        {
            if (_familyNames.Count > 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Both ids and names must be single; types whose names are blank or "???" all store an
        /// empty name, so only the ids can tell them apart.
        /// </summary>
        public bool HasUniqueType()
        {
            if ((_typeIds.Count > 1)|| (_typeNames.Count > 1))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Every non-part element adds its chain even without a type, unless an equal chain is
        /// already there, so sources of the same categories give a count of one here.
        /// </summary>
        public bool HasUniqueCategoryChain()
        {
            if(_catInfos.Count == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gives true only when family, type and category chain each have one value; with no chain
        /// collected, as for a null element, it is false.
        /// </summary>
        public bool HasHomogeneousOriginalElements() //Sono tutti gli stessi elementi?
        {
            //Lo assumo se la famiglia è la stessa
            if (!HasUniqueFamily()) { return false; }

            //Lo assumo se il tipo è lo stesso
            if(!HasUniqueType()) { return false; }

            //Lo assumo se la catena delle categorie è la stessa
            if (!HasUniqueCategoryChain()) { return false; }

            return true;
        }

        public string FamilyName()
        {
            string result = "";
            if (_familyNames.Any() && HasUniqueFamily()){
                result = _familyNames.First();
            }
            return result;
        }

        /// <summary>
        /// With no type collected the result is empty.
        /// </summary>
        public string TypeIdsToString()
        {
            string result = "";
            if (_typeIds.Any() && HasUniqueType())
            {
                result = _typeIds.First();
            }

            return result;
        }

        /// <summary>
        /// This accessor does not check for emptiness: with no type gathered, FirstOrDefault gives
        /// null, not an empty string.
        /// </summary>
        public string TypeName()
        {
            string result = "";
            if (HasUniqueType())
            {
                result = _typeNames.FirstOrDefault();
            }

            return result;
        }

        /// <summary>
        /// Example: a Part cut from two elements of different types holds two type ids, so the
        /// result stays TEUnknow.
        /// </summary>
        public CSGlobals.TipoElemento TipoElemento()
        {
            CSGlobals.TipoElemento result = CSGlobals.TipoElemento.TEUnknow;
            if (_types.Any() && HasUniqueType())
            {
                result = _types.First();
            }

            return result;
        }

        /// <summary>
        /// depth is 0 only for the element passed in, so the category name and the part flag come
        /// from that element alone and never from sources reached by recursion.
        /// </summary>
        public void SetOriginalInfo(Element elem, int depth = 0)
        {
            if (elem == null)
            {
                return;
            }

            //Salva la categoria originale dell'elemento
            if (depth == 0 && elem.Category != null)
            {
                _elCategoryName = elem.Category.Name;
            }

            if (elem is Part)
            {
                //Prendi tutte le informazioni dagli elementi sorgente
                if (depth == 0)
                {
                    _isPart = true;
                }
                

                // Source ids are resolved in CSGlobals.ActiveDocument through HostElementId, not
                // in the Part's own document; an id that finds no element there reaches the null
                // check above and is skipped.
                ICollection<LinkElementId> sourceIds = (elem as Part).GetSourceElementIds();
                foreach (LinkElementId source in sourceIds)
                {
                    ElementId id = source.HostElementId;
                    Element sourceElem = CSGlobals.ActiveDocument.GetElement(id);
                    SetOriginalInfo(sourceElem, depth + 1);
                }
            }

            else {
                //Altrimenti prendi le informazioni da questo elemento
                ElementId elTypeId = elem.GetTypeId();
                // Type data is recorded only when the id resolves to an ElementType; otherwise
                // only the category chain is added, leaving the type and family sets unchanged.
                if (elTypeId != null)
                {
                    ElementType elType = CSGlobals.ActiveDocument.GetElement(elTypeId) as ElementType;
                    if (elType != null)
                    {
                        //Modelli di elementi e non elementi
                        string typeName = elType.Name;
                        if (typeName.Length <= 0 || typeName.CompareTo("???") == 0)
                        {
                            typeName = "";
                        }
                        _types.Add(CSGlobals.GetTipoElemento(elType));
                        _typeIds.Add(elType.UniqueId);
                        _typeNames.Add(typeName);
                        _familyNames.Add(elType.FamilyName);

                        CSMosElmCatInfos catInfo = new CSMosElmCatInfos();
                        catInfo.LoadElmListaCategorie(elem);
                        // A chain equal by SameChain to one already held is not added again, which
                        // keeps _catInfos at one entry for sources that share their categories.
                        if (!_catInfos.Any(item => item.SameChain(catInfo))) _catInfos.Add(catInfo);
                    }
                    else
                    {
                        CSMosElmCatInfos catInfo = new CSMosElmCatInfos();
                        catInfo.LoadElmListaCategorie(elem);
                        if (!_catInfos.Any(item => item.SameChain(catInfo))) _catInfos.Add(catInfo);
                    }
                }
            }
        }
        /// <summary>
        /// _isPart and _elCategoryName describe only the top-level element, while the sets and the
        /// list gather from every source reached.
        /// </summary>
        private bool _isPart = false;
        private string _elCategoryName = "";
        private HashSet<string> _familyNames = new HashSet<string>();
        private HashSet<string> _typeIds = new HashSet<string>();
        private HashSet<string> _typeNames = new HashSet<string>();
        private HashSet<CSGlobals.TipoElemento> _types = new HashSet<CSGlobals.TipoElemento>();
        private List<CSMosElmCatInfos> _catInfos = new List<CSMosElmCatInfos>();
    }
}
