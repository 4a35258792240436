/*
 * Collects the distinct manutenzione references of the cached main-model elements into a temp file
 * and asks the server, through GeneraMan, to process it. Each reference is written once as the
 * marker 1, its type as an integer and its GUID, and the list ends with "0". The instance list is
 * always scanned, and the type list only when _bEreditaMan is set. Nothing is read back: the
 * server's code only decides the result, and a successful run ends with a regeneration in its own
 * transaction.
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
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class CSCmdGeneraMan : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// Temporary file created once per class when the type is initialised, truncated by each
        /// run and passed to the server by path.
        /// </summary>
        internal static String _strFileName = Path.GetTempFileName();

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Starts as Succeeded, so an empty cache or a run with nothing to send still counts as
            // success and triggers the refresh below.
            Result eRes = Result.Succeeded;

            try
            {
                //recupero l'applicazione
                CSGlobals.UIRevitApp = commandData.Application;
                CSGlobals.RevitApp = CSGlobals.UIRevitApp.Application;

                CSGlobals.UIRevitDoc = commandData.Application.ActiveUIDocument;
                CSGlobals.RevitSel = CSGlobals.UIRevitDoc.Selection;

                if (CSGlobals.ActiveDocument != null)
                {
                    CSCache.CSDocCache docCache = CSGlobals.RL._Cache.GetOrCreateCachedDoc(CSGlobals.ActiveDocument);

                    if (docCache != null && docCache.Elementi.Count > 0)
                    {
                        Encoding enc = Encoding.GetEncoding(1252); //uso il charset ANSI latino occidentale e non quello impostabile nel registro di Windows

                        using (StreamWriter outputFile = new StreamWriter(_strFileName, false, enc))
                        {
                            Boolean bFoundValidItem = false;
                            // Keys already written; a type and GUID pair shared by several
                            // elements, or by the instance and type lists, is written once.
                            Dictionary<String, bool> usedMans = new Dictionary<string, bool>();

                            foreach (KeyValuePair<String, CSCache.CSElemCache> sel in docCache.Elementi)
                            {
                                // Only non-null entries flagged HasManutenzione and marked
                                // _bIsMainModel are exported.
                                if (sel.Value != null && sel.Value.HasManutenzione && sel.Value._bIsMainModel)
                                {
                                    // Errors are caught per element so the others are still
                                    // exported.
                                    try
                                    {
                                        Element e = CSGlobals.ActiveDocument.GetElement(sel.Value._UniqueId);
                                        if (e != null)
                                        {
                                            for (int i = 0; i < 2; ++i)
                                            {
                                                // Pass 0 reads the instance list; pass 1 reads the
                                                // type list only when _bEreditaMan is set on the
                                                // instance info.
                                                if (i == 0 || (i == 1 && sel.Value._InfosE._bEreditaMan))
                                                {
                                                    List<CSMosElemInfo.CSMosManInfo> listMans = i == 0 ? sel.Value._InfosE._ManList : sel.Value._InfosT._ManList;

                                                    foreach (CSMosElemInfo.CSMosManInfo info in listMans)
                                                    {
                                                        // Entries without a GUID are neither written nor
                                                        // counted as found.
                                                        if (!String.IsNullOrEmpty(info.strGuidMan))
                                                        {
                                                            String key = String.Format("{0}-{1}", info.nTipoDb, info.strGuidMan);
                                                            if (!usedMans.ContainsKey(key))
                                                            {
                                                                outputFile.WriteLine("1");
                                                                outputFile.WriteLine((int)info.nTipoDb);
                                                                outputFile.WriteLine(info.strGuidMan);

                                                                usedMans.Add(key, true);

                                                                bFoundValidItem = true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Reports the message to the trace listeners; the loop
                                        // then continues.
                                        Trace.Assert(false, ex.Message);
                                    }
                                }
                            }

                            // Terminating marker, written even when no record precedes it.
                            outputFile.WriteLine("0");

                            // Closed before the server call so the data is on disk.
                            outputFile.Close();

                            // With no record written the server is not called and the result stays
                            // Succeeded.
                            if (bFoundValidItem)
                            {
                                UInt32 result = 0;
                                try
                                {
                                    //chiameremo il server dicendogli di processare il file appena scritto
                                    CSGlobals.RL._ReviServer.GeneraMan(_strFileName, ref result);
                                }
                                catch(Exception ex)
                                {
                                    // The rethrown exception reaches the outer catch, which sets
                                    // the message and Failed.
                                    Trace.Assert(false, ex.Message);
                                    // A server failure ends the command as Failed, with its message.
                                    throw;
                                }

                                // Only eGeneraOk succeeds and eIsNotConnected fails with a
                                // message; every other value cancels.
                                switch (result)
                                {
                                    case (UInt32)CSGlobals.EReturn.eIsOffline:
                                    case (UInt32)CSGlobals.EReturn.eGeneraMosaico:
                                    default:
                                        eRes = Result.Cancelled;
                                        break;

                                    // Success only sets the result; no data from the server is
                                    // applied to the model.
                                    case (UInt32)CSGlobals.EReturn.eGeneraOk:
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
                // With Failed here, the refresh below is skipped.
                message = ex.Message;
                eRes = Result.Failed;
            }

            //faccio questo solo se l'applicazione non è completamente morta
            if (eRes == Result.Succeeded && CSGlobals.ActiveDocument != null)
            {
                //
                //refreshing del documento per cambiare il colore degl'elementi a seguito dell'aggiornamento dello stato
                //
                Transaction transRefresh = new Transaction(CSGlobals.ActiveDocument, "CSCmdGeneraMan");
                // Regenerates and auto-joins in a transaction of its own, committed right away.
                transRefresh.Start();

                CSGlobals.ActiveDocument.Regenerate();
                CSGlobals.ActiveDocument.AutoJoinElements();
                
                transRefresh.Commit();
            }

            return eRes;
        }

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            // Availability depends only on CSCmdInit.IsInitialized; the arguments are not
            // consulted.
            if (!CSCmdInit.IsInitialized())
            {
                return false;
            }

            return true;
        }
    }
}
