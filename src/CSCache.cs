/*
 * Caches, per Revit document, the data read from model elements' parameters, so it is not read
 * again on every request. CSCache holds one CSDocCache per document, keyed by the document's path,
 * or by its title when it has no path. Each CSDocCache maps element UniqueIds to CSElemCache
 * entries, filled in bulk by LoadCacheFromDoc or one by one through SetCachedElem. A CSElemCache
 * gathers numeric parameter values and the text of the configured data parameters from the element
 * and its type, parses that text into two CSMosElemInfo objects, and records formula references to
 * parameters it cannot find. The configured parameter names are static, shared by every instance,
 * and loaded lazily from CSGlobals until InvalidatePNames marks them stale.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;

namespace ReviLink2k25n
{
    /// <summary>
    /// Element construction reaches the instance held in CSGlobals.RL._Cache, as
    /// CheckFormulaParameters shows, so document caches created there land in that instance's
    /// dictionary.
    /// </summary>
    public class CSCache
    {

        /// <summary>
        /// The four configured parameter names below are filled together by RefreshConfigParam and
        /// read through the static properties.
        /// </summary>
        private static string _strFamPName = "";
        private static string _strElemPName = "";
        private static string _strElemPCommento = "";
        private static string _strUniqueId = "";
        private static string _strElemPCosto = "";
        /// <summary>
        /// Tells the four name properties whether the stored names can be returned as they are; it
        /// starts false, so the first read of any of them loads all four.
        /// </summary>
        static private bool _bConfigParamsValids = false;

        /// <summary>
        /// Keyed by Document.PathName, or by Document.Title when the path is empty, as for a
        /// document never saved; a cache stored under the title is not found after the document
        /// gets a path unless RenameCachedDoc moves it.
        /// </summary>
        private Dictionary<string, CSCache.CSDocCache> _CachedDocs = new Dictionary<string, CSCache.CSDocCache>();

        public CSCache()
        {

        }

        /// <summary>
        /// Each of the four name getters calls RefreshConfigParam with its default argument when
        /// the names are stale, which reloads all four names together, not only the one asked for.
        /// </summary>
        static public string PNameFam 
        { 
            get 
            {
                if (!_bConfigParamsValids)
                    RefreshConfigParam();
                return _strFamPName;
            } 
        }

        static public string PNameElem 
        {
            get
            {
                if (!_bConfigParamsValids)
                    RefreshConfigParam();

                return _strElemPName;
            }
        }
        static public string PCommentoElem
        { 
            get 
            {
                if (!_bConfigParamsValids)
                    RefreshConfigParam();

                return _strElemPCommento; 
            }  
        }
        static public string PCostoElem
        {
            get
            {
                if (!_bConfigParamsValids)
                    RefreshConfigParam();

                return _strElemPCosto;
            }
        }
        /// <summary>
        /// Only marks the names stale; nothing is reloaded until one of the name properties is next
        /// read.
        /// </summary>
        static public void InvalidatePNames()
        {
            _bConfigParamsValids = false;
        }
        /// <summary>
        /// Always returns true. bForce decides the reload: true, the default, reloads
        /// unconditionally, false never reloads, and null reloads only when the names are marked
        /// stale.
        /// </summary>
        static public bool RefreshConfigParam(bool? bForce = true)
        {
            // Example: RefreshConfigParam(null) with _bConfigParamsValids already true evaluates
            // !true and skips the reload; RefreshConfigParam(false) skips it even when the names
            // are stale.
            if (bForce.HasValue ? (bool)bForce : !_bConfigParamsValids)
            {
                _strFamPName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.FamilyName);
                _strElemPName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementName);
                _strElemPCommento = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCommento);
                _strElemPCosto = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.Costo);

                // Set only after all four names were read, so if a GetParametroMosaicoName call
                // throws, the flag keeps its previous value.
                _bConfigParamsValids = true;

                return true;
            }
            return true;
        }

        public void ClearAllDocumentsCache()
        {
            _CachedDocs.Clear();
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes callers make through it act directly
        /// on this cache.
        /// </summary>
        public Dictionary<string, CSCache.CSDocCache> AllDocElementsCached
        {
            get { return _CachedDocs; }
        }

        /// <summary>
        /// Restituisce la cache del documento
        /// </summary>
        /// <param name="strDocTitle">Chiave del documento (percorso o titolo)</param>
        /// <returns>CSDocCache oppure null se non trovato</returns>
        public CSCache.CSDocCache GetCachedDoc(string strDocTitle)
        {
            CSCache.CSDocCache dcs = null;

            // A null or empty key is not looked up, since Dictionary throws on a null key;
            // TryGetValue leaves dcs null when the key is missing.
            if (!string.IsNullOrEmpty(strDocTitle))
            {
                _CachedDocs.TryGetValue(strDocTitle, out dcs);
            }
            return dcs;
        }

        public CSCache.CSDocCache GetCachedDoc(Document Doc)
        {
            CSCache.CSDocCache dcs = null;

            if (Doc != null)
            {
                // A saved document is keyed by its full path; an unsaved one, whose PathName is
                // empty, is keyed by its Title.
                string strKey = string.IsNullOrEmpty(Doc.PathName) ? Doc.Title : Doc.PathName;
                _CachedDocs.TryGetValue(strKey, out dcs);
            }
            return dcs;
        }

        /// <summary>
        /// Adds or replaces the cache under strDoc; the indexer overwrites an existing entry, so
        /// setting the same key twice keeps only the last value. A null CacheValue is stored as
        /// null here; only the Document overload swaps null for an empty cache.
        /// </summary>
        public bool SetCachedDoc(string strDoc, CSCache.CSDocCache CacheValue)
        {
            if (!string.IsNullOrEmpty(strDoc))
            {
                try
                {
                    _CachedDocs[strDoc] = CacheValue;
                    return true;
                }
                catch (Exception ex)
                {
                    // Trace.Assert(false, …) passes the exception message to the trace listeners;
                    // the method then returns false.
                    Trace.Assert(false, ex.Message);
                }
            }

            return false;
        }

        public bool SetCachedDoc(Document Doc, CSCache.CSDocCache CacheValue)
        {
            if (Doc != null)
            {
                string strKey = string.IsNullOrEmpty(Doc.PathName) ? Doc.Title : Doc.PathName;
                // Because null becomes a new empty CSDocCache, a successful call leaves a non-null
                // cache that GetCachedDoc(Doc) will find.
                return SetCachedDoc(strKey, CacheValue == null ? new CSCache.CSDocCache() : CacheValue);
            }
            return false;
        }

        /// <summary>
        /// Restituisce la cache del documento, creandola e caricandola se assente
        /// </summary>
        /// <param name="Doc">Documento</param>
        /// <returns>CSDocCache oppure null se non è stato possibile caricarla</returns>
        public CSCache.CSDocCache GetOrCreateCachedDoc(Document Doc)
        {
            // With DeveloperVariables.FastCache set, the whole lookup goes to FastCache, and
            // neither the code below nor _CachedDocs is used.
            if (DeveloperVariables.FastCache)
                return FastCache.GetOrCreateCachedDoc(Doc);

            // A cache already present is returned as is, even if it was stored empty; only a
            // missing entry leads to LoadCacheFromDoc, called with true so the new cache is
            // cleared and filled.
            CSCache.CSDocCache dcs = GetCachedDoc(Doc);
            if (dcs == null)
            {
                dcs = new CSCache.CSDocCache();
                // The empty cache is registered before loading; when loading fails it is removed
                // again, so the next call loads it anew.
                if (!SetCachedDoc(Doc, dcs) || !dcs.LoadCacheFromDoc(Doc, true))
                {
                    RemoveCacheDoc(Doc);
                    dcs = null;
                }
            }
            return dcs;
        }

        /// <summary>
        /// Moves the cache stored under the old key strFName to the key Doc has now, such as after
        /// a save under a new path. It returns false and changes nothing when no cache exists under
        /// strFName; Doc is dereferenced only when one does. The same CSDocCache object is kept, so
        /// its element entries are not reloaded.
        /// </summary>
        public bool RenameCachedDoc(string strFName, Document Doc)
        {
            CSCache.CSDocCache dcs = GetCachedDoc(strFName);
            if (dcs != null)
            {
                RemoveCacheDoc(strFName);
                string strKey = string.IsNullOrEmpty(Doc.PathName) ? Doc.Title : Doc.PathName;
                return SetCachedDoc(strKey, dcs);
            }
            return false;
        }

        /// <summary>
        /// Returns true only when an entry was actually removed; a missing key gives false.
        /// </summary>
        public bool RemoveCacheDoc(string strTitle)
        {
            if (!string.IsNullOrEmpty(strTitle))
            {
                return _CachedDocs.Remove(strTitle);
            }
            return false;
        }

        /// <summary>
        /// Derives the key exactly as GetCachedDoc(Document) does, so it removes the entry that
        /// lookup would find.
        /// </summary>
        public bool RemoveCacheDoc(Document Doc)
        {
            if (Doc != null)
            {
                string strKey = string.IsNullOrEmpty(Doc.PathName) ? Doc.Title : Doc.PathName;
                return RemoveCacheDoc(strKey);
            }
            return false;
        }

        /// <summary>
        /// Cached data for one element: its kind, ids, family name, the numeric values in
        /// ParametriMosaico and the parsed data of the instance (_InfosE) and of its type
        /// (_InfosT). An entry whose _UniqueId is empty is one the constructor could not fill, and
        /// CSDocCache.SetCachedElem does not store it.
        /// </summary>
        public class CSElemCache
        {
            public CSGlobals.TipoElemento _ElemTipo;
            public ElementId _Id;
            public string _UniqueId;
            public string _UniqueIdTipo;
            public string _strNomeFamiglia;
            /// <summary>
            /// Set true by the constructor and changed through
            /// CSDocCache.SetRicalcolateElem(string, bool); _dImportoTotale starts at zero.
            /// </summary>
            public bool _bRicalcolateNeeded;
            public double _dImportoTotale;
            public bool _bHasCostoE;
            public bool _bHasCostoF;
            public bool _bIsMainModel;
            public bool _bHasAssociatedParts;

            public CSElemOriginalInfo _originalInfo;

  
            public CSGlobals.TipoElemento TipoElemento
            {
                get { return _ElemTipo; }
            }

            /// <summary>
            /// Both start as empty CSMosElemInfo objects and are replaced in the constructor only
            /// when the instance or type has data text, so the Has* getters find them non-null
            /// unless a caller assigns null.
            /// </summary>
            public CSMosElemInfo _InfosE = new CSMosElemInfo();
            public CSMosElemInfo _InfosT = new CSMosElemInfo();

            /// <summary>
            /// Lista dei dati Mosaico Attributo associati all'elemento
            /// </summary>
            private List<RevitPropInfo2> _ParamArray = new List<RevitPropInfo2>();
            public List<RevitPropInfo2> ParametriMosaico
            {
                get { return _ParamArray; }
            }

            /// <summary>
            /// Combines instance and type. With _InfosE._bEreditaArt set, a yes from the instance
            /// suffices and otherwise the type decides; with the flag clear only the instance
            /// counts; with _InfosE null the type alone decides. Example: flag set, instance
            /// without articles, type with articles gives true; the same with the flag clear gives
            /// false. HasCapitolati, HasSicurezza and HasManutenzione below follow this pattern
            /// with their own flags.
            /// </summary>
            public bool HasArticoli
            {
                get 
                {
                    if (_InfosE != null)
                    {
                        if (_InfosE._bEreditaArt)
                        {
                            if (!_InfosE.HasArticoli)
                            {
                                if (_InfosT == null)
                                    return false;
                                return _InfosT.HasArticoli;
                            }
                            else
                                return true;
                        }
                        else
                            return _InfosE.HasArticoli;
                    }
                    
                    if (_InfosT == null)
                        return false;
                    return _InfosT.HasArticoli; 
                } 
            }

            public bool HasCapitolati
            {
                get 
                {
                    if (_InfosE != null)
                    {
                        if (_InfosE._bEreditaCap)
                        {
                            if (!_InfosE.HasCapitolati)
                            {
                                if (_InfosT == null)
                                    return false;
                                return _InfosT.HasCapitolati;
                            }
                            else
                                return true;
                        }
                        else
                            return _InfosE.HasCapitolati;
                    }

                    if (_InfosT == null)
                        return false;
                    return _InfosT.HasCapitolati; 
                } 
            }

            public bool HasSicurezza
            {
                get 
                {
                    if (_InfosE != null)
                    {
                        if (_InfosE._bEreditaSic)
                        {
                            if (!_InfosE.HasSicurezza)
                            {
                                if (_InfosT == null)
                                    return false;
                                return _InfosT.HasSicurezza;
                            }
                            else
                                return true;
                        }
                        else
                            return _InfosE.HasSicurezza;
                    }

                    if (_InfosT == null)
                        return false;
                    return _InfosT.HasSicurezza; 
                } 
            }

            public bool HasManutenzione
            {
                get 
                {
                    if (_InfosE != null)
                    {
                        if (_InfosE._bEreditaMan)
                        {
                            if (!_InfosE.HasManutenzione)
                            {
                                if (_InfosT == null)
                                    return false;
                                return _InfosT.HasManutenzione;
                            }
                            else
                                return true;
                        }
                        else
                            return _InfosE.HasManutenzione;
                    }

                    if (_InfosT == null)
                        return false;
                    return _InfosT.HasManutenzione; 
                } 
            }

            /// <summary>
            /// These eight getters report the instance (E) or type (T) side alone, ignoring the
            /// inheritance flags, and give false when that side is null.
            /// </summary>
            public bool HasArticoliE
            {
                get { return _InfosE == null ? false : _InfosE.HasArticoli; }
            }

            public bool HasArticoliT
            {
                get { return _InfosT == null ? false : _InfosT.HasArticoli; }
            }

            public bool HasCapitolatiE
            {
                get { return _InfosE == null ? false : _InfosE.HasCapitolati; }
            }

            public bool HasCapitolatiT
            {
                get { return _InfosT == null ? false : _InfosT.HasCapitolati; }
            }

            public bool HasSicurezzaE
            {
                get { return _InfosE == null ? false : _InfosE.HasSicurezza; }
            }

            public bool HasSicurezzaT
            {
                get { return _InfosT == null ? false : _InfosT.HasSicurezza; }
            }

            public bool HasManutenzioneE
            {
                get { return _InfosE == null ? false : _InfosE.HasManutenzione; }
            }

            public bool HasManutenzioneT
            {
                get { return _InfosT == null ? false : _InfosT.HasManutenzione; }
            }

            /// <summary>
            /// Ctor per l'elemento
            /// </summary>
            /// <param name="elem">Elemento di cui caricare i dati</param>
            public CSElemCache(Document doc, Element elem)
            {
                // _UniqueId starts empty and is set only once data text was found; an empty value
                // means nothing to cache. A null or non-associable element keeps it empty, a
                // non-null one still getting _ElemTipo.
                _UniqueId = "";
                _bRicalcolateNeeded = true;
                _dImportoTotale = 0;

                if (elem != null)
                {
                    _ElemTipo = CSGlobals.GetTipoElemento(elem);
                    if (CSGlobals.IsElementoAssociable(elem))
                    {
                        string strInfosE = "";
                        string strInfosT = "";

                        // One call fills ParametriMosaico, the family name, type id, cost flags
                        // and both data strings; it returns false when neither instance nor type
                        // has data text, and then _Id stays unset and _UniqueId empty.
                        if (GetMosaicoAssocData(doc, elem, _ElemTipo, this.ParametriMosaico, ref _strNomeFamiglia, ref _UniqueIdTipo, ref _bHasCostoE, ref _bHasCostoF, ref strInfosE, ref strInfosT, ref _bIsMainModel, ref _bHasAssociatedParts, ref _originalInfo))
                        {
                            _UniqueId = elem.UniqueId;
                            _Id = elem.Id;

                            if (!string.IsNullOrEmpty(strInfosE))
                            {
                                _InfosE = new CSMosElemInfo();
                                // Text that fails to parse blanks _UniqueId so SetCachedElem will
                                // not store the entry, but _Id stays set and the formula check
                                // below still runs on whatever was loaded.
                                if (!_InfosE.LoadFromString(strInfosE, false))
                                {
                                    _UniqueId = "";
                                }

                                // The check runs as soon as the text is parsed, so
                                // missing-parameter issues are recorded every time an entry is
                                // built, including during LoadCacheFromDoc.
                                CheckFormulasParameters(elem, _InfosE);
                            }

                            if (!string.IsNullOrEmpty(strInfosT))
                            {
                                _InfosT = new CSMosElemInfo();
                                if (!_InfosT.LoadFromString(strInfosT, false))
                                {
                                    _UniqueId = "";
                                }

                                CheckFormulasParameters(elem, _InfosT);
                            }
                        }
                        
                    }
                }
            }

            /// <summary>
            /// Checks the five formulas of every article in infos._ArtList; a null element or info
            /// is ignored.
            /// </summary>
            internal void CheckFormulasParameters(Element elem, CSMosElemInfo infos)
            {
                if (elem == null)
                    return;
                if (infos == null)
                    return;

                foreach (CSMosElemInfo.CSMosArtInfo artInfo in infos._ArtList)
                {
                    CheckFormulaParameters(elem, artInfo, artInfo.strFrmAlt);
                    CheckFormulaParameters(elem, artInfo, artInfo.strFrmLar);
                    CheckFormulaParameters(elem, artInfo, artInfo.strFrmLun);
                    CheckFormulaParameters(elem, artInfo, artInfo.strFrmPU);
                    CheckFormulaParameters(elem, artInfo, artInfo.strFrmQta);
                }
            }

            /// <summary>
            /// Finds each quoted parameter reference in formula and records an issue for each one
            /// that neither the element nor its type has. A reference has the form group label,
            /// hyphen, parameter name, the same shape GetMosaicoAttribData gives to non-shared
            /// names. While GetOrCreateCachedDoc is loading this document, its cache is already
            /// registered, so the lookup below returns that cache instead of loading again.
            /// </summary>
            void CheckFormulaParameters(Element elem, CSMosElemInfo.CSMosArtInfo artInfo, string formula)
            {
                // Getting the cache of the element's document can itself start a full load when
                // that cache is missing.
                CSCache.CSDocCache docCache = CSGlobals.RL._Cache.GetOrCreateCachedDoc(elem.Document);

                string[] formulaParts = formula.Split('"');
                // Splitting on the double quote puts quoted text at odd indexes. Example:
                // "Dimensioni-Larghezza" * 2 splits into an empty string, Dimensioni-Larghezza and
                // " * 2", so i = 1 picks the reference; text after an unclosed quote also lands at
                // an odd index.
                for (int i = 1; i < formulaParts.Count(); i += 2)
                {
                    string[] parsedGroupParameter;
                    string grParName = formulaParts[i];

                    // References containing any entry of RevitPropInfo2.PrivateNames are not
                    // checked; Contains matches substrings, so an entry also excludes longer names
                    // that include it.
                    string privateName = RevitPropInfo2.PrivateNames.FirstOrDefault(item => grParName.Contains(item));
                    if (privateName == null)
                    {
                        parsedGroupParameter = grParName.Split('-');

                        // Only references with exactly one hyphen are checked: a reference without
                        // a hyphen, or one whose group label or name holds a hyphen, gives a
                        // different part count and is skipped.
                        if (parsedGroupParameter.Count() == 2)
                        {
                            string grName = parsedGroupParameter[0];
                            string paramName = parsedGroupParameter[1];

                            // An instance parameter matches only when both its name and its group
                            // label match; parameters whose group id is null or no longer valid
                            // are passed over.
                            Parameter parameter = elem.GetParameters(paramName).FirstOrDefault(item =>
                            {
                                ForgeTypeId forgeTypeId = item.Definition.GetGroupTypeId();
                                if (forgeTypeId == null)
                                    return false;

                                if (!forgeTypeId.IsValidObject)
                                    return false;

                                string pGroupLabel = LabelUtils.GetLabelForGroup(forgeTypeId);
                                return pGroupLabel == grName;
                            });

                            // try type parameter
                            if (parameter == null)
                            {
                                // Falls back on the element's type, matched the same way by name
                                // and group label; when GetElement does not return an ElementType,
                                // there is no second lookup and the reference counts as missing.
                                ElementId idType = elem.GetTypeId();
                                ElementType type = elem.Document.GetElement(idType) as ElementType;
                                if (type != null)
                                {
                                    parameter = type.GetParameters(paramName).FirstOrDefault(item =>
                                    {
                                        string pGroupLabel = LabelUtils.GetLabelForGroup(item.Definition.GetGroupTypeId());
                                        return pGroupLabel == grName;
                                    });
                                }
                            }

                            if (parameter == null)
                            {
                                // Issues are added to the cache of the element's document,
                                // fetched or created at the top of this method, whose
                                // ValidateFormulasParameters shows them.
                                docCache.IssueManager.AddFormulaParameterIssue(new CSFormulaParameterIssue()
                                {
                                    Element = elem,
                                    ArtInfo = artInfo,
                                    ParameterNotFoundName = paramName,
                                    ParameterNotFoundGroup = grName,
                                });
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Rileva se è presente il parametro mosaico su "Commento" (instance o type)
            /// </summary>
            /// <param name="prmIter">IList<Parameter> da esaminare</param>
            /// <param name="MosParameterE">[out] -  se non nullo restituisce il parametro trovato</param>
            /// <param name="IsElement">selezione ricerca: (true) esemplare, (false) tipo, (null) tutti</param>
            /// <returns>true se presente</returns>
            static public bool GetMosaicoParameter(IList<Parameter> prmIter, out Parameter MosParameterE, bool? IsElement)
            {
                // Returns the first string parameter, in prmIter order, whose definition name
                // equals the configured instance name, the type name, or either, as IsElement
                // selects; parameters of other storage types never match even with the right name.
                MosParameterE = null;
                bool bRes = false;

                if (prmIter != null)
                {
                    foreach (Parameter p in prmIter)
                    {
                        if (p.Definition != null)
                        {
                            string s = p.Definition.Name;

                            // In the condition below && binds tighter than ||, so it reads as
                            // three alternatives: IsElement true with the instance name, IsElement
                            // false with the type name, or IsElement null with either name.
                            if (p.StorageType == StorageType.String)
                            {
                                // trova l'esemplare
                                if (IsElement != null && (bool)IsElement && s == CSCache.PNameElem ||
                                    // oppure trova il tipo
                                    IsElement != null && !(bool)IsElement && s == CSCache.PNameFam ||
                                    // oppure cerca un esemplare o un tipo non importa quale
                                    IsElement == null && (s == CSCache.PNameElem || s == CSCache.PNameFam))
                                {
                                    MosParameterE = p;
                                    bRes = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                return bRes;
            }

            /// <param name="bHasCosto">[out] - conterrà il valore true se è stata trovato nella lista l'attributo "Costo"</param>
            static public string GetMosaicoAttribData(IList<Parameter> prmIter, ref List<RevitPropInfo2> ParamArray, ref bool bHasCosto)
            {
                // Walks the parameters once, adding numeric values to ParamArray and returning the
                // joined text of the matching data parameters. ParamArray is only appended to, so
                // calls for family, type and instance accumulate in one list and a name can appear
                // more than once.
                bHasCosto = false;
                string strInfos = "";

                // A null list yields empty text, no additions and bHasCosto false.
                if (prmIter == null)
                    return strInfos;

                double value;
                string pName;
                string pFullName;
                string strVal;

                foreach (Parameter p in prmIter)
                {

                    if (p.Definition != null)
                    {
                        pName = p.Definition.Name;

                        // Shared parameters, and parameters whose group has no label, keep their
                        // bare name; others get the group label as prefix. Example: a non-shared
                        // Larghezza in a group labelled Dimensioni becomes Dimensioni-Larghezza,
                        // the form CheckFormulaParameters splits on the hyphen.
                        string grLabel = "";
                        if (!p.IsShared)
                        {
                            grLabel = LabelUtils.GetLabelForGroup(p.Definition.GetGroupTypeId());
                        }

                        if (string.IsNullOrEmpty(grLabel))
                        {
                            pFullName = p.Definition.Name;
                        }
                        else
                        {
                            pFullName = string.Format("{0}-{1}", grLabel, p.Definition.Name);
                        }

                        RevitPropInfo2 paramInfo = null;

                        // The cost flag compares the full, possibly prefixed name with PCostoElem
                        // and needs Double storage; the value is still handled below like any
                        // other number.
                        if (p.StorageType == StorageType.Double &&
                            pFullName == CSCache.PCostoElem)
                        {
                            bHasCosto = true;
                        }

                        if (p.StorageType == StorageType.String)
                        {
                            // Text parameters count only when their bare name is one of the
                            // configured names; the cost check above uses the prefixed name
                            // instead.
                            if (pName == CSCache.PNameElem || pName == CSCache.PNameFam)
                            {
                                strVal = p.AsString();
                                // Only values beginning with '[' are taken; several matches are
                                // joined with no separator, and other text parameters are neither
                                // returned nor added to ParamArray.
                                if (strVal != null && strVal.Length > 0 && strVal[0] == '[')
                                {
                                    strInfos += strVal;
                                }
                            }
                        }
                        else
                        {
                            // Only Double and Integer storage yields a value; ElementId and other
                            // storages leave valueToConvert null, and the parameter adds nothing.
                            double? valueToConvert = null;
                            if (p.StorageType == StorageType.Double)
                            {
                                valueToConvert = p.AsDouble();
                            }
                            else if (p.StorageType == StorageType.Integer)
                            {
                                valueToConvert = (double)p.AsInteger();
                            }
                            if (valueToConvert != null)
                            {
                                try
                                {
                                    // A Double with a display unit is converted from internal
                                    // units through CSGlobals.ConvertFromInternalUnits with the
                                    // parameter's own unit; when that id is not a unit, nothing is
                                    // added.
                                    if (ParameterExtensions.Ext_HasDisplayUnitType(p) && p.StorageType == StorageType.Double)
                                    {
                                        try
                                        {
                                            // The first GetUnitTypeId call has its own empty
                                            // catch; the later calls are covered by the outer try,
                                            // whose empty catch drops the parameter when they
                                            // throw.
                                            p.GetUnitTypeId();
                                        }
                                        catch (Exception ex)
                                        { }

                                        if (UnitUtils.IsUnit(p.GetUnitTypeId()) == true)
                                        {
                                            value = CSGlobals.ConvertFromInternalUnits((double)valueToConvert, p.GetUnitTypeId());
                                            paramInfo = new RevitPropInfo2(pFullName, value);
                                        }
                                    }
                                    else if (p.Definition.GetDataType() == SpecTypeId.Int.Integer)
                                    {
                                        // The Int.Integer test is reached for Integer storage and
                                        // for Doubles without a display unit; integers of other
                                        // data types, such as yes/no, are not added.
                                        paramInfo = new RevitPropInfo2(pFullName, (double)valueToConvert);
                                    }
                                }
                                catch (Exception ex)
                                { }
                            }
                            if (paramInfo != null)
                                ParamArray.Add(paramInfo);
                        }
                    }
                }
                return strInfos;
            }

            /// <summary>
            /// Restituisce il contenuto dei dati del parametro Mosaico di un Element + Type, se assente restituisce false
            /// </summary>
            /// <param name="doc">Documento</param>
            /// <param name="Elem">Elemento</param>
            /// <param name="bHasCosto">[out] true se è stato trovato almeon un costo nella lista ParamArray</param>
            /// <returns>true se informazioni presenti altrimenti false</returns>
            static public bool GetMosaicoAssocData(Document doc, Element Elem, CSGlobals.TipoElemento ElemTipo, List<RevitPropInfo2> ParamArray, ref string strNomeFamiglia, 
                                                   ref string strElemIdTipo, ref bool bHasCosto, ref bool bHasTipoCosto, ref string strDatiMosaicoE,
                                                   ref string strDatiMosaicoT, ref bool bIsMainModel, ref bool bHasAssociatedParts, ref CSElemOriginalInfo originalInfo)
            {
                // Resets the outputs first, except strNomeFamiglia, which keeps the caller's value
                // unless a case sets it. Most cases read the type's parameters into
                // strDatiMosaicoT and bHasTipoCosto before the instance's into strDatiMosaicoE and
                // bHasCosto, so type values precede instance values in ParamArray.
                strDatiMosaicoE = strDatiMosaicoT = "";
                strElemIdTipo = "";
                bHasCosto = false;
                bHasTipoCosto = false;
                bIsMainModel = false;

                // An element outside any design option, or in the primary option, counts as main
                // model.
                if(Elem.DesignOption==null || Elem.DesignOption.IsPrimary)
                {
                    bIsMainModel = true;
                }

                // Parts are checked in the element's own document.
                bHasAssociatedParts=PartUtils.HasAssociatedParts(Elem.Document, Elem.Id);

                originalInfo = new CSElemOriginalInfo(Elem);

                // The length unit comes from CSGlobals.ActiveDocument, not from doc, and is used
                // only for the wall thickness below.
                ForgeTypeId fId = CSGlobals.ActiveDocument.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();

                // ElemTipo must agree with the element's class: cases cast Elem and its type
                // directly to Part, Wall, WallType, FamilyInstance, Group, GroupType or
                // MullionType.
                switch (ElemTipo)
                {
                    // A part reads only its own parameters; its type id string and family name
                    // come from CSElemOriginalInfo, not from a type element.
                    case CSGlobals.TipoElemento.TEPART:
                        {
                            Part part = (Part)Elem;

                            IList<Parameter> ilist = Elem.GetOrderedParameters();
                            if (ilist != null)
                            {
                                if (ilist != null && ilist.Count > 0)
                                {
                                    strDatiMosaicoE += GetMosaicoAttribData(ilist, ref ParamArray, ref bHasCosto);
                                }
                            }

                            // Exclusion is stored as a number: 1 for an excluded part, 0
                            // otherwise.
                            int nEsclusione = (part.Excluded == true) ? 1 : 0;
                            RevitPropInfo2 excludeInfoE = new RevitPropInfo2("Esclusione", nEsclusione);
                            ParamArray.Add(excludeInfoE);

                            CSGlobals.GetMaterialsAreaVolumeAttribData(part, ref ParamArray);

                            strElemIdTipo = originalInfo.TypeIdsToString();
                            strNomeFamiglia = originalInfo.FamilyName();
                        }
                        break;

                    case CSGlobals.TipoElemento.TEHOW:
                        {
                            if (Elem.GetTypeId() != null && Elem.GetTypeId() != ElementId.InvalidElementId)
                            {
                                WallType wt = (WallType)doc.GetElement(Elem.GetTypeId());
                                strNomeFamiglia = CSGlobals.GetFamilyName(wt);

                                if (wt != null && wt.GetOrderedParameters().Count > 0)
                                {
                                    strDatiMosaicoT += GetMosaicoAttribData(wt.GetOrderedParameters(), ref ParamArray, ref bHasTipoCosto);
                                    strElemIdTipo = wt.UniqueId;
                                }
                            }

                            if (Elem.Parameters != null && Elem.GetOrderedParameters().Count > 0)
                            {
                                strDatiMosaicoE += GetMosaicoAttribData(Elem.GetOrderedParameters(), ref ParamArray, ref bHasCosto);
                            }

                            Wall wall = (Wall)Elem;

                            // Thickness is added only for a non-zero width, converted into the
                            // active document's length unit.
                            if (wall.Width != 0)
                            {
                                double svalue = CSGlobals.ConvertFromInternalUnits(wall.Width, fId);
                                RevitPropInfo2 thicknessInfo = new RevitPropInfo2("Spessore", svalue);
                                ParamArray.Add(thicknessInfo);
                            }

                            CSGlobals.GetMaterialsAreaVolumeAttribData(Elem, ref ParamArray);
                            // Walls also get layer data from their compound structure, as do the
                            // five kinds grouped in a later case.
                            CSGlobals.GetCompoundStructureLayerAttribData(Elem, ref ParamArray);
                        }
                        break;

                    case CSGlobals.TipoElemento.TEIFI:
                        {
                            FamilySymbol fs = ((FamilyInstance)Elem).Symbol;
                            strNomeFamiglia = CSGlobals.GetFamilyName(fs);

                            // Family parameters add their numeric values to ParamArray, but their
                            // text is discarded and their cost flag goes to a local, so neither
                            // affects the result.
                            Family family = fs?.Family;
                            if (family != null)
                            {
                                bool tipoCosto = false;
                                GetMosaicoAttribData(family.GetOrderedParameters(), ref ParamArray, ref tipoCosto);
                            }

                            if (fs != null && fs.GetOrderedParameters().Count > 0)
                            {
                                strDatiMosaicoT += GetMosaicoAttribData(fs.GetOrderedParameters(), ref ParamArray, ref bHasTipoCosto);
                                strElemIdTipo = fs.UniqueId;
                            }
                            if (Elem.Parameters != null && Elem.GetOrderedParameters().Count > 0)
                            {
                                strDatiMosaicoE += GetMosaicoAttribData(Elem.GetOrderedParameters(), ref ParamArray, ref bHasCosto);
                            }

                            CSGlobals.GetMaterialsAreaVolumeAttribData(Elem, ref ParamArray);
                        }
                        break;

                    case CSGlobals.TipoElemento.TEGRP:
                        {
                            if (Elem.GetTypeId() != null && Elem.GetTypeId() != ElementId.InvalidElementId)
                            {
                                GroupType gt = (GroupType)doc.GetElement(Elem.GetTypeId());
                                strNomeFamiglia = CSGlobals.GetFamilyName(gt);

                                if (gt != null && gt.GetOrderedParameters().Count > 0)
                                {
                                    strDatiMosaicoT += GetMosaicoAttribData(gt.GetOrderedParameters(), ref ParamArray, ref bHasTipoCosto);
                                    strElemIdTipo = gt.UniqueId;
                                }
                            }

                            // Groups record their member count as "Numero elementi".
                            ICollection<ElementId> lstElements = ((Group)Elem).GetMemberIds();
                            if (lstElements != null)
                            {
                                RevitPropInfo2 counterInfo = new RevitPropInfo2("Numero elementi", lstElements.Count);
                                ParamArray.Add(counterInfo);
                            }

                            if (Elem.Parameters != null && Elem.GetOrderedParameters().Count > 0)
                            {
                                strDatiMosaicoE += GetMosaicoAttribData(Elem.GetOrderedParameters(), ref ParamArray, ref bHasCosto);
                            }

                            CSGlobals.GetMaterialsAreaVolumeAttribData(Elem, ref ParamArray);
                        }
                        break;

                    case CSGlobals.TipoElemento.TESPATER:
                        {
                            if (Elem.GetTypeId() != null && Elem.GetTypeId() != ElementId.InvalidElementId)
                            {
                                Element typeElem = doc.GetElement(Elem.GetTypeId());
                                strNomeFamiglia = CSGlobals.GetFamilyName(typeElem);

                                if (typeElem != null && typeElem.GetOrderedParameters().Count > 0)
                                {
                                    strDatiMosaicoT += GetMosaicoAttribData(typeElem.GetOrderedParameters(), ref ParamArray, ref bHasTipoCosto);
                                    strElemIdTipo = typeElem.UniqueId;
                                }
                            }
                            if (Elem.Parameters != null && Elem.GetOrderedParameters().Count > 0)
                            {
                                strDatiMosaicoE += GetMosaicoAttribData(Elem.GetOrderedParameters(), ref ParamArray, ref bHasCosto);
                            }

                            CSGlobals.GetMaterialsAreaVolumeAttribData(Elem, ref ParamArray);
                        }
                        break;

                    case CSGlobals.TipoElemento.TEIFIM:
                        {
                            if (Elem.GetTypeId() != null && Elem.GetTypeId() != ElementId.InvalidElementId)
                            {
                                MullionType mt = (MullionType)doc.GetElement(Elem.GetTypeId());
                                strNomeFamiglia = CSGlobals.GetFamilyName(mt);

                                if (mt != null && mt.GetOrderedParameters().Count > 0)
                                {
                                    strDatiMosaicoT += GetMosaicoAttribData(mt.GetOrderedParameters(), ref ParamArray, ref bHasTipoCosto);
                                    strElemIdTipo = mt.UniqueId;
                                }

                                // For mullions the instance parameters and materials are read only
                                // inside the type-id check, so a mullion without a valid type id
                                // yields no data.
                                if (Elem.Parameters != null && Elem.GetOrderedParameters().Count > 0)
                                {
                                    strDatiMosaicoE += GetMosaicoAttribData(Elem.GetOrderedParameters(), ref ParamArray, ref bHasCosto);
                                }

                                CSGlobals.GetMaterialsAreaVolumeAttribData(Elem, ref ParamArray);
                            }
                        }
                        break;

                    // This case reads the type without checking the type id first; when the type
                    // is missing or has no parameters, family name and type id string come from
                    // CSElemOriginalInfo.
                    case CSGlobals.TipoElemento.TEHOWS:
                        {
                            Element typeElem = doc.GetElement(Elem.GetTypeId());
                            strNomeFamiglia = CSGlobals.GetFamilyName(typeElem);

                            if (typeElem != null && typeElem.GetOrderedParameters().Count > 0)
                            {
                                strDatiMosaicoT += GetMosaicoAttribData(typeElem.GetOrderedParameters(), ref ParamArray, ref bHasTipoCosto);
                                strElemIdTipo = typeElem.UniqueId;
                            }
                            else
                            {
                                strNomeFamiglia = originalInfo.FamilyName();
                                strElemIdTipo = originalInfo.TypeIdsToString();
                            }

                            if (Elem.Parameters != null && Elem.GetOrderedParameters().Count > 0)
                            {
                                strDatiMosaicoE += GetMosaicoAttribData(Elem.GetOrderedParameters(), ref ParamArray, ref bHasCosto);
                            }

                            CSGlobals.GetMaterialsAreaVolumeAttribData(Elem, ref ParamArray);
                        }
                        break;

                    case CSGlobals.TipoElemento.TEHOCAFC:
                    case CSGlobals.TipoElemento.TEHOCAFF:
                    case CSGlobals.TipoElemento.TEHORB:
                    case CSGlobals.TipoElemento.TEHORBER:
                    case CSGlobals.TipoElemento.TEHORBFPR:
                        {
                            if (Elem.GetTypeId() != null && Elem.GetTypeId() != ElementId.InvalidElementId)
                            {
                                Element typeElem = doc.GetElement(Elem.GetTypeId());
                                strNomeFamiglia = CSGlobals.GetFamilyName(typeElem);

                                if (typeElem != null && typeElem.GetOrderedParameters().Count > 0)
                                {
                                    strDatiMosaicoT += GetMosaicoAttribData(typeElem.GetOrderedParameters(), ref ParamArray, ref bHasTipoCosto);
                                    strElemIdTipo = typeElem.UniqueId;
                                }
                            }

                            if (Elem.Parameters != null && Elem.GetOrderedParameters().Count > 0)
                            {
                                strDatiMosaicoE += GetMosaicoAttribData(Elem.GetOrderedParameters(), ref ParamArray, ref bHasCosto);
                            }

                            CSGlobals.GetMaterialsAreaVolumeAttribData(Elem, ref ParamArray);
                            CSGlobals.GetCompoundStructureLayerAttribData(Elem, ref ParamArray);
                        }
                        break;

                    // An unknown kind reads nothing, so the method returns false and the entry
                    // keeps an empty _UniqueId.
                    case CSGlobals.TipoElemento.TEUnknow:
                        break;

                    // Any other kind is read generically: type parameters, instance parameters,
                    // then materials, area and volume.
                    default:
                        {
                            if (Elem.GetTypeId() != null && Elem.GetTypeId() != ElementId.InvalidElementId)
                            {
                                Element typeElem = doc.GetElement(Elem.GetTypeId());
                                strNomeFamiglia = CSGlobals.GetFamilyName(typeElem);

                                if (typeElem != null && typeElem.GetOrderedParameters().Count > 0)
                                {
                                    strDatiMosaicoT += GetMosaicoAttribData(typeElem.GetOrderedParameters(), ref ParamArray, ref bHasTipoCosto);
                                    strElemIdTipo = typeElem.UniqueId;
                                }
                            }

                            if (Elem.Parameters != null && Elem.GetOrderedParameters().Count > 0)
                            {
                                strDatiMosaicoE += GetMosaicoAttribData(Elem.GetOrderedParameters(), ref ParamArray, ref bHasCosto);
                            }

                            CSGlobals.GetMaterialsAreaVolumeAttribData(Elem, ref ParamArray);
                        }
                        break;
                }

                // True when at least one instance or type text parameter with a configured name
                // held a value starting with '['; numeric values alone do not count.
                return (string.IsNullOrEmpty(strDatiMosaicoE) == false || string.IsNullOrEmpty(strDatiMosaicoT) == false);
            }

            /// <summary>
            /// Resolves the element again by _UniqueId in the given document; a null document gives
            /// null, and any exception is reported through Trace.Assert and gives null.
            /// </summary>
            public Element GetCachedElement(Document doc)
            {
                try
                {
                    if (doc != null)
                        return doc.GetElement(_UniqueId);
                }
                catch (Exception ex)
                {
                    Trace.Assert(false, ex.Message);
                }

                return null;
            }

            /// <summary>
            /// Replaces the list reference, so ParametriMosaico returns arr from then on and lists
            /// handed out earlier no longer track this entry.
            /// </summary>
            internal void SetParamArray(List<RevitPropInfo2> arr)
            {
                _ParamArray = arr;
            }
        }

        /// <summary>
        /// Cache del documento
        /// </summary>
        public class CSDocCache
        {
            /// <summary>
            /// Keyed by element UniqueId; lookups by ElementId and by type UniqueId below must scan
            /// every value.
            /// </summary>
            private Dictionary<string, CSCache.CSElemCache> _Elementi = new Dictionary<string, CSCache.CSElemCache>();
            public Dictionary<string, CSCache.CSElemCache> Elementi
            { 
                get { return _Elementi; }
            }

            /// <summary>
            /// Set by LoadMosaicoParameters, which LoadCacheFromDoc calls on every way out.
            /// </summary>
            public MosaicoParameters MosaicoParameters { get; set; }

            /// <summary>
            /// Collects formula references that CSElemCache.CheckFormulaParameters could not
            /// resolve for elements of this document.
            /// </summary>
            public CSFormulaParameterIssueManager IssueManager { get; private set; } = new CSFormulaParameterIssueManager();

            /// <summary>
            /// Restituisce la cache della classe dell'elemento
            /// </summary>
            /// <param name="Elm">Classe elemento</param>
            /// <returns>CSElemCache oppure null se non trovato</returns>
            public CSCache.CSElemCache GetCachedElem( Element Elm)
            {
                CSCache.CSElemCache ecs = null;

                if (Elm != null)
                {
                    _Elementi.TryGetValue(Elm.UniqueId, out ecs);
                }
                return ecs;
            }

            /// <summary>
            /// Registra i dati della classe dell'elemento
            /// </summary>
            /// <param name="Elm">Classe elemento</param>
            /// <param name="ECache">CSCache.CSElemCache oppure null se si vogliono cercare i dati in data list</param>
            /// <returns>true se registrati con successo per l'elemento altrimenti false</returns>
            public bool SetCachedElem(Document doc, Autodesk.Revit.DB.Element Elm, CSCache.CSElemCache ECache)
            {
                // Returns false for a null element, for HostObjAttributes and FamilySymbol
                // elements, for an entry that came out empty, and when anything throws; none of
                // these touches an existing entry, which is why SetRicalcolateElem removes it
                // separately.
                if (Elm != null)
                {
                    if (!(Elm is HostObjAttributes) && !(Elm is FamilySymbol))
                    {
                        try
                        {
                            // A supplied entry is stored without checking its _UniqueId or whether
                            // it belongs to Elm.
                            if (ECache != null)
                            {
                                _Elementi[Elm.UniqueId] = ECache;
                                return true;
                            }
                            else
                            {
                                ECache = new CSElemCache(doc, Elm);
                                if (!string.IsNullOrEmpty(ECache._UniqueId))
                                {
                                    _Elementi[Elm.UniqueId] = ECache;
                                    return true;
                                }
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Rebuilds every instance of elmType and stores each entry, even one with an empty
            /// _UniqueId, which SetCachedElem would not store; unlike SetCachedElem, it neither
            /// filters element classes nor catches constructor exceptions.
            /// </summary>
            public bool SetCachedElemsOfType(Document doc, ElementType elmType)
            {
                if (_Elementi == null)
                {
                    return false;
                }

                IEnumerable<Element> enumElem = GetInstancesOfElementType(elmType);

                foreach(Element elem in enumElem)
                {
                    CSCache.CSElemCache ECache = new CSElemCache(doc, elem);

                    _Elementi[elem.UniqueId] = ECache;
                }

                return true;
            }

            /// <summary>
            /// Scans every non-type element of the type's own document and keeps those whose type
            /// id value equals the type's id value.
            /// </summary>
            private static IEnumerable<Element> GetInstancesOfElementType(ElementType type)
            {
                long iid = type.Id.Value;

                return new FilteredElementCollector(type.Document)
                .WhereElementIsNotElementType()
                .Where(e => e.GetTypeId().Value.Equals(iid));
            }

            /// <summary>
            /// Restituisce la cache della classe dell'elemento
            /// </summary>
            /// <param name="strElmId">UniqueId dell'elemento da cercare</param>
            /// <returns>CSElemCache oppure null se non trovato</returns>
            public CSCache.CSElemCache GetCachedElem( string strElmId)
            {
                // Same lookup as the Element overload, but by UniqueId string; null or empty gives
                // null.
                CSCache.CSElemCache ecs = null;

                if (!string.IsNullOrEmpty(strElmId))
                {
                    _Elementi.TryGetValue(strElmId, out ecs);
                }
                return ecs;
            }

            /// <returns>true se l'elemento è stato trovato e rimosso altrimenti false</returns>
            public bool RemoveCachedElem(Element Elm)
            {
                if (Elm != null)
                {
                    return RemoveCachedElem(Elm.UniqueId);
                }
                return false;
            }

            /// <returns>true se l'elemento è stato trovato e rimosso altrimenti false</returns>
            public bool RemoveCachedElem(ElementId IdElm)
            {
                // Linear search over all entries for the one whose cached _Id equals IdElm; only
                // the first match is removed.
                if (IdElm != null)
                {
                    foreach (KeyValuePair<string, CSCache.CSElemCache> kvp in _Elementi)
                    {
                        if (kvp.Value != null)
                        {
                            if (kvp.Value._Id == IdElm)
                            {
                                try
                                {
                                    // Returning right after Remove matters: a Dictionary's foreach
                                    // enumerator throws if it advances after the dictionary
                                    // changed.
                                    _Elementi.Remove(kvp.Key);
                                    return true;
                                }
                                catch (Exception ex)
                                {
                                    Trace.Assert(false, ex.Message);
                                }
                            }
                        }
                    }
                }


                return false;
            }

            /// <returns>true se l'elemento è stato trovato e rimosso altrimenti false</returns>
            public bool RemoveCachedElem( string strElmId)
            {
                // Remove gives false when the id is not present.
                if (!string.IsNullOrEmpty(strElmId))
                {
                    try
                    {
                        return Elementi.Remove(strElmId);
                    }
                    catch (Exception ex)
                    {
                    }
                }

                return false;
            }

            /// <summary>
            /// Ricarica i dati dell'elemento nella cache, rimuovendolo se non più valido
            /// </summary>
            public void SetRicalcolateElem(Document doc, Element Elm)
            {
                // Rebuilds the element's entry from the model; when it can no longer be cached,
                // the old entry is dropped so stale data does not linger.
                bool bSet = SetCachedElem(doc, Elm, null);
                if (bSet == false)
                    RemoveCachedElem(Elm);
            }

            /// <summary>
            /// Refreshes the entries of every instance of elmType; removal runs only if
            /// SetCachedElemsOfType reports failure.
            /// </summary>
            public void SetRicalcolateElemsOfType(Document doc, ElementType elmType)
            {
                bool bSet = SetCachedElemsOfType(doc, elmType);
                if (bSet == false)
                    RemoveCachedElemsOfType(elmType);
            }

            /// <summary>
            /// Reaches only instances present in the model now; entries of instances already
            /// deleted are not found by this scan.
            /// </summary>
            public void RemoveCachedElemsOfType(ElementType elmType)
            {
                IEnumerable<Element> enumElem = GetInstancesOfElementType(elmType);

                foreach (Element elem in enumElem)
                {
                    RemoveCachedElem(elem);
                }
            }


            /// <summary>
            /// True when some cached element names Elm as its type, comparing each entry's
            /// _UniqueIdTipo with Elm.UniqueId in a linear scan.
            /// </summary>
            public bool IsElementATypeinCache(Element Elm)
            {
                bool bRes = false;

                if (Elm != null)
                {
                    foreach (KeyValuePair<string, CSCache.CSElemCache> kvp in _Elementi)
                    {
                        if (kvp.Value != null)
                        {
                            if (kvp.Value._UniqueIdTipo == Elm.UniqueId)
                            {
                                return true;
                            }
                        }
                    }
                }

                return bRes;
            }

            /// <summary>
            /// Imposta il flag per ricalcolare l'importo dell'elemento
            /// </summary>
            /// <param name="strElemId">Id della classe dell'elemento</param>
            /// <param name="bSet">valore flag (true|false)</param>
            public void SetRicalcolateElem(string strElemId, bool bSet)
            {
                // Only changes the flag; a missing id is ignored and no data is reloaded.
                CSCache.CSElemCache eCache = GetCachedElem( strElemId);
                if (eCache != null)
                {
                    eCache._bRicalcolateNeeded = bSet;
                }        
            }

            /// <summary>
            /// Carica i dati dell'AppData nella cache
            /// </summary>
            /// <param name="doc">Documento</param>
            /// <param name="bClearBefore">Se true viene fatto clear prima di ricaricare tutto, se null viene passato false, impostare a true per velocità ricerca
            /// (la prima volta impostare a null per forzare il reload, davvero utile quando vengono aggiunti elementi nuovi)</param>
            /// <returns></returns>
            public bool LoadCacheFromDoc(Document doc, bool? bClearBefore)
            {
                // Shows a modeless progress dialog for the whole load; each return path closes and
                // disposes it.
                ProgressDlg fm = new ProgressDlg();

                fm.lblStatus.Text = "Aggiornamento cache elementi del disegno...";
                fm.progCtrl.Style = ProgressBarStyle.Marquee;

                fm.Show();
                try
                {
                    // Only true clears; false and null keep existing entries, which the loop
                    // overwrites one by one, so entries of elements no longer collected stay.
                    if (bClearBefore != null && (bool)bClearBefore)
                    {
                        _Elementi.Clear();
                    }

                    if (doc != null)
                    {
                        //Categorie degli elementi sul quale è possibile applicare i dati delle infomazioni mosaico

                        
                        List<ElementId> CatList = new List<ElementId>();

                        // Builds the category list from every BuiltInCategory value, keeping model
                        // categories that accept bound parameters; values for which get_Item
                        // throws are skipped. Categories come from CSGlobals.ActiveDocument even
                        // when doc is another document.
                        foreach (BuiltInCategory bic in Enum.GetValues(typeof(BuiltInCategory)))
                        {
                            Category cat = null;
                            try
                            {
                                cat = CSGlobals.ActiveDocument.Settings.Categories.get_Item(bic);
                                if (cat != null)
                                {
                                    if (cat.CategoryType == CategoryType.Model && cat.AllowsBoundParameters)
                                    {
                                        CatList.Add(cat.Id);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                               
                            }
                        }

                        FilteredElementCollector ElemColl = new FilteredElementCollector(doc);
                        ElementMulticategoryFilter CatFilter = new ElementMulticategoryFilter(CatList);

                        // Only instances are collected, so type elements never reach SetCachedElem
                        // here.
                        IList<Element> Elems = ElemColl.WherePasses(CatFilter).WhereElementIsNotElementType().ToElements();

                        Int32 nCount = 0;
                        Int32 nSecond = -1;
                        Int32 nSecondTemp = -1;

                        fm.progCtrl.Step = 1;
                        fm.progCtrl.Minimum = 0;
                        fm.progCtrl.Maximum = Elems.Count;

                        foreach (Element Elem in Elems)
                        {
                            // When the application is closing, the load stops part way: entries
                            // added so far stay, parameters are still loaded, and false is
                            // returned, so GetOrCreateCachedDoc drops this cache.
                            if (CSGlobals.IsClosing)
                            {
                                LoadMosaicoParameters();
                                fm.Close();
                                fm.Dispose();
                                return false;
                            }

                            nCount++;
                            // Label and bar refresh at most every 300 elements, and only when the
                            // clock's seconds value differs from the last refresh. Example: counts
                            // 300 and 600 both reached in second 12 refresh once; 900 reached in
                            // second 13 refreshes again.
                            if (nCount % 300 == 0)
                            {
                                nSecondTemp = DateTime.Now.Second;
                                if (nSecond != nSecondTemp)
                                {
                                    fm.lblStatus.Text = string.Format("Aggiornamento cache del disegno: elaborati {0} di {1} elementi", nCount, Elems.Count);
                                    fm.progCtrl.Value = nCount;
                                    fm.Update();

                                    nSecond = nSecondTemp;
                                }
                            }

                            if (Elem != null)
                            {
                                // Each element is rebuilt from the model; elements with no data
                                // are left out of the cache.
                                SetCachedElem(doc, Elem, null);
                            }
                        }

                        // Project-level parameters are loaded after all elements and before the
                        // dialog closes.
                        LoadMosaicoParameters();

                        fm.Close();
                        fm.Dispose();

                        return true;
                    }

                }
                catch (Exception ex)
                {
                    // A failure is reported, then execution falls through to load the parameters,
                    // close the dialog and return false; entries added before the failure remain.
                    Trace.Assert(false, ex.Message);
                }

                // Reached after an exception or when doc is null.
                LoadMosaicoParameters();

                fm.Close();
                fm.Dispose();

                return false;
            }

            /// <summary>
            /// Reads project data through CSMosaicoProjectDataSerializer and replaces
            /// MosaicoParameters with what CreateMosaicoParameters builds; the message returned in
            /// strMsg is not used.
            /// </summary>
            public void LoadMosaicoParameters()
            {
                //prendo il costoTotale di ogni singolo Element
                string strMsg = "";
                CSMosaicoProjectData mpTemp = CSMosaicoProjectDataSerializer.GetMosaicoProjectData(ref strMsg);
                this.MosaicoParameters = mpTemp.CreateMosaicoParameters();
            }

            /// <summary>
            /// The issues come from building element entries, so this is meant to run after
            /// LoadCacheFromDoc or SetCachedElem has built them.
            /// </summary>
            public void ValidateFormulasParameters()
            {
                IssueManager.Run();
            }

        } //fine CSDocCache
    }
}
