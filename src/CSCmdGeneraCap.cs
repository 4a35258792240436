/*
 * Sends the capitolato references held in the document cache to the server and, when it answers
 * eGeneraOk, replaces each reference with the pair the server returns. Execute walks the cached
 * main-model elements and writes each distinct type and GUID pair once to a temp file that ends
 * with "0". It calls GeneraCap with that path only when at least one pair was written. On success
 * it reads replacement pairs back from the same file, remaps the matching entries in the cached
 * instance and type lists, and writes the changed info into the element parameters inside one
 * transaction. Every successful run ends with a regeneration in a second transaction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using System.Diagnostics;

namespace ReviLink2k25n
{
    /// <summary>
    /// External command with a manually managed transaction; each run first stores the current UI
    /// application, application, UI document and selection in the static CSGlobals fields, and
    /// everything after reads the document from there.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class CSCmdGeneraCap : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// One temporary file per class, created by Path.GetTempFileName when the type is
        /// initialised and reused by every run. Each run truncates it, and its path is the only
        /// thing handed to the server and the place the answer is read from.
        /// </summary>
        internal static String _strFileName = Path.GetTempFileName();

        /// <summary>
        /// Returns Succeeded also when the cache is empty or no pair was found; the server is then
        /// not called, but the closing regeneration still runs. With no active document it returns
        /// Succeeded and does nothing.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Result eRes = Result.Succeeded;
            // Declared outside the try so the catch can roll back a transaction started while
            // applying the server's answer; it stays null on every path that does not reach
            // eGeneraOk.
            Transaction trans = null;

            try
            {
                //recupero l'applicazione
                CSGlobals.UIRevitApp = commandData.Application;
                CSGlobals.RevitApp = CSGlobals.UIRevitApp.Application;

                CSGlobals.UIRevitDoc = commandData.Application.ActiveUIDocument;
                CSGlobals.RevitSel = CSGlobals.UIRevitDoc.Selection;

                if (CSGlobals.ActiveDocument != null)
                {
                    // A null cache or one with no elements skips the export and leaves eRes at
                    // Succeeded.
                    CSCache.CSDocCache docCache = CSGlobals.RL._Cache.GetOrCreateCachedDoc(CSGlobals.ActiveDocument);

                    if (docCache != null && docCache.Elementi.Count > 0)
                    {
                        Encoding enc = Encoding.GetEncoding(1252); //uso il charset ANSI latino occidentale e non quello impostabile nel registro di Windows

                        using (StreamWriter outputFile = new StreamWriter(_strFileName, false, enc))
                        {
                            Boolean bFoundValidItem = false;

                            // Keys already written, so a pair shared by several elements, or
                            // present in both the instance and the type list, appears in the file
                            // only once; two elements listing the same type and GUID produce a
                            // single record.
                            Dictionary<String, bool> usedCaps = new Dictionary<string, bool>();
                            // UniqueIds of the elements that had at least one entry in a scanned
                            // list; only these are revisited when the answer is applied.
                            HashSet<String> usedElements = new HashSet<string>();

                            foreach (KeyValuePair<String, CSCache.CSElemCache> sel in docCache.Elementi)
                            {
                                // Only entries that are non-null, flagged HasCapitolati and marked
                                // _bIsMainModel are exported; anything else in the cache is
                                // ignored.
                                if (sel.Value != null && sel.Value.HasCapitolati && sel.Value._bIsMainModel) {
                                    // Errors are caught per element, so one element that fails
                                    // does not stop the export of the others.
                                    try
                                    {
                                        Element e = CSGlobals.ActiveDocument.GetElement(sel.Value._UniqueId);
                                        if (e != null)
                                        {
                                            // Pass 0 reads the instance list; pass 1 reads the
                                            // type list, but only when the instance info has
                                            // _bEreditaCap set.
                                            for (int i = 0; i < 2; ++i)
                                            {
                                                if (i == 0 || (i == 1 && sel.Value._InfosE._bEreditaCap))
                                                {
                                                    List<CSMosElemInfo.CSMosCapInfo> listCaps = i == 0 ? sel.Value._InfosE._CapList : sel.Value._InfosT._CapList;

                                                    foreach (CSMosElemInfo.CSMosCapInfo info in listCaps)
                                                    {
                                                        // Added inside the entry loop: an element whose
                                                        // scanned lists are empty is never revisited, while
                                                        // one whose entries all lack a GUID still is.
                                                        usedElements.Add(e.UniqueId);

                                                        // Entries without a GUID are neither written nor
                                                        // counted as found.
                                                        if (!String.IsNullOrEmpty(info.strGuidCap))
                                                        {
                                                            String key = String.Format("{0}-{1}", info.nTipoDb, info.strGuidCap);
                                                            if (!usedCaps.ContainsKey(key))
                                                            {                                                           
                                                                // Each record is three lines: the marker 1, the type
                                                                // as an integer and the GUID. Readers of this file
                                                                // stop at the first line that is not 1.
                                                                outputFile.WriteLine("1");
                                                                outputFile.WriteLine((int)info.nTipoDb);
                                                                outputFile.WriteLine(info.strGuidCap);

                                                                usedCaps.Add(key, true);

                                                                bFoundValidItem = true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch(Exception ex)
                                    {
                                        // Trace.Assert with false reports the message to the trace
                                        // listeners, and the loop then continues with the next
                                        // element.
                                        Trace.Assert(false, ex.Message);
                                    }

                                }
                            }                      

                            // Terminating marker, written even when no record precedes it.
                            outputFile.WriteLine("0");

                            // Closed before the server call so everything written is flushed to
                            // disk.
                            outputFile.Close();

                            // With no record written the server is not called and eRes stays
                            // Succeeded.
                            if (bFoundValidItem)
                            {
                                UInt32 result = 0;
                                try
                                {
                                    //chiameremo il server dicendogli di processare il file appena scritto
                                    CSGlobals.RL._ReviServer.GeneraCap(_strFileName, ref result);
                                }
                                catch(Exception ex)
                                {
                                    // trans is still null at this point, so the outer catch has
                                    // nothing to roll back.
                                    Trace.Assert(false, ex.Message);
                                    // A server failure ends the command as Failed, with its message.
                                    throw;
                                }

                                // eGeneraOk applies the answer and eIsNotConnected fails with a
                                // message. eIsOffline, eGeneraMosaico and every other value cancel
                                // the command.
                                switch (result)
                                {
                                    case (UInt32)CSGlobals.EReturn.eIsOffline:
                                    case (UInt32)CSGlobals.EReturn.eGeneraMosaico:
                                    default:
                                        eRes = Result.Cancelled;
                                        break;

                                    case (UInt32)CSGlobals.EReturn.eGeneraOk:

                                        //
                                        //rigeneriamo gl'elementi
                                        //
                                        trans = new Transaction(CSGlobals.ActiveDocument, "CSCmdGeneraCap");
                                        // All parameter writes and the regeneration below happen
                                        // in this one transaction, so the outer catch can undo
                                        // them together.
                                        trans.Start();

                                        ProgressDlg dlg = new ProgressDlg();
                                        dlg.lblStatus.Text = "Riassegnazione articoli di capitolato agli elementi del disegno...";
                                        dlg.progCtrl.Style = ProgressBarStyle.Marquee;

                                        // Maps the key of an old pair, built the same way as when
                                        // writing, to the replacement pair read from the answer.
                                        Dictionary<String, CSMosElemInfo.CSMosCapInfo> mapCapProcessati = new Dictionary<string, CSMosElemInfo.CSMosCapInfo>();

                                        // Reads from the same path with the same encoding. The
                                        // loop expects five-line records: the marker 1, the old
                                        // type and GUID, then the new type and GUID. It stops at
                                        // the first line that is not 1.
                                        using (StreamReader inputFile = new StreamReader(_strFileName, enc))
                                        {
                                            //riapriamo il file
                                            while (!inputFile.EndOfStream)
                                            {
                                                String str = inputFile.ReadLine();
                                                if (str == "1")
                                                {
                                                    byte nType = (byte)CSGlobals.ParseStringToInt(inputFile.ReadLine());
                                                    String strGuid = inputFile.ReadLine();

                                                    CSMosElemInfo.CSMosCapInfo newCap = new CSMosElemInfo.CSMosCapInfo((byte)CSGlobals.ParseStringToInt(inputFile.ReadLine()),
                                                                                                                        inputFile.ReadLine());

                                                    String strKey = String.Format("{0}-{1}", nType, strGuid);

                                                    // Add throws on a repeated key; that ends the
                                                    // command as Failed and rolls back the transaction.
                                                    mapCapProcessati.Add(strKey, newCap);
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }

                                            //cicliamo sugli elementi che hanno generato capitolato, cercando gli elementi nella cache
                                            foreach (String strIdElemento in usedElements)
                                            {
                                                if (!String.IsNullOrEmpty(strIdElemento))
                                                {
                                                    // An id that is no longer in the cache is skipped
                                                    // without error.
                                                    CSCache.CSElemCache elemCache = docCache.GetCachedElem(strIdElemento);
                                                    if (elemCache != null)
                                                    {
                                                        //entrambe le sezioni (main element e type element)
                                                        for (int i = 0; i < 2; ++i)
                                                        {
                                                            // Tracked per pass, so the instance and the type
                                                            // parameter are each rewritten only when one of
                                                            // their own entries was remapped.
                                                            Boolean bCapitoloChanged = false;

                                                            // Pass 0 targets the element itself and pass 1 its
                                                            // type; an empty type id skips the write for that
                                                            // pass.
                                                            String strIdElementToChange = i == 0 ? elemCache._UniqueId : elemCache._UniqueIdTipo;

                                                            //cicliamo su tutta la lista dei capitolati
                                                            foreach (CSMosElemInfo.CSMosCapInfo capInfo in (i == 0 ? elemCache._InfosE._CapList : elemCache._InfosT._CapList))
                                                            {
                                                                String key = String.Format("{0}-{1}", capInfo.nTipoDb, capInfo.strGuidCap);

                                                                CSMosElemInfo.CSMosCapInfo newInfo = null;
                                                                // Entries are changed in place in the cached lists,
                                                                // so the cache holds the new pairs before their text
                                                                // is written to the model. Unlike the export, both
                                                                // lists are remapped here whatever _bEreditaCap
                                                                // says.
                                                                if (mapCapProcessati.TryGetValue(key, out newInfo))
                                                                {
                                                                    capInfo.nTipoDb = newInfo.nTipoDb;
                                                                    capInfo.strGuidCap = newInfo.strGuidCap;

                                                                    bCapitoloChanged = true;
                                                                }
                                                            }

                                                            //
                                                            //rewrite parameters stuff in model
                                                            //
                                                            if (bCapitoloChanged && !String.IsNullOrEmpty(strIdElementToChange))
                                                            {
                                                                Element eFromModel = CSGlobals.ActiveDocument.GetElement(strIdElementToChange);

                                                                // The whole info object is written back as text, not
                                                                // only the entries that changed.
                                                                String strInfo = i == 0 ? elemCache._InfosE.ToString() : elemCache._InfosT.ToString();

                                                                Parameter paramMosaico;
                                                                // When GetMosaicoParameters reports no parameter,
                                                                // the cached lists keep the new pairs but the model
                                                                // is left unchanged for that section.
                                                                if (CSGlobals.GetMosaicoParameters(eFromModel, out paramMosaico, i == 0))
                                                                {
                                                                    paramMosaico.Set(strInfo);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            inputFile.Close();
                                        }
                                        
                                        dlg.Close();

                                        // Regeneration and auto-join run inside the transaction,
                                        // before it is committed.
                                        CSGlobals.ActiveDocument.Regenerate();
                                        CSGlobals.ActiveDocument.AutoJoinElements();

                                        if (trans != null && trans.HasStarted())
                                        {
                                            trans.Commit();
                                        }

                                        eRes = Result.Succeeded;
                                        break;

                                    case (UInt32)CSGlobals.EReturn.eIsNotConnected: //utente non connesso
                                        message = "Questa operazione richiede seriale d'abilitazione e protezione hardware";

                                        eRes = Result.Failed;
                                        break;
                                }
                            }                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception that reaches here, including one rethrown from the server call,
                // becomes the command's message and a Failed result.
                message = ex.Message;
                eRes = Result.Failed;
                // A failure while applying the answer leaves nothing of it in the model.
                if (trans != null && trans.HasStarted()) trans.RollBack();
            }

            //faccio questo solo se l'applicazione non è morta
            if (eRes == Result.Succeeded && CSGlobals.ActiveDocument != null)
            {
                //
                //refreshing del documento per cambiare il colore degl'elementi a seguito dell'aggiornamento dello stato
                //
                Transaction transRefresh = new Transaction(CSGlobals.ActiveDocument, "CSCmdGeneraCap");
                // Runs after a successful apply as well, so on eGeneraOk the document is
                // regenerated twice, in two separate transactions.
                transRefresh.Start();

                CSGlobals.ActiveDocument.Regenerate();
                CSGlobals.ActiveDocument.AutoJoinElements();
                
                transRefresh.Commit();
            }

            return eRes;
        }

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            // Availability depends only on CSCmdInit.IsInitialized; the application data and
            // selected categories are not consulted.
            if (!CSCmdInit.IsInitialized())
            {
                return false;
            }

            return true;
        }
    }
}
