using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReviLink2k25n
{
    /// <summary>
    /// Classe per accelerare il caricamento della cache e la gestione dei parametri Revit.
    /// Utilizza LINQ e strutture ottimizzate per ridurre tempi di caricamento.
    /// </summary>
    public class FastCache
    {
        /// <summary>
        /// Ottiene la cache per un documento Revit, ricreandola da zero se necessario.
        /// </summary>
        /// <param name="doc">Documento Revit da analizzare</param>
        /// <returns>Oggetto CSDocCache contenente gli elementi associabili, o null se non disponibile</returns>
        public static CSCache.CSDocCache GetOrCreateCachedDoc(Document doc)
        {
            // Verifica se esiste già una cache nel sistema globale
            // Se esiste e deve essere mantenuta, restituisce la cache esistente
            // Altrimenti, ricrea la cache da zero e la memorizza
            CSCache cache = CSGlobals.RL?._Cache;
            if (cache != null)
            {
                CSCache.CSDocCache cachedDoc = cache.GetCachedDoc(doc);
                if (cachedDoc != null)
                {
                    return cachedDoc;
                }
            }

            // Strategia: se non c'è cache, la ricreaiamo completamente da zero
            CSCache.CSDocCache cachedDocNew = new CSCache.CSDocCache();
            // With no global cache the rebuilt cache is returned but not stored, so the next call
            // scans the whole document again. It is stored before loading, as CSCache does, so the
            // formula checks of the load find it and add their issues to it.
            cache?.SetCachedDoc(doc, cachedDocNew);
            List<CSCache.CSElemCache> elementCaches = CreateCacheDoc(doc);
            
            foreach (CSCache.CSElemCache elem in elementCaches)
            {
                // Entries without a UniqueId are skipped, because the dictionary is keyed by it;
                // later duplicates of a key overwrite earlier ones.
                if (!string.IsNullOrEmpty(elem._UniqueId))
                {
                    cachedDocNew.Elementi[elem._UniqueId] = elem;
                }
            }
            
            // Carica anche la struttura dei mosaico (parametri condivisi)
            cachedDocNew.LoadMosaicoParameters();
            
            return cachedDocNew;
        }

        /// <summary>
        /// Aggiorna incrementalmente gli elementi nella cache, senza ricrearla completamente.
        /// Vengono rimossi dalla cache gli elementi che non esistono più, e aggiunti/aggiornati gli altri.
        /// </summary>
        /// <param name="docCache">Cache del documento da aggiornare</param>
        /// <param name="doc">Documento Revit</param>
        /// <param name="elementIds">Elenco di ID degli elementi da aggiornare</param>
        public static void UpdateCacheElems(CSCache.CSDocCache docCache, Document doc, IEnumerable<ElementId> elementIds)
        {
            if (docCache == null || doc == null || elementIds == null)
                return;

            // Pre-carica i tipi e i parametri per gli elementi da elaborare
            Dictionary<ElementId, Element> typeDictionary = elementIds
                .Select(id => doc.GetElement(id)?.GetTypeId())
                .Where(id => id != null && id != ElementId.InvalidElementId)
                .Distinct()
                .Select(id => new { id, elem = doc.GetElement(id) })
                .Where(x => x.elem != null)
                .ToDictionary(x => x.id, x => x.elem);

            // Dizionario di parametri pre-caricati per la cache
            Dictionary<ElementId, IList<Parameter>> paramCache = new Dictionary<ElementId, IList<Parameter>>();

            // Dizionario di attributi pre-caricati per gli elementi
            Dictionary<ElementId, (string codice, List<RevitPropInfo2> info, bool hasCosto)> attribDataCache = 
                new Dictionary<ElementId, (string, List<RevitPropInfo2>, bool)>();

            foreach (ElementId id in elementIds)
            {
                Element elem = doc.GetElement(id);
                if (elem == null)
                {
                    // A deleted element can no longer give its UniqueId, so its entries are found
                    // by matching the stored ElementId; the keys are copied with ToList before
                    // removal because the dictionary cannot be modified while it is being
                    // enumerated.
                    foreach (string key in docCache.Elementi.Where(kvp => kvp.Value != null && kvp.Value._Id == id)
                                                            .Select(kvp => kvp.Key).ToList())
                    {
                        docCache.Elementi.Remove(key);
                    }
                    continue;
                }

                // Crea o aggiorna la cache dell'elemento
                CSCache.CSElemCache updatedCache = CreateElemCache(doc, elem, typeDictionary, paramCache, attribDataCache);
                if (updatedCache != null)
                {
                    docCache.Elementi[elem.UniqueId] = updatedCache;
                }
                else
                {
                    // An element that is no longer associable or whose mosaico code is gone or
                    // fails to parse must drop any stale entry, otherwise the cache would keep
                    // reporting old cost data for it.
                    docCache.Elementi.Remove(elem.UniqueId);
                }
            }
        }

        /// <summary>
        /// Crea o aggiorna la cache di un singolo elemento Revit
        /// </summary>
        /// <param name="doc">Documento Revit</param>
        /// <param name="elem">Elemento dell'ambiente Revit per il quale creare la cache</param>
        /// <param name="typeDict">Dizionario opzionale di tipi precaricati per velocizzare la ricerca</param>
        /// <param name="paramCache">Dizionario opzionale di parametri precaricati per velocizzare la ricerca</param>
        /// <param name="attribDataCache">Dizionario opzionale di attributi precaricati per velocizzare la ricerca</param>
        private static CSCache.CSElemCache CreateElemCache(Document doc, Element elem, 
            Dictionary<ElementId, Element> typeDict = null, 
            Dictionary<ElementId, IList<Parameter>> paramCache = null,
            Dictionary<ElementId, (string codice, List<RevitPropInfo2> info, bool hasCosto)> attribDataCache = null)
        {
            if (elem == null || !CSGlobals.IsElementoAssociable(elem))
                return null;

            CSCache.CSElemCache elemCache = new CSCache.CSElemCache(null, null);
            elemCache._UniqueId = "";
            elemCache._bRicalcolateNeeded = true;
            elemCache._dImportoTotale = 0;
            elemCache._ElemTipo = CSGlobals.GetTipoElemento(elem);
           
            // La lettura di tutte le informazioni richieste da CSElemCache sarà effettuata tramite GetAttribData
            string mosaicoCodiceE = "";
            string mosaicoCodiceT = "";
            string strFamiglia = "";
            string uidTI = "";

            // Variabili per i flag di costo e le informazioni attributo
            bool hasCostoE = false;
            bool hasCostoF = false;
            // Elements outside any design option, or in the primary one, count as main model.
            bool isMainModel = elem.DesignOption == null || elem.DesignOption.IsPrimary;
            bool hasAssociatedParts = PartUtils.HasAssociatedParts(doc, elem.Id);
            CSElemOriginalInfo originalInfo = new CSElemOriginalInfo(elem);
            List<RevitPropInfo2> attributeInfo = new List<RevitPropInfo2>();
            
            // Trova il tipo elemento
            ElementId typeId = elem.GetTypeId();
            Element elemType = null;
            if (typeDict != null && typeId != null && typeId != ElementId.InvalidElementId)
            {
                // With a preloaded dictionary there is no fallback to doc.GetElement: a type
                // missing from typeDict leaves elemType null and the type parameters are skipped.
                typeDict.TryGetValue(typeId, out elemType);
            }
            else if (typeId != null && typeId != ElementId.InvalidElementId)
            {
                elemType = doc.GetElement(typeId);
            }

            // Usa parametri precaricati se disponibili, altrimenti li carica
            IList<Parameter> elemParams = paramCache != null && paramCache.ContainsKey(elem.Id) ? 
                paramCache[elem.Id] : elem.GetOrderedParameters();
            IList<Parameter> typeParams = elemType != null ? 
                (paramCache != null && paramCache.ContainsKey(elemType.Id) ? paramCache[elemType.Id] : elemType.GetOrderedParameters()) 
                : null;

            // Helper per leggere parametri e dati attributo
            Func<ElementId, IList<Parameter>, (string codice, List<RevitPropInfo2> info, bool hasCosto)> getAttribDataFunc = 
                (id, parameters) => {
                    if (parameters == null)
                        return ("", new List<RevitPropInfo2>(), false);
                        
                    // Controlla nel dizionario attributi se disponibile
                    if (attribDataCache != null && id != null && attribDataCache.TryGetValue(id, out var cached))
                        return cached;
                    
                    // Altrimenti, carica e memorizza
                    bool singHasCostoE = false;
                    List<RevitPropInfo2> singAttInfo = new List<RevitPropInfo2>();
                    string singCodice = CSCache.CSElemCache.GetMosaicoAttribData(parameters, ref singAttInfo, ref singHasCostoE);
                    
                    if (attribDataCache != null && id != null)
                    {
                        attribDataCache[id] = (singCodice, singAttInfo, singHasCostoE);
                    }
                    
                    return (singCodice, singAttInfo, singHasCostoE);
                };

            // Leggi e processa i parametri per tipo de elemento
            switch (elemCache._ElemTipo)
            {
                case CSGlobals.TipoElemento.TEHOW:
                    // Stratificazione
                    if (elemType is WallType wallType)
                    {
                        strFamiglia = CSGlobals.GetFamilyName(wallType);
                        // Parametri dal tipo (typeParams)
                        if (typeParams != null && typeParams.Count > 0)
                        {
                            var result = getAttribDataFunc(elemType.Id, typeParams);
                            // The wall type's code goes to the T (type) slot and its cost flag to
                            // hasCostoF; the instance below fills the E slot and hasCostoE.
                            mosaicoCodiceT += result.codice;
                            attributeInfo.AddRange(result.info);
                            hasCostoF = result.hasCosto;
                            uidTI = wallType.UniqueId;
                        }
                    }

                    if (elemParams != null && elemParams.Count > 0)
                    {
                        var result = getAttribDataFunc(elem.Id, elemParams);
                        mosaicoCodiceE += result.codice;
                        attributeInfo.AddRange(result.info);
                        hasCostoE = result.hasCosto;
                    }

                    // Calcola lo spessore se è un elemento Wall
                    if (elem is Wall wall && wall.Width != 0)
                    {
                        ForgeTypeId lengthUnit = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();
                        double thickness = CSGlobals.ConvertFromInternalUnits(wall.Width, lengthUnit);
                        attributeInfo.Add(new RevitPropInfo2("Spessore", thickness));
                    }

                    // Calcola area e volume dei materiali
                    CSGlobals.GetMaterialsAreaVolumeAttribData(elem, ref attributeInfo);
                    
                    // Aggiungi informazioni per layer individuali
                    CSGlobals.GetCompoundStructureLayerAttribData(elem, ref attributeInfo);
                    break;

                case CSGlobals.TipoElemento.TEPART:
                    // Prendi parametri dalla partizione
                    var partResult = getAttribDataFunc(elem.Id, elemParams);
                    mosaicoCodiceE += partResult.codice;
                    attributeInfo.AddRange(partResult.info);
                    hasCostoE = partResult.hasCosto;

                    // Parte-specific data
                    attributeInfo.Add(new RevitPropInfo2("Esclusione", (((Part)elem).Excluded == true) ? 1 : 0));

                    // Calcola area e volume
                    CSGlobals.GetMaterialsAreaVolumeAttribData(elem, ref attributeInfo);
                    
                    // Memorizza informazioni specifiche della Part
                    uidTI = originalInfo.TypeIdsToString();
                    strFamiglia = originalInfo.FamilyName();
                    break;

                case CSGlobals.TipoElemento.TEUnknow:
                    break;

                default:
                    // Parametri dal tipo
                    if (elemType != null && typeParams != null && typeParams.Count > 0)
                    {
                        strFamiglia = CSGlobals.GetFamilyName(elemType);
                        var resultT = getAttribDataFunc(elemType.Id, typeParams);
                        mosaicoCodiceT += resultT.codice;
                        attributeInfo.AddRange(resultT.info);
                        hasCostoF = resultT.hasCosto;
                        uidTI = elemType.UniqueId;
                    }

                    // Parametri dall'istanza
                    if (elemParams != null && elemParams.Count > 0)
                    {
                        var resultE = getAttribDataFunc(elem.Id, elemParams);
                        mosaicoCodiceE += resultE.codice;
                        attributeInfo.AddRange(resultE.info);
                        hasCostoE = resultE.hasCosto;
                    }

                    // Calcola area e volume
                    CSGlobals.GetMaterialsAreaVolumeAttribData(elem, ref attributeInfo);
                    break;
            }

            // Converti le info in parametri e crea cache solo se abbiamo dati significativi
            if (!string.IsNullOrEmpty(mosaicoCodiceE) || !string.IsNullOrEmpty(mosaicoCodiceT))
            {
                // Identity and flags are filled only here, so an element with no mosaico code on
                // either the instance or the type never gets an entry, even if it has areas,
                // volumes or layers.
                elemCache._UniqueId = elem.UniqueId;
                elemCache._Id = elem.Id;
                elemCache._strNomeFamiglia = strFamiglia;
                elemCache._UniqueIdTipo = uidTI;
                elemCache._bHasCostoE = hasCostoE;
                elemCache._bHasCostoF = hasCostoF;
                elemCache._bIsMainModel = isMainModel;
                elemCache._bHasAssociatedParts = hasAssociatedParts;
                elemCache._originalInfo = originalInfo;
                elemCache.SetParamArray(attributeInfo);

                // Carica il codice mosaico se disponibile
                if (!string.IsNullOrEmpty(mosaicoCodiceE))
                {
                    elemCache._InfosE = new CSMosElemInfo();
                    // A code that fails to parse blanks the UniqueId, which makes the check below
                    // return null; the element is then left out of the cache rather than stored
                    // half-loaded.
                    if (!elemCache._InfosE.LoadFromString(mosaicoCodiceE, false))
                        elemCache._UniqueId = "";
                    // As in the CSElemCache constructor: formulas naming parameters the element
                    // lacks become issues, shown once the load is done.
                    elemCache.CheckFormulasParameters(elem, elemCache._InfosE);
                }

                // Carica il codice mosaico del tipo se disponibile
                if (!string.IsNullOrEmpty(mosaicoCodiceT))
                {
                    elemCache._InfosT = new CSMosElemInfo();
                    if (!elemCache._InfosT.LoadFromString(mosaicoCodiceT, false))
                        elemCache._UniqueId = "";
                    elemCache.CheckFormulasParameters(elem, elemCache._InfosT);
                }
                
                // Se tutto è ok, ritorna la cache
                if (!string.IsNullOrEmpty(elemCache._UniqueId))
                    return elemCache;
            }
            
            return null;
        }

        /// <summary>
        /// Crea cache dettagliata per tutti gli elementi nel documento con progress bar
        /// </summary>
        /// <param name="doc">Documento Revit</param>
        /// <returns>Lista di cache elementi creata</returns>
        private static List<CSCache.CSElemCache> CreateCacheDoc(Document doc)
        {
            List<CSCache.CSElemCache> elemsCache = new List<CSCache.CSElemCache>();
            
            if (doc == null) return elemsCache;

            IList<Element> elements = GetElementiAssociabili(doc);

            // Pre-caricamento dei tipi elementi per ottimizzare query
            Dictionary<ElementId, Element> typeDictionary = elements
                .Select(e => e.GetTypeId())
                .Where(id => id != null && id != ElementId.InvalidElementId)
                .Distinct()
                .Select(id => new { id, elem = doc.GetElement(id) })
                .Where(x => x.elem != null)
                .ToDictionary(x => x.id, x => x.elem);

            // Progress bar visivo durante il caricamento
            ProgressDlg progress = new ProgressDlg();
            progress.lblStatus.Text = "Analisi elementi associabili...";
            progress.progCtrl.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            progress.progCtrl.Minimum = 0;
            // Maximum equals the total element count, so every value assigned during the loop
            // stays in range.
            progress.progCtrl.Maximum = elements.Count;
            progress.progCtrl.Value = 0;
            progress.Show();

            int contatore = 0;
            int secPrecedenti = -1;
            int secAttuali = -1;

            // Dizionario di parametri pre-caricati per la cache (migliora velocità)
            Dictionary<ElementId, IList<Parameter>> paramCache = new Dictionary<ElementId, IList<Parameter>>();

            // Dizionario di attributi pre-caricati per gli elementi
            Dictionary<ElementId, (string codice, List<RevitPropInfo2> info, bool hasCosto)> attribDataCache = 
                new Dictionary<ElementId, (string, List<RevitPropInfo2>, bool)>();

            foreach (Element elem in elements)
            {
                // Aborting mid-scan returns a partial list, which the caller still stores as the
                // document's cache.
                if (CSGlobals.IsClosing)
                {
                    progress.Close();
                    progress.Dispose();
                    return elemsCache;
                }

                contatore++;
                
                // Aggiorna progress visivo ogni 300 elementi (movimento ~1/sec)
                if (contatore % 300 == 0)
                {
                    // Refresh is throttled twice: only every 300th element is considered, and only
                    // when the wall-clock second differs from the last refresh, e.g. 300 and 600
                    // in the same second give a single update.
                    secAttuali = DateTime.Now.Second;
                    if (secPrecedenti != secAttuali)
                    {
                        progress.lblStatus.Text = $"Analisi elementi associabili: {contatore} di {elements.Count}";
                        progress.progCtrl.Value = contatore;
                        progress.Update();
                        secPrecedenti = secAttuali;
                    }
                }

                // Crea cache per ogni elemento
                var elemCache = CreateElemCache(doc, elem, typeDictionary, paramCache, attribDataCache);
                if (elemCache != null)
                {
                    elemsCache.Add(elemCache);
                }
            }

            progress.Close();
            progress.Dispose();

            return elemsCache;
        }

        /// <summary>
        /// Ottiene gli elementi associabili del documento usando multicategoria.
        /// </summary>
        /// <param name="doc">Documento Revit da cui raccogliere gli elementi</param>
        /// <returns>Lista di elementi associabili del documento</returns>
        public static IList<Element> GetElementiAssociabili(Document doc)
        {
            // Raccoglie gli ID delle categorie di modello che ammettono parametri associati
            List<ElementId> categoryIds = new List<ElementId>();
            
            foreach (Category category in doc.Settings.Categories)
            {
                // Only model categories that accept bound parameters can hold the mosaico
                // parameters, so others are excluded before collecting.
                if (category.CategoryType == CategoryType.Model && category.AllowsBoundParameters)
                {
                    categoryIds.Add(category.Id);
                }
            }

            return new FilteredElementCollector(doc)
                .WherePasses(new ElementMulticategoryFilter(categoryIds))
                .WhereElementIsNotElementType()
                .ToList();
        }
    }
}
