/*
 * Exports the cached main-model elements that carry articoli to a temp file, sends it through
 * GeneraCmpCnt, and applies the article remapping the server returns. The file holds the level and
 * phase lists, one record per element, a "0", the worksets gathered from those records, the text
 * parameter list, the project path and a closing "0". On eGeneraOk or eConfigMosaico the same file
 * is read back in three parts: a table mapping old article triples to new ones, element sections
 * whose cached lists are remapped and written to their parameters in one transaction, and two
 * trailing lines. If any parameter was written, the document's cache is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// External command with a manually managed transaction; unlike the capitolato and manutenzione
    /// commands, it returns without a separate refresh transaction.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class CSCmdGeneraCmpCnt : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// Replacement article triple read from the server's answer, stored under the key of the
        /// old triple.
        /// </summary>
        private class CSChangedArtInfo
        {
            public byte _nNewTipoDb;
            public Int32 _nNewIdArticolo;
            public Int32 _nNewIdTipologia;

            /// <summary>
            /// Argument order is TipoDb, tipologia, articolo, while the answer gives the new
            /// articolo before the new tipologia; the caller must pass nNewTipologia before
            /// nNewArticolo.
            /// </summary>
            public CSChangedArtInfo(byte nTipoDb, Int32 nIdTipologia, Int32 nIdArticolo)
            {
                _nNewTipoDb = nTipoDb;
                _nNewIdTipologia = nIdTipologia;
                _nNewIdArticolo = nIdArticolo;
            }
        }

        /// <summary>
        /// Temporary file created once per class when the type is initialised; each run truncates
        /// it, passes its path to the server and reads the answer from it.
        /// </summary>
        internal static String _strFileName = Path.GetTempFileName();

        /// <summary>
        /// Returns Succeeded without calling the server when there is no active document, no cached
        /// element or nothing exported. Returns Failed when the user declines to continue with an
        /// unsaved project.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Result eRes = Result.Succeeded;
            // Kept outside the try so the catch can roll back the transaction started for the
            // apply step.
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
                    CSCache.CSDocCache docCache = CSGlobals.RL._Cache.GetOrCreateCachedDoc(CSGlobals.ActiveDocument);
                    if (docCache != null && docCache.Elementi.Count > 0)
                    {
                        // Levels, phases, worksets and text parameters are collected before the
                        // loop. Levels and phases are written in front of the first record;
                        // worksets and parameters are written after the last.
                        CSMosDocLivInfos levels = new CSMosDocLivInfos();
                        levels.LoadListaLivelli(CSGlobals.ActiveDocument);

                        CSMosDocFaseInfos phases = new CSMosDocFaseInfos();
                        phases.LoadListaFasi(CSGlobals.ActiveDocument);

                        CSMosDocWorksetInfos worksets = new CSMosDocWorksetInfos(CSGlobals.ActiveDocument);

                        CSMosDocParInfos parametri = new CSMosDocParInfos();
                        parametri.LoadListaParametriText(CSGlobals.ActiveDocument);

                        Encoding enc = Encoding.GetEncoding(1252); //uso il charset ANSI latino occidentale e non quello impostabile nel registro di Windows

                        using (StreamWriter outputFile = new StreamWriter(_strFileName, false, enc))
                        {
                            // Starts true, meaning the level and phase lists are still unwritten;
                            // the first exported element clears it. After the loop, false means at
                            // least one record was written and the server must be called.
                            Boolean bFoundValidItem = true;
                            
                            foreach (KeyValuePair<String, CSCache.CSElemCache> sel in docCache.Elementi)
                            {
                                // Only non-null entries flagged HasArticoli and marked
                                // _bIsMainModel are exported.
                                if (sel.Value != null && sel.Value.HasArticoli && sel.Value._bIsMainModel) {
                                    try {
                                        Element e = CSGlobals.ActiveDocument.GetElement(sel.Value._UniqueId);
                                        if (e != null)
                                        {
                                            // A Part that itself has associated parts is skipped
                                            // before anything is written, so it neither triggers
                                            // the level and phase lists nor appears in the file.
                                            if (e is Part && PartUtils.HasAssociatedParts(CSGlobals.ActiveDocument, e.Id))
                                            {
                                                continue; //non esportiamo Parts che sono state ulteriormente innestate
                                            }

                                            // The level and phase lists are written once, just
                                            // before the first record, so a run that exports
                                            // nothing writes neither.
                                            if (bFoundValidItem)
                                            {
                                                bFoundValidItem = false;

                                                levels.SerializeTo(outputFile);
                                                phases.SerializeTo(outputFile);
                                            }

                                            // Each record starts with the marker 1, followed by
                                            // lines in a fixed order: UniqueId, element id,
                                            // comment, family name, categories, level key, created
                                            // phase, demolished phase, workset, parameters, two
                                            // TRUE/FALSE flags, instance articles, type UniqueId,
                                            // type name and type articles. Every field writes a
                                            // line even when empty, so the layout stays aligned.
                                            outputFile.WriteLine("1");

                                            //
                                            //nelle sezioni ripetute si usa già il GUID, non viene usato come anchor
                                            //
                                            outputFile.WriteLine(e.UniqueId);

                                            //
                                            //Id Elemento            
                                            //
                                            //nel caso delle roomtags abbiamo bisogno di andare in cerca dello Id dell camera di riferimento, temporaneamente viene inserito a tutti gli effetti l'ID dell'elemento stesso.
                                            //nel caso di Parts, viene utilizzato l'id dell'elemento stesso.
                                            //
                                            //nei casi normali, invece, viene utilizzato l'ID dell'elemento stesso, sia come anchor ed elemento logico, sia come id per l'elemento fisico
                                            //
                                            String strAnchorElementId = e.Id.ToString();
                                            outputFile.WriteLine(strAnchorElementId);

                                            //
                                            //comment parameter
                                            //
                                            String strComment = "";
                                            // strComment starts empty, so a line is written even
                                            // if the call puts nothing into it.
                                            CSGlobals.GetElemParameterAsString(e, CSCache.PCommentoElem, ref strComment);

                                            outputFile.WriteLine(strComment);

                                            //
                                            //nome della famiglia
                                            //
                                            outputFile.WriteLine(sel.Value._strNomeFamiglia ?? ""); //se nullo scriviamo stringa vuota

                                            // The category lines come from the cached original
                                            // info; how many there are is decided by
                                            // SerializeCategoriesTo.
                                            sel.Value._originalInfo.SerializeCategoriesTo(outputFile);

                                            // Exactly one level line follows: the level's
                                            // UniqueId, the host's UniqueId, or an empty line.
                                            Boolean bLevelInfoFound = false;

                                            // A valid LevelId whose level is missing or has no
                                            // UniqueId falls through to the empty line; the host
                                            // lookup is tried only when LevelId is invalid.
                                            if (!e.LevelId.Equals(ElementId.InvalidElementId))
                                            {
                                                Element elLevel = e.Document.GetElement(e.LevelId);

                                                if (elLevel != null)
                                                {
                                                    String strLevelUID = elLevel.UniqueId;

                                                    if (!String.IsNullOrEmpty(strLevelUID))
                                                    {
                                                        //
                                                        //Level: metto la chiave
                                                        //
                                                        outputFile.WriteLine(strLevelUID);

                                                        bLevelInfoFound = true;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // The cast relies on the TEIFI classification. A
                                                // TEIFI element whose host is null or not classed
                                                // TEL gets the empty line.
                                                if (sel.Value._ElemTipo == CSGlobals.TipoElemento.TEIFI)
                                                {
                                                    FamilyInstance fi = (FamilyInstance)e;
                                                    if (fi.Host != null && CSGlobals.GetTipoElemento(fi.Host) == CSGlobals.TipoElemento.TEL)
                                                    {
                                                        //il fi è sulla muratura: acquisiamo lo stesso del muro; in questo modo per Mosaico non ci sarà modo di distinguere se un FI è freestanding o no: in compenso gli verrà assegnato lo stesso Level del muro host (con eventualmente una quota differente espressa da LevelOffset) per avere le stesse informazioni di localizzazione
                                                        outputFile.WriteLine(fi.Host.UniqueId);

                                                        bLevelInfoFound = true;
                                                    }
                                                }
                                            }

                                            if (!bLevelInfoFound)
                                            {
                                                outputFile.WriteLine("");
                                            }

                                            //
                                            //Phases
                                            //                     
                                            if (e.CreatedPhaseId != ElementId.InvalidElementId && e.IsPhaseCreatedValid(e.CreatedPhaseId))
                                            {
                                                // The created phase id is written only when it is
                                                // set and valid for the element; otherwise an empty
                                                // line takes its place. The demolished phase below
                                                // follows the same rule.
                                                outputFile.WriteLine(e.CreatedPhaseId.ToString());
                                            }
                                            else
                                            {
                                                outputFile.WriteLine("");
                                            }

                                            if (e.DemolishedPhaseId != ElementId.InvalidElementId && e.IsPhaseDemolishedValid(e.DemolishedPhaseId))
                                            {
                                                outputFile.WriteLine(e.DemolishedPhaseId.ToString());
                                            }
                                            else
                                            {
                                                outputFile.WriteLine("");
                                            }

                                            //
                                            //Worksets
                                            //
                                            if (e.WorksetId != WorksetId.InvalidWorksetId)
                                            {
                                                // The workset id goes into the record and is also
                                                // added to the workset list, which is written after
                                                // all records.
                                                outputFile.WriteLine(e.WorksetId.ToString());

                                                worksets.AddWorkset(e.WorksetId);
                                            }
                                            else
                                            {
                                                outputFile.WriteLine("");
                                            }

                                            // Each element's parameter values are loaded against
                                            // the shared document parameter list, which is written
                                            // once after the records.
                                            CSMosElmParInfos infosPars = new CSMosElmParInfos();
                                            infosPars.LoadListaParametri(e, parametri);

                                            //
                                            //Elem Parameters
                                            //
                                            infosPars.SerializeTo(outputFile);

                                            //
                                            //HasAssociatedParts
                                            //
                                            if (PartUtils.HasAssociatedParts(CSGlobals.ActiveDocument, e.Id))
                                            {
                                                // An element that reaches this line with associated
                                                // parts cannot be a Part, because such Parts were
                                                // skipped above, so both flags are never TRUE
                                                // together.
                                                outputFile.WriteLine("TRUE");
                                            }
                                            else
                                            {
                                                outputFile.WriteLine("FALSE");
                                            }

                                            //
                                            //element is a part?
                                            //
                                            if (e is Part)
                                            {
                                                outputFile.WriteLine("TRUE");
                                            }
                                            else
                                            {
                                                outputFile.WriteLine("FALSE");
                                            }

                                            //
                                            //Articoli
                                            //
                                            String strFormule = sel.Value._InfosE.ArtsToString();
                                            CSGlobals.ProcessArtsFormule(ref strFormule, sel.Value.ParametriMosaico);
                                            outputFile.WriteLine(strFormule);

                                            // Written as cached; a null type id writes an empty
                                            // line.
                                            outputFile.WriteLine(sel.Value._UniqueIdTipo);

                                            //
                                            //nome del tipo dell'elemento
                                            //
                                            String strTypeName = sel.Value._originalInfo.TypeName();
                                            // The type name comes from the cached original info,
                                            // not from the model element.
                                            outputFile.WriteLine(strTypeName);

                                            //
                                            //Gestione e manutenzione
                                            //
                                            strFormule = sel.Value._InfosE._bEreditaArt ? sel.Value._InfosT.ArtsToString() : ""; //usiamo le impostazioni della tipologia solo se sull'elemento è selezionato "eredita da tipo"
                                            // Type articles are exported only when _bEreditaArt is
                                            // set. Otherwise the empty string still goes through
                                            // ProcessArtsFormule and an empty line keeps the
                                            // layout.
                                            CSGlobals.ProcessArtsFormule(ref strFormule, sel.Value.ParametriMosaico);
                                            outputFile.WriteLine(strFormule);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Per-element errors are reported to the trace listeners
                                        // and the loop moves on to the next element.
                                        Trace.Assert(false, ex.Message);
                                    }
                                }
                            }

                            // Closes the element records. Worksets come after it because they are
                            // gathered while the records are written.
                            outputFile.WriteLine("0");

                            worksets.SerializeTo(outputFile);

                            // Written last among the lists, after every exported element has
                            // loaded its values against it.
                            parametri.SerializeTo(outputFile);

                            //info progetto (path su disco per primo file e per eventuali file collegati)
                            if (!CSGlobals.ActiveDocument.PathName.Any())
                            {
                                // PathName is empty for a project that has never been saved.
                                // Answering No closes the file and returns Failed at once, without
                                // calling the server and without setting a message.
                                if (MessageBox.Show("Il progetto non è stato ancora salvato. Continuare la generazione?", "Generazione", MessageBoxButtons.YesNo) == DialogResult.No)
                                {
                                    outputFile.Close();
                                    eRes = Result.Failed;
                                    return eRes;
                                }
                            }
                            // After a Yes, an unsaved project writes an empty line here.
                            outputFile.WriteLine(CSGlobals.ActiveDocument.PathName);

                            //
                            //per ora solo fine info progetto
                            //
                            outputFile.WriteLine("0");

                            // Closed before the server call so the whole file is on disk.
                            outputFile.Close();

                            // True here only when at least one record was written; otherwise the
                            // file holds only the trailing sections and is not sent.
                            if (!bFoundValidItem)
                            {
                                UInt32 result = 0;
                                try
                                {
                                    //chiameremo il server dicendogli di processare il file appena scritto
                                    CSGlobals.RL._ReviServer.GeneraCmpCnt(_strFileName, ref result);
                                }
                                catch (Exception ex)
                                {
                                    // trans is still null at this point, so the outer catch rolls
                                    // nothing back.
                                    Trace.Assert(false, ex.Message);
                                    // A server failure ends the command as Failed, with its message.
                                    throw;
                                }

                                // Codes not named below cancel the command.
                                switch (result)
                                {
                                    case (UInt32)CSGlobals.EReturn.eIsOffline:
                                    case (UInt32)CSGlobals.EReturn.eGeneraMosaico:
                                    default:
                                        eRes = Result.Cancelled;
                                        break;

                                    // eConfigMosaico takes the same apply path as eGeneraOk; it
                                    // differs only in the archive request at the end.
                                    case (UInt32)CSGlobals.EReturn.eGeneraOk:
                                    case (UInt32)CSGlobals.EReturn.eConfigMosaico:
                                        //finito
                                        trans = new Transaction(CSGlobals.ActiveDocument, "CSCmdGeneraCmpCnt");
                                        // All parameter writes, the cache removal and the
                                        // regeneration happen in this one transaction.
                                        trans.Start();

                                        ProgressDlg dlg = new ProgressDlg();
                                        dlg.lblStatus.Text = "Riassegnazione articoli agli elementi del disegno...";
                                        dlg.progCtrl.Style = ProgressBarStyle.Marquee;

                                        //
                                        //aggiorniamo eventualmente il valore dell'apparecchio del mosaico appena generato
                                        //
                                        using (StreamReader inputFile = new StreamReader(_strFileName, enc))
                                        {
                                            //riapriamo il file
                                            Dictionary<String, CSChangedArtInfo> mapArtProcessati = new Dictionary<string, CSChangedArtInfo>();

                                            // The first section holds seven-line records: the
                                            // marker 1, the old TipoDb, tipologia and articolo,
                                            // then the new TipoDb, articolo and tipologia. The
                                            // first line that is not 1 ends the section and is
                                            // consumed.
                                            while (!inputFile.EndOfStream)
                                            {
                                                String str = inputFile.ReadLine();
                                                if (str == "1")
                                                {
                                                    byte nTipoDb = (byte)CSGlobals.ParseStringToInt(inputFile.ReadLine());
                                                    Int32 nTipologia = CSGlobals.ParseStringToInt(inputFile.ReadLine());
                                                    Int32 nArticolo = CSGlobals.ParseStringToInt(inputFile.ReadLine());

                                                    byte nNewTipoDb = (byte)CSGlobals.ParseStringToInt(inputFile.ReadLine());
                                                    Int32 nNewArticolo = CSGlobals.ParseStringToInt(inputFile.ReadLine());
                                                    Int32 nNewTipologia = CSGlobals.ParseStringToInt(inputFile.ReadLine());

                                                    CSChangedArtInfo artInfo = new CSChangedArtInfo(nNewTipoDb, nNewTipologia, nNewArticolo);
                                                    // Old TipoDb 2, tipologia 15 and articolo 340 give
                                                    // the key "2-15-340".
                                                    String strKey = String.Format("{0}-{1}-{2}", nTipoDb, nTipologia, nArticolo);

                                                    // Add throws on a repeated key; that ends the
                                                    // command as Failed and rolls back the transaction.
                                                    mapArtProcessati.Add(strKey, artInfo);
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }

                                            Boolean bArticoliAggiornati = false; //dal momento che ora mettiamo tutto in un unico metodo abbiamo bisogno di tener traccia degli articoli & co effettivamente aggiornati

                                            // The second section holds records of the marker 1, an
                                            // element id used as the cache key, and one more line
                                            // that is read and ignored. It also ends at the first
                                            // other line.
                                            while (!inputFile.EndOfStream)
                                            {
                                                String str = inputFile.ReadLine();
                                                if (str == "1")
                                                {
                                                    String strIdElemento = inputFile.ReadLine();
                                                    inputFile.ReadLine();

                                                    if (!String.IsNullOrEmpty(strIdElemento))
                                                    {
                                                        // Ids not found in the cache are skipped without
                                                        // error.
                                                        CSCache.CSElemCache elemCache = docCache.GetCachedElem(strIdElemento);
                                                        if (elemCache != null)
                                                        {
                                                            //entrambe le sezioni (main element e type element)
                                                            for (int i = 0; i < 2; ++i)
                                                            {
                                                                // Tracked per pass, so the element's and the type's
                                                                // parameter are each rewritten only when one of
                                                                // their own articles was remapped.
                                                                Boolean bArticoliChanged = false;

                                                                // Pass 0 targets the element and pass 1 its type; an
                                                                // empty type id skips the write for that pass.
                                                                String strIdElementToChange = i == 0 ? elemCache._UniqueId : elemCache._UniqueIdTipo;

                                                                //cicliamo su tutta la lista degli articoli
                                                                foreach (CSMosElemInfo.CSMosArtInfo artInfo in (i == 0 ? elemCache._InfosE._ArtList : elemCache._InfosT._ArtList))
                                                                {
                                                                    // Built in the same order as the table key, so an
                                                                    // article stored as TipoDb 2, tipologia 15, articolo
                                                                    // 340 matches "2-15-340" and is changed in place in
                                                                    // the cached list.
                                                                    String key = String.Format("{0}-{1}-{2}", artInfo.nTipoDb, artInfo.nIdTipologia, artInfo.nIdArticolo);

                                                                    CSChangedArtInfo newInfo = null;
                                                                    if (mapArtProcessati.TryGetValue(key, out newInfo))
                                                                    {
                                                                        artInfo.nTipoDb = newInfo._nNewTipoDb;
                                                                        artInfo.nIdArticolo = newInfo._nNewIdArticolo;
                                                                        artInfo.nIdTipologia = newInfo._nNewIdTipologia;

                                                                        bArticoliChanged = true;
                                                                    }
                                                                }

                                                                //
                                                                //rewrite parameters stuff in model
                                                                //
                                                                if (bArticoliChanged && !String.IsNullOrEmpty(strIdElementToChange))
                                                                {
                                                                    Element eFromModel = CSGlobals.ActiveDocument.GetElement(strIdElementToChange);

                                                                    // The whole info object is written back as text, not
                                                                    // only the changed articles.
                                                                    String strInfo = i == 0 ? elemCache._InfosE.ToString() : elemCache._InfosT.ToString();

                                                                    Parameter paramMosaico;
                                                                    // Only an actual parameter write marks the run as
                                                                    // having updated articles; a section with no
                                                                    // parameter changes only the cache.
                                                                    if (CSGlobals.GetMosaicoParameters(eFromModel, out paramMosaico, i == 0))
                                                                    {
                                                                        paramMosaico.Set(strInfo);

                                                                        bArticoliAggiornati = true;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }

                                            // Both strings stay empty when the file ends before
                                            // them.
                                            String strFirstName = "", strSetName = "";

                                            if (!inputFile.EndOfStream)
                                            {
                                                strFirstName = inputFile.ReadLine();
                                            }

                                            if (!inputFile.EndOfStream)
                                            {
                                                strSetName = inputFile.ReadLine();
                                            }

                                            // Only eConfigMosaico passes the two strings on; on
                                            // eGeneraOk they are read and left unused.
                                            if (result == (UInt32)CSGlobals.EReturn.eConfigMosaico) //salva, come e seleziona, in questo caso
                                            {
                                                CSGlobals.RL.ReviMessage.OnOpenArchivioRequest(strFirstName, strSetName);
                                            }

                                            // Runs inside the transaction, before regeneration and
                                            // commit, and only when at least one parameter was
                                            // written.
                                            if (bArticoliAggiornati)
                                            {
                                                //siccome i parametri generati dal mosaico vanno a modificare i dati nella cache in modo non deterministico, svuotiamo la cache
                                                CSGlobals.RL._Cache.RemoveCacheDoc(CSGlobals.ActiveDocument);
                                            }

                                            inputFile.Close();
                                        }

                                        dlg.Close();

                                        // Regeneration and auto-join run before the commit, inside
                                        // the same transaction.
                                        CSGlobals.ActiveDocument.Regenerate();
                                        CSGlobals.ActiveDocument.AutoJoinElements();

                                        if (trans != null && trans.HasStarted())
                                        {
                                            trans.Commit();
                                        }

                                        eRes = Result.Succeeded;
                                        break;

                                    case (UInt32)CSGlobals.EReturn.eIsNotConnected: //utente non connesso
                                        // Not being connected fails the command; this message is
                                        // shown as its result.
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
                // Exceptions from the export, the server call or the apply step end here. The
                // rollback undoes the model changes, while entries already remapped in the cached
                // lists stay changed.
                message = ex.Message;
                eRes = Result.Failed;
                // A failure while applying the answer leaves nothing of it in the model.
                if (trans != null && trans.HasStarted()) trans.RollBack();
            }

            // No refresh transaction follows; the apply step has already regenerated inside its
            // own transaction.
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
