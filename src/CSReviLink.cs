/*
 * Connects a Revit external application to document, view, idle and export events so that a
 * per-document element cache follows model edits and its amounts can be totalled. Edit events flag
 * changed, added and deleted elements in the cache and queue their ids. On idle, flagged elements
 * go to a temporary text file for the external server to recalculate, and the amounts are read
 * back into the cache, optionally written into a cost parameter, and summed into a ribbon text
 * box. When a document is opened or created, project parameters are bound to the categories that
 * allow them. Paired fields carry a document's name from the closing and save-as events to the
 * closed and saved-as events, and a file watcher sets a flag that a later idle pass acts on.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace ReviLink2k25n
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public partial class CSReviLink : IExternalApplication
    {
        /// <summary>
        /// Per-document cache shared by every handler below. Entries are dropped or renamed by the
        /// document's path, or by its title when the document has no path, as captured in the
        /// closing and save-as handlers.
        /// </summary>
        internal CSCache _Cache = new CSCache();
        /// <summary>
        /// One record per entry of a document's parameter bindings, filled in by
        /// RawGetProjectParametersInfo.
        /// </summary>
        public class RawProjectParameterInfo
        {
            public string Name { get; set; }
            public ForgeTypeId Group { get; set; }
            public bool BoundToInstance { get; set; }
            public bool FromShared { get; set; }
            /// <summary>
            /// Stays BuiltInParameter.INVALID unless the binding's definition is an
            /// InternalDefinition.
            /// </summary>
            public BuiltInParameter BuiltInParam { get; set; }
        }
        /// <summary>
        /// Maps a DocumentId string to the path or title read in the closing event. The closed
        /// event supplies only the id, so this entry is the only way to find the cache entry to
        /// drop. It is removed once used.
        /// </summary>
        private Dictionary<string, string> _ClosingDocs = new();
        /// <summary>
        /// Path or title captured before a save-as, so that after a successful save the cache entry
        /// can be moved from the old name to the document's new one.
        /// </summary>
        private string _SavingAsDocOldName = "";
        /// <summary>
        /// Last idle pass time as a long time string. Because it has one-second resolution, the
        /// idle handler does its work at most once per displayed second.
        /// </summary>
        private string _strDateTimeLastIdle = "";
        /// <summary>
        /// File name of the shared parameter file that CreateParametriReMoFile writes next to the
        /// add-in assembly.
        /// </summary>
        public string ParametriReMoFileName { get; private set; } = "ParametriReMo.txt";
        /// <summary>
        /// GetTempFileName creates the empty file once, when the type is initialised. Every idle
        /// pass rewrites it with its requests, and the server's replies are read back from the same
        /// path.
        /// </summary>
        internal static string _strFileName = Path.GetTempFileName();
        private static string ExecutingAssemblyPath = Assembly.GetExecutingAssembly().Location;

        /// <summary>
        /// When null, the idle pass skips the whole recalculation and summing step.
        /// </summary>
        internal ReviServerN.Application? _ReviServer;

        /// <summary>
        /// Set by view activation or by a change in the active view's parts visibility. It makes
        /// the idle pass re-sum the total even when nothing was recalculated.
        /// </summary>
        private bool _bViewChanged;
        private FileSystemWatcher _fileSystemWatcher;
        /// <summary>
        /// Set when the watched file changes. UpdateDocument consumes it on idle, but only while
        /// the assigning document is active.
        /// </summary>
        private bool _updateDocumentPending;

        internal string ImagesDir = Path.Combine(Path.GetDirectoryName(ExecutingAssemblyPath), "Img");

        private CSReviMessage _ReviMessage = new CSReviMessage();
        public CSReviMessage ReviMessage { get { return _ReviMessage; } }

        /// <summary>
        /// Parts visibility last seen in the active view. It starts at Unset, so the first pass
        /// that sees any other value marks the view as changed.
        /// </summary>
        private PartsVisibility CurrentPartsVisibility = PartsVisibility.Unset;

        /// <summary>
        /// Title of the document an assignment was started for. UpdateDocument compares it with the
        /// active document's title.
        /// </summary>
        private string _assigningDocumentTitle = "";

        /// <summary>
        /// Culture used to format the total amount as currency in the ribbon text box.
        /// </summary>
        public static CultureInfo Culture;
        /// <summary>
        /// ParametroCostoToggle dereferences this button without a check, so it must be assigned
        /// before any document is opened or created, because both of those handlers call the
        /// toggle.
        /// </summary>
        private Autodesk.Revit.UI.PushButton? _buttonUpdateParametroMosaicoCosto;
        /// <summary>
        /// When true, the amounts read back on idle are also written into each element inside a
        /// "RicalcoloCosti" transaction. When false, only the cache is updated.
        /// </summary>
        private bool _updateParametroMosaicoCosto { get; set; }

        /// <summary>
        /// Ribbon tab searched for the "Utilità" panel that holds the total amount box.
        /// </summary>
        private string _tabRemoName = "Mosaico - ReMo";

        /// <summary>
        /// Ids queued by the change handler. A value of true means the element's project parameters
        /// still need updating; UpdateElements sets it to false once done and clears the map when
        /// no true values remain.
        /// </summary>
        private Dictionary<ElementId, bool> _elementsToUpdate = new();
        #region EVENTS

        /// <summary>
        /// Metodo associato all'apertura di un documento di Revit.
        /// </summary>
        /// <param name="sender">Oggetto inviante l'evento.</param>
        /// <param name="args">Argomenti evento.</param>
        public void OnDocumentOpenedRevilink(object sender, DocumentOpenedEventArgs args)
        {
            // Every handler returns here until initialisation has completed, so events raised
            // before that leave the cache untouched.
            if (!CSCmdInit.IsInitialized())
                return;
            // Each opened document starts with cost writing switched off, and the button text and
            // icons are switched with it.
            ParametroCostoToggle(false);
            // The cache entry is created before the parameters are bound, and formula parameters
            // are validated only after AddCustomParameters has run.
            CSCache.CSDocCache cachedDoc = _Cache.GetOrCreateCachedDoc(args.Document);
            AddCustomParameters(args.Document);
            cachedDoc.ValidateFormulasParameters();
        }

        /// <summary>
        /// Metodo associato alla chiusura di un documento di Revit.
        /// </summary>
        /// <param name="sender">Oggetto Application.</param>
        /// <param name="args">Argomenti evento.</param>
        public void OnDocumentClosingRevilink(object sender, DocumentClosingEventArgs args)
        {
            if (!CSCmdInit.IsInitialized())
                return;
            // While this flag is set, the idle handler returns at once. The closed handler clears
            // it again.
            CSGlobals.IsClosing = true;
            // Uses the same key the cache uses: the full path, or the title for a document that
            // has never been saved.
            string docName = string.IsNullOrEmpty(args.Document.PathName) ? args.Document.Title : args.Document.PathName;
            // Keyed by DocumentId, because that is all DocumentClosedEventArgs carries.
            _ClosingDocs[args.DocumentId.ToString()] = docName;
        }

        /// <summary>
        /// Metodo associato alla avvenuta chiusura di un documento di Revit.
        /// </summary>
        /// <param name="sender">Oggetto Application.</param>
        /// <param name="e">Argomenti evento.</param>
        public void OnDocumentClosedRevilink(object sender, DocumentClosedEventArgs e)
        {
            if (!CSCmdInit.IsInitialized())
                return;
            // The flag is cleared before the lookup, so idle passes resume even when no name was
            // stored.
            CSGlobals.IsClosing = false;

            string id = e.DocumentId.ToString();

            string docName;
            // No stored name, for instance because the closing event arrived before
            // initialisation, means there is no cache entry to remove.
            if (!_ClosingDocs.TryGetValue(id, out docName))
                return;

            // The cache entry is removed by name first, and then the pending entry is dropped.
            _Cache.RemoveCacheDoc(docName);
            _ClosingDocs.Remove(id);
        }

        /// <summary>
        /// Metodo associato alla modifica del disegno.
        /// </summary>
        /// <param name="sender">Oggetto Application.</param>
        /// <param name="e">Argomenti evento.</param>
        public void OnDocumentChangedRevilink(object sender, DocumentChangedEventArgs e)
        {
            if (!CSCmdInit.IsInitialized())
                return;
            Document doc = e.GetDocument();
            // Builds the cache entry if this is the first change seen for the document.
            CSCache.CSDocCache? cachedDoc = _Cache.GetOrCreateCachedDoc(doc);
            if (null != cachedDoc)
            {

                bool isType = false;
                bool isProjectElementGroup = false;

                // Each modified id is queued for a parameter update, and its cache entry, or every
                // cached instance of a modified type, is flagged for recalculation.
                ICollection<ElementId> modifiedIds = e.GetModifiedElementIds();
                foreach (ElementId modifiedId in modifiedIds)
                {
                    Element modifiedElement = doc.GetElement(modifiedId);
                    // Reassigned for every element. Only isProjectElementGroup carries over from
                    // one element to the next.
                    isType = cachedDoc.IsElementATypeinCache(modifiedElement);
                    // Once any modified element is named "Project Units", the flag stays true. The
                    // loop stops after queueing that id, and the added and deleted loops are
                    // skipped. Elements handled earlier in the loop keep their flags.
                    isProjectElementGroup |= (modifiedElement.Name == "Project Units")? true : false;

                    // Duplicate ids are ignored, so an id already in the map keeps its current
                    // value.
                    if (false == _elementsToUpdate.ContainsKey(modifiedId))
                        _elementsToUpdate.Add(modifiedId, true);

                    // Breaks before the recalculation flag is set for this element.
                    if (isProjectElementGroup)
                        break;


                    if (isType)
                    {
                        // The changed element is itself the ElementType whose instances must be
                        // recalculated.
                        cachedDoc.SetRicalcolateElemsOfType(doc, modifiedElement as ElementType);
                    }
                    else
                    {
                        // Only this single cached element is flagged for recalculation.
                        cachedDoc.SetRicalcolateElem(doc, modifiedElement);
                    }
                }

                // Added elements are queued and flagged like modified non-type elements.
                if (!isProjectElementGroup)
                    foreach (ElementId addedId in e.GetAddedElementIds())
                    {
                        // The element is looked up in the document and handed to the cache to
                        // flag.
                        Element el = doc.GetElement(addedId);
                        if (false == _elementsToUpdate.ContainsKey(addedId))
                            _elementsToUpdate.Add(addedId, true);
                        cachedDoc.SetRicalcolateElem(doc, el);
                    }

                // Deleted ids leave the cache rather than being flagged.
                if (!isProjectElementGroup)
                    foreach (ElementId deletedId in e.GetDeletedElementIds())
                    {
                        Element delElem = doc.GetElement(deletedId);

                        isType = cachedDoc.IsElementATypeinCache(delElem);
                        if (isProjectElementGroup)
                            break;

                        // For a cached type, the type's unique id comes from the cache entry
                        // stored under the element's UniqueId, and every cached element of that
                        // type is then dropped.
                        if (isType)
                        {
                            string typeUniqueId = cachedDoc.Elementi[delElem.UniqueId]._UniqueIdTipo;
                            ElementType docElem = doc.GetElement(typeUniqueId) as ElementType;
                            cachedDoc.RemoveCachedElemsOfType(docElem);
                        }
                        else
                        {
                            // Otherwise only the cache entry for this id is removed.
                            cachedDoc.RemoveCachedElem(deletedId);
                        }
                    }
            }
        }

        /// <summary>
        /// Metodo associato al salvataggio "Salva con nome...".
        /// </summary>
        /// <param name="sender">Oggetto Application.</param>
        /// <param name="e">Argomenti evento.</param>
        public void OnDocumentSavingAsRevilink(object sender, DocumentSavingAsEventArgs e)
        {
            if (!CSCmdInit.IsInitialized())
                return;

            // Stores the name before the save changes it, in the same path-or-title form the cache
            // uses.
            _SavingAsDocOldName = string.IsNullOrEmpty(e.Document.PathName) ? e.Document.Title : e.Document.PathName;
        }

        /// <summary>
        /// Metodo associato al "Salva con nome..." avvenuto.
        /// </summary>
        /// <param name="sender">Oggetto inviante l'evento.</param>
        /// <param name="e">Argomenti evento.</param>
        public void OnDocumentSavedAsRevilink(object sender, DocumentSavedAsEventArgs e)
        {
            if (!CSCmdInit.IsInitialized())
                return;

            // Renames only when the save succeeded and a name was captured; otherwise the cache
            // keeps its entry under the old name.
            if (e.Status == Autodesk.Revit.DB.Events.RevitAPIEventStatus.Succeeded && !String.IsNullOrEmpty(_SavingAsDocOldName))
                CSGlobals.RL._Cache.RenameCachedDoc(_SavingAsDocOldName, e.Document);
        }

        /// <summary>
        /// Metodo associato alla creazione di un documento di Revit.
        /// </summary>
        /// <param name="sender">Oggetto Application.</param>
        /// <param name="e">Argomenti evento.</param>
        private void OnDocumentCreatedRevilink(object sender, DocumentCreatedEventArgs e)
        {
            // A new document gets cost writing switched off and its parameters bound. No cache
            // entry is created here; the first change or export builds it through
            // GetOrCreateCachedDoc.
            if (!CSCmdInit.IsInitialized())
                return;
            ParametroCostoToggle(false);
            AddCustomParameters(e.Document);
        }

        /// <summary>
        /// Metodo associato alla grafica del nastro.
        /// </summary>
        /// <param name="panelRibbon">Nome del nastro.</param>
        /// <param name="itemName">Nome dell'elemento.</param>
        public RibbonItem GetRibbonItemByName(RibbonPanel panelRibbon, string itemName)
        {
            // Linear search of the panel's items by exact Name. Null items are skipped, and null
            // is returned when no item matches.
            foreach (RibbonItem item in panelRibbon.GetItems())
            {
                if (null != item)
                {
                    if (itemName == item.Name)
                    {
                        return item;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Metodo associato all'attività di controllo dell'applicazione.
        /// </summary>
        /// <param name="sender">Oggetto UIApplication.</param>
        /// <param name="e">Argomenti evento.</param>
        public void RevilinkIdlingEvent(object sender, IdlingEventArgs e)
        {
            // The throttle below compares the current second with the stored one and also skips
            // every pass while a document is closing.
            if (!CSCmdInit.IsInitialized())
                return;

            //I should check for most recent time of activity to know in advance when the message should be sent.
            if (_strDateTimeLastIdle == DateTime.Now.ToLongTimeString() || CSGlobals.IsClosing)
                return;

            // The watcher-driven update runs before the sender check and before the time stamp is
            // renewed.
            UpdateDocument();

            //Any time...
            if (sender is UIApplication)
            {
                try
                {
                    // The stamp is taken before any work, so a pass that throws is not repeated
                    // within the same second.
                    _strDateTimeLastIdle = DateTime.Now.ToLongTimeString();
                    UIApplication revitApp = sender as UIApplication;
                    Autodesk.Revit.ApplicationServices.Application app = revitApp.Application;
                    // With no open documents, or no active document, the else branch clears every
                    // cache and resets the active document.
                    if (null != app && app.Documents.Size > 0 && null != CSGlobals.ActiveDocument)
                    {
                        // Looks up without creating. If no entry exists yet, recalculation and
                        // summing are skipped, but UpdateElements still runs.
                        CSCache.CSDocCache cachedDoc = _Cache.GetCachedDoc(CSGlobals.ActiveDocument);
                        if (null != cachedDoc)
                        {
                            double importoTotale = 0;

                            // Both the server and the exchange file name are required for the file
                            // round trip.
                            if ((null != CSGlobals.RL._ReviServer) && (!String.IsNullOrEmpty(_strFileName)))
                            {
                                // Code page 1252 is used both to write the requests and to read
                                // the replies, so the two sides agree on encoding.
                                Encoding encoding = System.Text.Encoding.GetEncoding(1252);
                                using StreamWriter objWriter = new StreamWriter(_strFileName, false, encoding);

                                bool bNeedRecalc = false;

                                // Only main-model entries flagged for recalculation are
                                // considered. Those with articles become requests; those without
                                // have their amount set to 0 and their flag cleared without
                                // involving the server.
                                foreach (var elemento in cachedDoc.Elementi)
                                {
                                    if ((null != elemento.Value) && (elemento.Value._bRicalcolateNeeded) && elemento.Value._bIsMainModel)
                                        if (elemento.Value.HasArticoli)
                                        {
                                            // Each request is five lines: "1", the type unique id,
                                            // the type article string, the element unique id and
                                            // the element article string.
                                            objWriter.WriteLine("1");
                                            objWriter.WriteLine(elemento.Value._UniqueIdTipo);
                                            String strCode;
                                            // The type's articles are sent only when the element
                                            // inherits them; otherwise an empty string goes
                                            // through formula processing in their place.
                                            if (elemento.Value._InfosE._bEreditaArt)
                                                strCode = elemento.Value._InfosT.ArtsToString();
                                            else
                                                strCode = "";
                                            // Formulas in the article string are resolved against
                                            // the element's own parameters before writing.
                                            CSGlobals.ProcessArtsFormule(ref strCode, elemento.Value.ParametriMosaico);
                                            objWriter.WriteLine(strCode);
                                            objWriter.WriteLine(elemento.Value._UniqueId);
                                            strCode = elemento.Value._InfosE.ArtsToString();
                                            CSGlobals.ProcessArtsFormule(ref strCode, elemento.Value.ParametriMosaico);
                                            objWriter.WriteLine(strCode);

                                            bNeedRecalc = true;
                                        }
                                        else
                                        {
                                            elemento.Value._dImportoTotale = 0;
                                            elemento.Value._bRicalcolateNeeded = false;
                                        }
                                }
                                // The "0" line ends the list. The file is written on every pass,
                                // even when it holds no request.
                                objWriter.WriteLine("0");
                                // Flushes the file before the server reads it.
                                objWriter.Close();

                                // The server is called only when at least one request was written.
                                if (bNeedRecalc)
                                {
                                    // nErr starts at 0. If the call throws, it stays 0, so nothing
                                    // is read back and the flagged elements are written again on
                                    // the next pass.
                                    uint nErr = 0;
                                    try
                                    {
                                        CSGlobals.RL._ReviServer.RicalcolaElementi(_strFileName, ref nErr);
                                    }
                                    catch (Exception ex)
                                    {
                                        Trace.Assert(false, ex.Message);
                                    }
                                    // Only code 1 makes the handler read replies. Codes 0, 2 and 3
                                    // and any other value leave the cache as it is, so the flagged
                                    // elements are sent again on the next pass.
                                    switch (nErr)
                                    {
                                        case 0:
                                            break;
                                        case 2:
                                            break;
                                        case 3:
                                            break;

                                        case 1:
                                            // The server's replies are read from the same file.
                                            // Any line other than "1", including the "0"
                                            // terminator, is skipped until the next record starts.
                                            using (StreamReader reader = new StreamReader(_strFileName, encoding))
                                            {
                                                Autodesk.Revit.DB.Transaction? transactionRicalcoloCosti = null;
                                                // A transaction is needed only to write parameters.
                                                // Updating the cache alone needs none.
                                                if (_updateParametroMosaicoCosto)
                                                {
                                                    transactionRicalcoloCosti = new Transaction(CSGlobals.ActiveDocument, "RicalcoloCosti");
                                                    transactionRicalcoloCosti.Start();
                                                }
                                                while (!reader.EndOfStream)
                                                {
                                                    if (reader.ReadLine() == "1")
                                                    {
                                                        String strElUniqueIdType;
                                                        String strElUniqueIdElement;
                                                        Double dCosto;

                                                        strElUniqueIdType = reader.ReadLine();
                                                        // Each reply record is five lines: type unique id,
                                                        // cost, element unique id and amount follow the "1"
                                                        // marker.
                                                        dCosto = CSGlobals.ParseStringToDouble(reader.ReadLine());
                                                        strElUniqueIdElement = reader.ReadLine();

                                                        // For a reply of "1", a type id, a cost, "e-uid" and
                                                        // "250", the cached element "e-uid" gets an amount
                                                        // of 250 and its recalculation flag cleared.
                                                        Double dImporto = CSGlobals.ParseStringToDouble(reader.ReadLine());
                                                        if (!String.IsNullOrEmpty(strElUniqueIdElement))
                                                        {
                                                            // Replies with an empty element id, or for an
                                                            // element no longer in the cache, are read and
                                                            // discarded.
                                                            CSCache.CSElemCache? elemCachedTmp = cachedDoc.GetCachedElem(strElUniqueIdElement);
                                                            if (elemCachedTmp != null)
                                                            {
                                                                elemCachedTmp._dImportoTotale = dImporto;
                                                                elemCachedTmp._bRicalcolateNeeded = false;
                                                                // The updated entry is stored back under the same
                                                                // key.
                                                                cachedDoc.Elementi[strElUniqueIdElement] = elemCachedTmp;
                                                                // The amount is written into the element's cost
                                                                // parameter inside the open transaction.
                                                                if (_updateParametroMosaicoCosto)
                                                                    CSGlobals.SetParamMosaicoCosto(CSGlobals.ActiveDocument.GetElement(strElUniqueIdElement), elemCachedTmp);
                                                            }
                                                        }
                                                    }
                                                }
                                                // Commits only when the transaction exists and was
                                                // started.
                                                if (null != transactionRicalcoloCosti)
                                                    if (transactionRicalcoloCosti.HasStarted())
                                                        transactionRicalcoloCosti.Commit();

                                                reader.Close();
                                            }
                                            break;
                                    }
                                }

                                // A change in the active view's parts visibility counts as a view
                                // change even when no view was activated.
                                if (CurrentPartsVisibility != CSGlobals.UIRevitDoc.ActiveView.PartsVisibility)
                                    _bViewChanged = true;
                                CurrentPartsVisibility = CSGlobals.UIRevitDoc.ActiveView.PartsVisibility;

                                // The total is rebuilt from scratch when the view changed or new
                                // amounts arrived; otherwise the box keeps its last value.
                                if ((_bViewChanged) || bNeedRecalc)
                                {
                                    // Only main-model entries are summed, and some are skipped
                                    // depending on what the view shows. With parts only, originals
                                    // that have parts are skipped. With originals only or unset,
                                    // parts are skipped. With both, parts that have associated
                                    // parts are skipped.
                                    foreach (var elemento in cachedDoc.Elementi)
                                        if ((null != elemento.Value) && elemento.Value._bIsMainModel)
                                        {
                                            switch (CSGlobals.UIRevitDoc.ActiveView.PartsVisibility)
                                            {
                                                case PartsVisibility.ShowPartsOnly:
                                                    if (elemento.Value._bHasAssociatedParts)
                                                        continue;
                                                    break;
                                                case PartsVisibility.ShowOriginalOnly:
                                                case PartsVisibility.Unset:
                                                    if (CSGlobals.TipoElemento.TEPART == elemento.Value.TipoElemento)
                                                        continue;
                                                    break;
                                                case PartsVisibility.ShowPartsAndOriginal:
                                                    if ((CSGlobals.TipoElemento.TEPART == elemento.Value.TipoElemento) && elemento.Value._bHasAssociatedParts)
                                                        continue;
                                                    break;
                                            }
                                            importoTotale += elemento.Value._dImportoTotale;
                                        }

                                    // Looks for the "Utilità" panel on the add-in tab and its
                                    // "Importo totale" text box. If either is missing, the total
                                    // is computed but not shown.
                                    RibbonPanel? ribbonPanelUtilita = CSGlobals.UIControlledApp.GetRibbonPanels(_tabRemoName).Find(xx => xx.Name == "Utilità");
                                    if (null != ribbonPanelUtilita)
                                    {
                                        // The total is formatted with the "c" currency specifier
                                        // in Culture, so the symbol and separators follow that
                                        // culture.
                                        Autodesk.Revit.UI.TextBox? ctrlImporto = GetRibbonItemByName(ribbonPanelUtilita, "Importo totale") as Autodesk.Revit.UI.TextBox;
                                        if (null != ctrlImporto)
                                            ctrlImporto.Value = string.Format(Culture, "{0:c}", importoTotale);
                                    }
                                }
                            }
                        }

                        // Runs on every pass with an active document, even when that document has
                        // no cache yet.
                        UpdateElements();
                    }
                    else
                    {
                        // No documents are open, so the caches are emptied and the active document
                        // is reset.
                        CSGlobals.RL._Cache.ClearAllDocumentsCache();
                        CSGlobals.ActiveDocument = null;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the pass is reported through Trace.Assert, and the next
                    // second's pass tries again.
                    Trace.Assert(false, ex.Message);
                }
            }
        }

        /// <summary>
        /// Pressing Enter in the total box rebuilds the active document's cache from scratch by
        /// removing it and then creating it again.
        /// </summary>
        private void ctrlImporto_EnterPressed(object sender, TextBoxEnterPressedEventArgs e)
        {
            if (!CSCmdInit.IsInitialized())
                return;

            CSGlobals.RL._Cache.RemoveCacheDoc(CSGlobals.ActiveDocument);
            CSGlobals.RL._Cache.GetOrCreateCachedDoc(CSGlobals.ActiveDocument);
        }

        /// <summary>
        /// Metodo associato al cambio di vista.
        /// </summary>
        /// <param name="sender">Oggetto UIApplication.</param>
        /// <param name="e">Argomenti evento.</param>
        private void OnViewActivatedRevilink(object sender, ViewActivatedEventArgs e)
        {
            // Forces the next idle pass to re-sum the total, and records the document and UI
            // document that the idle handler works on.
            _bViewChanged = true;

            CSGlobals.ActiveDocument = e.Document;
            if (sender is UIApplication)
                CSGlobals.UIRevitDoc = (sender as UIApplication).ActiveUIDocument;
        }
        #endregion
        /// <summary>
        /// Detaches every handler, including the idle and view handlers on the UI application, then
        /// notifies the message object and sets the closing flag so no idle work runs. Exceptions
        /// are swallowed, and Succeeded is returned in every case.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            try
            {
                //Rimuove i binding agli eventi
                application.ControlledApplication.DocumentOpened -= OnDocumentOpenedRevilink;
                application.ControlledApplication.DocumentClosing -= OnDocumentClosingRevilink;
                application.ControlledApplication.DocumentClosed -= OnDocumentClosedRevilink;
                application.ControlledApplication.DocumentCreated -= OnDocumentCreatedRevilink;
                application.ControlledApplication.DocumentChanged -= OnDocumentChangedRevilink;
                application.Idling -= RevilinkIdlingEvent;
                application.ViewActivated -= OnViewActivatedRevilink;
                application.ControlledApplication.DocumentSavingAs -= OnDocumentSavingAsRevilink;
                application.ControlledApplication.DocumentSavedAs -= OnDocumentSavedAsRevilink;
                application.ControlledApplication.FileExporting -= ControlledApplication_FileExporting;

                _ReviMessage.OnReviLinkShutdown();
                CSGlobals.IsClosing = true;
            }
            catch (Exception) { }
            return Result.Succeeded;
        }

        /// <summary>
        /// Before an export, writes each cached element's own UniqueId into the parameter named for
        /// ParametriMosaicoBit.UniqueId, for every element that has articles, inside a single
        /// "FileExporting" transaction.
        /// </summary>
        private void ControlledApplication_FileExporting(object sender, FileExportingEventArgs e)
        {
            if (!CSCmdInit.IsInitialized())
                return;

            try
            {
                // Returns early when the document is null or the parameter name is empty.
                string paramName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.UniqueId);
                if ((e.Document == null) || String.IsNullOrEmpty(paramName))
                    return;
                var cachedDoc = CSGlobals.RL._Cache.GetOrCreateCachedDoc(e.Document);
                if ((cachedDoc != null) && (cachedDoc.Elementi.Count > 0))
                {
                    // The transaction is opened only when the cache has entries to write.
                    Transaction transaction = new Transaction(e.Document, "FileExporting");
                    transaction.Start();
                    foreach (var elemento in cachedDoc.Elementi)
                    {
                        if ((elemento.Value == null) || (!elemento.Value.HasArticoli))
                            continue;

                        // Each element has its own try, so one failure is reported and the loop
                        // continues with the rest.
                        try
                        {
                            Autodesk.Revit.DB.Element elemDoc = e.Document.GetElement(elemento.Value._UniqueId);
                            if (elemDoc != null)
                            {
                                // GetParameters can return several parameters with the same name;
                                // only the first one is set.
                                var parameters = elemDoc.GetParameters(paramName);
                                if ((parameters != null) && (parameters.Count > 0))
                                {
                                    parameters[0].Set(elemento.Value._UniqueId);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Trace.Assert(false, ex.Message);
                        }
                    }
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                // A failure outside the per-element loop is shown to the user in a message box.
                MessageBox.Show("Errore durante l'assegnamento riferimenti per export:\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// With null the state flips; with a value it is set to that value. The button's text and
        /// both icons follow the new state, which is also returned. For example, from off, a call
        /// with null returns true and shows "Mosaico-Costo\nOn".
        /// </summary>
        public bool ParametroCostoToggle(bool? updateParametroMosaicoCosto = null)
        {
            if (updateParametroMosaicoCosto == null)
                _updateParametroMosaicoCosto = !_updateParametroMosaicoCosto;
            else
                _updateParametroMosaicoCosto = (bool)updateParametroMosaicoCosto;
            if (_updateParametroMosaicoCosto)
            {
                _buttonUpdateParametroMosaicoCosto.ItemText = "Mosaico-Costo\nOn";
                _buttonUpdateParametroMosaicoCosto.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ImagesDir, "Ricalcola_L.png")));
                _buttonUpdateParametroMosaicoCosto.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ImagesDir, "Ricalcola_S.png")));
            }
            else
            {
                _buttonUpdateParametroMosaicoCosto.ItemText = "Mosaico-Costo\nOff";
                _buttonUpdateParametroMosaicoCosto.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ImagesDir, "Ricalcola-Off_L.png")));
                _buttonUpdateParametroMosaicoCosto.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ImagesDir, "Ricalcola-Off_S.png")));
            }
            return _updateParametroMosaicoCosto;
        }

        /// <summary>
        /// Skips null and family documents. Otherwise it binds the parameters selected by
        /// parametriToAdd to every category that allows bound parameters, all in one transaction
        /// that is rolled back if an exception is thrown, and then makes sure the shared parameter
        /// file exists.
        /// </summary>
        public void AddCustomParameters(Document? doc, ParametriMosaicoBit parametriToAdd = ParametriMosaicoBit.TutteLeUdm)
        {
            Autodesk.Revit.DB.Transaction? transaction = null;
            try
            {
                if (doc == null)
                    return;
                ControlledApplication app = CSGlobals.UIControlledApp.ControlledApplication;
                if (doc.IsFamilyDocument)
                    return;

                // Collects every category, including subcategories, that allows bound parameters.
                CategorySet allCats = app.Create.NewCategorySet();
                GetAllowsBoundParametersCategories(doc.Settings.Categories, allCats);

                String strParamFamily = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.FamilyName);
                String strParamElem = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementName);
                String strParamComm = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCommento);
                String strParamId = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.UniqueId);
                String strParamC = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.Costo);

                // RawCreateProjectParameter and RawEraseProjectParameter change the document's
                // bindings and rely on this open transaction.
                transaction = new Autodesk.Revit.DB.Transaction(doc);
                transaction.Start("AddCustomParameters");

                // The comment parameter is the only one created as user-modifiable. Like the
                // others except the family name, it is bound to instances.
                if ((parametriToAdd & ParametriMosaicoBit.ElementCommento) == ParametriMosaicoBit.ElementCommento)
                    RawCreateProjectParameter(strParamComm, SpecTypeId.String.Text, true, allCats, GroupTypeId.Data, true, true, "Il parametro consente di aggiungere un COMMENTO agli elementi del disegno che verrà riportato nella finestra di assegnazione dati del plug-in e come descrizione dell'elemento esportato in Mosaico.", doc);
                if ((parametriToAdd & ParametriMosaicoBit.ElementName) == ParametriMosaicoBit.ElementName)
                    RawCreateProjectParameter(strParamElem, SpecTypeId.String.Text, true, allCats, GroupTypeId.Data, true, false, "Il parametro consente di salvare i riferimenti delle banche dati di Mosaico agli ELEMENTI utilizzati nel disegno.", doc);
                // The family name parameter is the only one bound to types instead of instances.
                if ((parametriToAdd & ParametriMosaicoBit.FamilyName) == ParametriMosaicoBit.FamilyName)
                    RawCreateProjectParameter(strParamFamily, SpecTypeId.String.Text, true, allCats, GroupTypeId.Data, false, false, "Il parametro consente di salvare i riferimenti delle banche dati di Mosaico ai TIPI di elementi utilizzati nel disegno.", doc);
                if ((parametriToAdd & ParametriMosaicoBit.UniqueId) == ParametriMosaicoBit.UniqueId)
                    RawCreateProjectParameter(strParamId, SpecTypeId.String.Text, true, allCats, GroupTypeId.Data, true, false, "Il parametro consente di salvare i riferimenti univoci di Revit.", doc);
                // When the Costo bit is set, a currency parameter is bound. When it is clear, any
                // existing binding with that name and currency type is removed instead.
                if ((parametriToAdd & ParametriMosaicoBit.Costo) == ParametriMosaicoBit.Costo)
                    RawCreateProjectParameter(strParamC, SpecTypeId.Currency, true, allCats, GroupTypeId.Data, true, false, "Il parametro consente di salvare il costo di ogni istanza.", doc);
                else
                    RawEraseProjectParameter(strParamC, SpecTypeId.Currency, doc);

                transaction.Commit();
                // Reassigned to a fixed set of definitions for the shared parameter file, whatever
                // the caller passed in.
                parametriToAdd = ParametriMosaicoBit.FamilyEPCod | ParametriMosaicoBit.FamilyPrezzari | ParametriMosaicoBit.FamilyPrezzariRif
                    | ParametriMosaicoBit.ElementEPCod | ParametriMosaicoBit.ElementPrezzari | ParametriMosaicoBit.ElementPrezzariRif
                    | ParametriMosaicoBit.ElementEPCodDesc | ParametriMosaicoBit.FamilyEPCodDesc | ParametriMosaicoBit.TAG
                    | ParametriMosaicoBit.FamilyCapCodDesc | ParametriMosaicoBit.FamilyCapCodStampaDesc | ParametriMosaicoBit.ElementCapCodDesc
                    | ParametriMosaicoBit.ElementCapCodStampaDesc | ParametriMosaicoBit.ElementCapCod | ParametriMosaicoBit.FamilyCapCod
                    | ParametriMosaicoBit.ElementCapCodStampa | ParametriMosaicoBit.FamilyCapCodStampa;
                // Runs only after the commit, and writes nothing if the file already exists.
                CreateParametriReMoFile(parametriToAdd);
            }
            catch (Exception ex)
            {
                if (transaction != null && transaction.HasStarted())
                    transaction.RollBack();
                Trace.Assert(false, ex.Message);
            }
        }
        /// <summary>
        /// Writes the shared parameter file next to the add-in assembly, with text definitions in a
        /// "Computo" group and a "Capitolato" group. Each definition is visible and
        /// user-modifiable, and one is created for each bit set in parametriToAdd. The
        /// application's current shared parameter file is restored at the end.
        /// </summary>
        private void CreateParametriReMoFile(ParametriMosaicoBit parametriToAdd)
        {
            ControlledApplication app = CSGlobals.UIControlledApp.ControlledApplication;
            // The user's current shared parameter file is saved here so it can be restored at the
            // end.
            var tmpSharedParamFile = app.SharedParametersFilename;
            string strParametriReMo = Path.Combine(Path.GetDirectoryName(ExecutingAssemblyPath), ParametriReMoFileName);
            // The file is written once. Once it exists, later calls, even with another set of
            // bits, leave it unchanged.
            if (File.Exists(strParametriReMo))
                return;
            // Creates the empty file that Revit then opens and fills in.
            using (File.Create(strParametriReMo))
            { }
            // Definitions can only be created in the file the application currently points to, so
            // it is switched to the new file.
            app.SharedParametersFilename = strParametriReMo;
            DefinitionGroup groupR = app.OpenSharedParameterFile().Groups.Create("Computo");
            if ((parametriToAdd & ParametriMosaicoBit.FamilyEPCod) == ParametriMosaicoBit.FamilyEPCod)
            {
                ExternalDefinitionCreationOptions extOptPr = new ExternalDefinitionCreationOptions(CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.FamilyEPCod), SpecTypeId.String.Text);
                extOptPr.Visible = true;
                extOptPr.UserModifiable = true;
                groupR.Definitions.Create(extOptPr);
            }
            if ((parametriToAdd & ParametriMosaicoBit.FamilyPrezzari) == ParametriMosaicoBit.FamilyPrezzari)
            {
                ExternalDefinitionCreationOptions extOptPr = new ExternalDefinitionCreationOptions(CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.FamilyPrezzari), SpecTypeId.String.Text);
                extOptPr.Visible = true;
                extOptPr.UserModifiable = true;
                groupR.Definitions.Create(extOptPr);
            }
            if ((parametriToAdd & ParametriMosaicoBit.FamilyPrezzariRif) == ParametriMosaicoBit.FamilyPrezzariRif)
            {
                ExternalDefinitionCreationOptions extOptPr = new ExternalDefinitionCreationOptions(CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.FamilyPrezzariRif), SpecTypeId.String.Text);
                extOptPr.Visible = true;
                extOptPr.UserModifiable = true;
                groupR.Definitions.Create(extOptPr);
            }
            if ((parametriToAdd & ParametriMosaicoBit.ElementEPCod) == ParametriMosaicoBit.ElementEPCod)
            {
                ExternalDefinitionCreationOptions extOptPr = new ExternalDefinitionCreationOptions(CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementEPCod), SpecTypeId.String.Text);
                extOptPr.Visible = true;
                extOptPr.UserModifiable = true;
                groupR.Definitions.Create(extOptPr);
            }
            if ((parametriToAdd & ParametriMosaicoBit.ElementPrezzari) == ParametriMosaicoBit.ElementPrezzari)
            {
                ExternalDefinitionCreationOptions extOptPr = new ExternalDefinitionCreationOptions(CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementPrezzari), SpecTypeId.String.Text);
                extOptPr.Visible = true;
                extOptPr.UserModifiable = true;
                groupR.Definitions.Create(extOptPr);
            }
            if ((parametriToAdd & ParametriMosaicoBit.ElementPrezzariRif) == ParametriMosaicoBit.ElementPrezzariRif)
            {
                ExternalDefinitionCreationOptions extOptPr = new ExternalDefinitionCreationOptions(CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementPrezzariRif), SpecTypeId.String.Text);
                extOptPr.Visible = true;
                extOptPr.UserModifiable = true;
                groupR.Definitions.Create(extOptPr);
            }
            if ((parametriToAdd & ParametriMosaicoBit.ElementEPCodDesc) == ParametriMosaicoBit.ElementEPCodDesc)
            {
                ExternalDefinitionCreationOptions extOptPr = new ExternalDefinitionCreationOptions(CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementEPCodDesc), SpecTypeId.String.Text);
                extOptPr.Visible = true;
                extOptPr.UserModifiable = true;
                groupR.Definitions.Create(extOptPr);
            }
            if ((parametriToAdd & ParametriMosaicoBit.FamilyEPCodDesc) == ParametriMosaicoBit.FamilyEPCodDesc)
            {
                ExternalDefinitionCreationOptions extOptPr = new ExternalDefinitionCreationOptions(CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.FamilyEPCodDesc), SpecTypeId.String.Text);
                extOptPr.Visible = true;
                extOptPr.UserModifiable = true;
                groupR.Definitions.Create(extOptPr);
            }
            if ((parametriToAdd & ParametriMosaicoBit.TAG) == ParametriMosaicoBit.TAG)
            {
                ExternalDefinitionCreationOptions extOptPr = new ExternalDefinitionCreationOptions(CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.TAG), SpecTypeId.String.Text);
                extOptPr.Visible = true;
                extOptPr.UserModifiable = true;
                groupR.Definitions.Create(extOptPr);
            }
            // The file is opened again to add the second group; each call reads the file currently
            // set on the application.
            DefinitionGroup groupC = app.OpenSharedParameterFile().Groups.Create("Capitolato");
            if ((parametriToAdd & ParametriMosaicoBit.FamilyCapCodDesc) == ParametriMosaicoBit.FamilyCapCodDesc)
            {
                ExternalDefinitionCreationOptions extOptPr = new ExternalDefinitionCreationOptions(CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.FamilyCapCodDesc), SpecTypeId.String.Text);
                extOptPr.Visible = true;
                extOptPr.UserModifiable = true;
                groupC.Definitions.Create(extOptPr);
            }
            if ((parametriToAdd & ParametriMosaicoBit.FamilyCapCodStampaDesc) == ParametriMosaicoBit.FamilyCapCodStampaDesc)
            {
                ExternalDefinitionCreationOptions extOptPr = new ExternalDefinitionCreationOptions(CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.FamilyCapCodStampaDesc), SpecTypeId.String.Text);
                extOptPr.Visible = true;
                extOptPr.UserModifiable = true;
                groupC.Definitions.Create(extOptPr);
            }
            if ((parametriToAdd & ParametriMosaicoBit.ElementCapCodDesc) == ParametriMosaicoBit.ElementCapCodDesc)
            {
                ExternalDefinitionCreationOptions extOptPr = new ExternalDefinitionCreationOptions(CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCapCodDesc), SpecTypeId.String.Text);
                extOptPr.Visible = true;
                extOptPr.UserModifiable = true;
                groupC.Definitions.Create(extOptPr);
            }
            if ((parametriToAdd & ParametriMosaicoBit.ElementCapCodStampaDesc) == ParametriMosaicoBit.ElementCapCodStampaDesc)
            {
                ExternalDefinitionCreationOptions extOptPr = new ExternalDefinitionCreationOptions(CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCapCodStampaDesc), SpecTypeId.String.Text);
                extOptPr.Visible = true;
                extOptPr.UserModifiable = true;
                groupC.Definitions.Create(extOptPr);
            }
            if ((parametriToAdd & ParametriMosaicoBit.ElementCapCod) == ParametriMosaicoBit.ElementCapCod)
            {
                ExternalDefinitionCreationOptions extOptPr = new ExternalDefinitionCreationOptions(CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCapCod), SpecTypeId.String.Text);
                extOptPr.Visible = true;
                extOptPr.UserModifiable = true;
                groupC.Definitions.Create(extOptPr);
            }
            if ((parametriToAdd & ParametriMosaicoBit.FamilyCapCod) == ParametriMosaicoBit.FamilyCapCod)
            {
                ExternalDefinitionCreationOptions extOptPr = new ExternalDefinitionCreationOptions(CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.FamilyCapCod), SpecTypeId.String.Text);
                extOptPr.Visible = true;
                extOptPr.UserModifiable = true;
                groupC.Definitions.Create(extOptPr);
            }
            if ((parametriToAdd & ParametriMosaicoBit.ElementCapCodStampa) == ParametriMosaicoBit.ElementCapCodStampa)
            {
                ExternalDefinitionCreationOptions extOptPr = new ExternalDefinitionCreationOptions(CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCapCodStampa), SpecTypeId.String.Text);
                extOptPr.Visible = true;
                extOptPr.UserModifiable = true;
                groupC.Definitions.Create(extOptPr);
            }
            if ((parametriToAdd & ParametriMosaicoBit.FamilyCapCodStampa) == ParametriMosaicoBit.FamilyCapCodStampa)
            {
                ExternalDefinitionCreationOptions extOptPr = new ExternalDefinitionCreationOptions(CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.FamilyCapCodStampa), SpecTypeId.String.Text);
                extOptPr.Visible = true;
                extOptPr.UserModifiable = true;
                groupC.Definitions.Create(extOptPr);
            }
            // Puts back the shared parameter file that was set before this method ran.
            app.SharedParametersFilename = tmpSharedParamFile;
        }


        /// <summary>
        /// Walks the category map recursively and adds every category and subcategory whose
        /// AllowsBoundParameters is true to allCats.
        /// </summary>
        private static void GetAllowsBoundParametersCategories(CategoryNameMap categories, CategorySet allCats)
        {
            //Loop through category map
            foreach (Category cat in categories)
            {
                if (cat.AllowsBoundParameters)
                {
                    allCats.Insert(cat);
                }
                if (!cat.SubCategories.IsEmpty)
                {
                    GetAllowsBoundParametersCategories(cat.SubCategories, allCats);
                }
            }
        }


        /// <summary>
        /// Binds a new parameter to the document unless a binding with the same name already
        /// exists. The definition is created in a temporary shared parameter file and then bound to
        /// cats as an instance or type parameter. The caller must have a transaction open on doc.
        /// </summary>
        public void RawCreateProjectParameter(
            string name,
            ForgeTypeId type,
            bool visible,
            CategorySet cats,
            ForgeTypeId group,
            bool inst,              //(not a) type parameter
            bool userModifiable,
            String description,
            Document doc = null)    //null: the active document
        {
            // A null doc means the active document.
            doc = doc ?? CSGlobals.ActiveDocument;
            ControlledApplication app = CSGlobals.UIControlledApp.ControlledApplication;
            // Counts the bindings whose definition name matches exactly, with a case-sensitive
            // comparison.
            Func<String, int> funcCheckDefined = (String defName) =>
            {
                DefinitionBindingMapIterator defIt = doc.ParameterBindings.ForwardIterator();
                int nParamDefinedCount = 0;
                while (defIt.MoveNext())
                {
                    if (defIt.Key.Name.Equals(defName))
                        nParamDefinedCount++;
                }
                return nParamDefinedCount;
            };
            int nParamDefinedCount = funcCheckDefined(name);
            // An existing binding stops the creation. More than one binding with the name is also
            // reported to the user.
            if (nParamDefinedCount > 0)
            {
                if (nParamDefinedCount > 1)
                    MessageBox.Show(String.Format("Errore: \"{0}\" è definito più volte", name), "ReMo");
                return;
            }

            // The user's current shared parameter file is saved here so it can be restored.
            String tmpSharedParamFile = app.SharedParametersFilename;
            // GetTempFileName creates a file of its own. A separate ".txt" file holds the
            // definition, and both files are deleted afterwards.
            String tempName = Path.GetTempFileName();
            String tempFile = tempName + ".txt";
            using (File.Create(tempFile)) { }
            app.SharedParametersFilename = tempFile;
            ExternalDefinitionCreationOptions extOpt = new ExternalDefinitionCreationOptions(name, type);
            extOpt.Visible = visible;
            extOpt.UserModifiable = userModifiable;
            // Every parameter created here goes into the same fixed group name. The Definition is
            // kept and used after its file has been deleted.
            Definition def = app.OpenSharedParameterFile().Groups.Create("Fentetor Corp Group").Definitions.Create(extOpt) as ExternalDefinition;
            // The previous shared parameter file is restored before the temporary files are
            // removed.
            app.SharedParametersFilename = tmpSharedParamFile;
            File.Delete(tempFile);
            File.Delete(tempName);

            // A type binding is the default, replaced by an instance binding when inst is true.
            Autodesk.Revit.DB.Binding binding = app.Create.NewTypeBinding(cats);
            if (inst)
                binding = app.Create.NewInstanceBinding(cats);
            // Binds the definition to the categories in the given parameter group.
            doc.ParameterBindings.Insert(def, binding, group);
        }

        /// <summary>
        /// Removes the first binding whose definition matches both name and data type, and returns
        /// true only if one was removed. Like creation, it needs an open transaction on the
        /// document.
        /// </summary>
        public bool RawEraseProjectParameter(string name, ForgeTypeId type, Document doc = null)
        {
            BindingMap map = (doc ?? CSGlobals.ActiveDocument).ParameterBindings;
            DefinitionBindingMapIterator iterator = map.ForwardIterator();
            // Resets the iterator to the start before the search.
            iterator.Reset();
            Definition def= null;
            while (iterator.MoveNext())
            {
                if (iterator.Key != null)
                {
                    if ((iterator.Key.Name == name) && (type == iterator.Key.GetDataType()))
                    {
                        def = iterator.Key;
                        break;
                    }
                }
            }
            if (def != null)
            {
                map.Remove(def);
                return true;
            }
            return false;
        }
        /// <summary>
        /// When any queued id is still pending, all pending ids are updated in one "UpdateElements"
        /// transaction on the active document and marked done. When every entry is already done,
        /// the map is cleared. For example, one pass updates ids A and B; the next pass with
        /// nothing new clears the map.
        /// </summary>
        private void UpdateElements()
        {
            if (_elementsToUpdate.Any(item => item.Value))
            {
                Autodesk.Revit.DB.Transaction t = new Transaction(CSGlobals.ActiveDocument, "UpdateElements");
                t.Start();

                // Iterates over a snapshot of the keys, because the loop changes values in the
                // map.
                foreach (ElementId elemId in _elementsToUpdate.Keys.ToList())
                {
                    if (_elementsToUpdate[elemId])
                    {
                        CSCmdParametri.UpdateMosaicoProjectParametersValue(elemId, CSGlobals.ActiveDocument);
                        _elementsToUpdate[elemId] = false; // Aggiorna direttamente il valore senza usare update()
                    }
                }

                t.Commit();
            }
            else if (_elementsToUpdate.Any())
            {
                _elementsToUpdate.Clear();
            }
        }


        /// <summary>
        /// Replaces any earlier watcher with one on the temp folder. Only the file name of path is
        /// used as the filter, so its directory does not matter. Both handlers turn the watcher off
        /// at their first event, so it reports only once.
        /// </summary>
        public void InitFileWatcher(string path, string assigningDocumentTitle)
        {
            // The watcher of an earlier assignment is released before the new one starts.
            _fileSystemWatcher?.Dispose();
            // A fresh watcher is created for each assignment.
            _fileSystemWatcher = new FileSystemWatcher();
            _fileSystemWatcher.Path = Path.GetTempPath();
            // Watches for changes in access and write times and in file and directory names.
            _fileSystemWatcher.NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.DirectoryName;
            _fileSystemWatcher.Changed += new FileSystemEventHandler(OnFileWatchedChanged);
            _fileSystemWatcher.Deleted += new FileSystemEventHandler(OnFileWatchedDeleted);
            // Only the file whose name matches this filter raises events.
            _fileSystemWatcher.Filter = Path.GetFileName(path);
            // Clears any pending update from an earlier assignment and stores the document that a
            // later update must target.
            _updateDocumentPending = false;
            _assigningDocumentTitle = assigningDocumentTitle;
            // Watching starts only after the filter, handlers and state are all set.
            _fileSystemWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// A deleted file stops the watcher and clears the protected elements, but schedules no
        /// document update.
        /// </summary>
        internal void OnFileWatchedDeleted(object sender, FileSystemEventArgs e)
        {
            _fileSystemWatcher.EnableRaisingEvents = false;
            CSCmdAssocia.ClearProtectedElements();
        }

        /// <summary>
        /// The watcher raises this on a thread-pool thread, so the document itself is not touched
        /// here. The flag lets the idle handler do the update on Revit's thread.
        /// </summary>
        private void OnFileWatchedChanged(object sender, FileSystemEventArgs e)
        {
            _fileSystemWatcher.EnableRaisingEvents = false;
            CSCmdAssocia.ClearProtectedElements();
            _updateDocumentPending = true;
        }

        /// <summary>
        /// Registers an updater that fires on any change to, or deletion of, any element except
        /// curve elements; the true argument inverts the class filter.
        /// </summary>
        public void InitModificationUpdater()
        {
            CSModificationUpdater updater = new CSModificationUpdater(CSGlobals.UIControlledApp.ActiveAddInId);

            UpdaterRegistry.RegisterUpdater(updater);

            // Add the element filter for the updater registry
            ElementClassFilter nonCurveElementsFilter = new ElementClassFilter(typeof(CurveElement), true);

            // One trigger covers changes of any kind, and a second one covers element deletion.
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), nonCurveElementsFilter, Element.GetChangeTypeAny());
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), nonCurveElementsFilter, Element.GetChangeTypeElementDeletion());

        }

        /// <summary>
        /// Runs only when an update is pending and the active document's title equals the stored
        /// title. Otherwise the flag stays set until that document becomes active; for example,
        /// while another document is active, the update waits.
        /// </summary>
        private void UpdateDocument()
        {
            if (_updateDocumentPending && CSGlobals.ActiveDocument?.Title == _assigningDocumentTitle)
            {
                // The document is updated through its cache, and the cache is created first if it
                // does not exist yet.
                CSCmdAssocia.UpdateDocument(CSGlobals.RL._Cache.GetOrCreateCachedDoc(CSGlobals.ActiveDocument));
                _updateDocumentPending = false;
            }
        }

        /// <summary>
        /// Returns one entry for each parameter binding in the document. BoundToInstance is true
        /// for an instance binding, FromShared for an external definition, and BuiltInParam is
        /// filled only for an internal definition.
        /// </summary>
        public static List<RawProjectParameterInfo> RawGetProjectParametersInfo(Document doc)
        {
            List<RawProjectParameterInfo> rawProjectParameterInfoList = new List<RawProjectParameterInfo>();
            DefinitionBindingMapIterator iterator = doc.ParameterBindings.ForwardIterator();
            iterator.Reset();
            while (iterator.MoveNext())
            {
                // A binding that is not an ElementBinding becomes null here, and its entry is then
                // recorded as not bound to instances.
                Autodesk.Revit.DB.Binding b = iterator.Current as ElementBinding;

                InstanceBinding instBind = b as InstanceBinding;

                Definition def = iterator.Key;

                // Bindings with a null definition are left out of the list.
                if (def != null)
                {
                    bool fromShared = def is ExternalDefinition;
                    InternalDefinition internalDef = def as InternalDefinition;
                    BuiltInParameter builtInParam = BuiltInParameter.INVALID;
                    if (internalDef != null)
                        builtInParam = internalDef.BuiltInParameter;

                    RawProjectParameterInfo rawProjectParameterInfo = new RawProjectParameterInfo
                    {
                        Name = def.Name,
                        Group = def.GetGroupTypeId(), // newer revit version-newer method
                        BoundToInstance = (null != instBind),
                        FromShared = fromShared,
                        BuiltInParam = builtInParam
                    };
                    rawProjectParameterInfoList.Add(rawProjectParameterInfo);
                }
            }
            return rawProjectParameterInfoList;
        }
    };
}
