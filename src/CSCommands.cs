/*
 * Implements five Revit external commands that exchange data with an external server object stored
 * in CSGlobals.RL._ReviServer and share the static state in CSGlobals. CSCmdInit must run first:
 * it creates the server, registers the code-page provider and prepares the active document. The
 * other four commands report themselves available only after that, through
 * CSCmdInit.IsInitialized. CSCmdGeneraSic writes cached elements to a temporary Windows-1252 text
 * file and passes its path to the server. CSCmdImportQS has the server fill another file, reads it
 * back and writes values into element parameters. CSCmdMosaico launches an executable, and
 * CSCmdOpzioni rebuilds the caches after the options dialog.
 */
#pragma warning disable IDE0130

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using static ReviLink2k25n.CSCache;
#pragma warning restore IDE0130

namespace ReviLink2k25n
{
    /// <summary>
    ///   Genera file Sicurezza per Mosaico - Interfaccia per Revit external commands
    /// </summary>
    ///
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    internal class CSCmdGeneraSic : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// Set once per process when the class is first used; Path.GetTempFileName creates an empty
        /// file and returns its path. Every run of the command overwrites this same file.
        /// </summary>
        internal static string _strFileName = Path.GetTempFileName();
        #region IExternalCommand Members
        /// <summary>
        ///   Implementazione del metodo Execute
        /// </summary>
        /// 
        public Autodesk.Revit.UI.Result Execute(
          ExternalCommandData commandData,
          ref string message,
          ElementSet elements)
        {
            // Starts as Succeeded, so the command also succeeds when there is no active document
            // or nothing qualifies for export.
            Autodesk.Revit.UI.Result retCode = Autodesk.Revit.UI.Result.Succeeded;
            try
            {
                // Copies this command's application, document and selection into the shared
                // globals before any later code reads them.
                CSGlobals.UIRevitApp = commandData.Application;
                CSGlobals.RevitApp = CSGlobals.UIRevitApp.Application;
                CSGlobals.UIRevitDoc = commandData.Application.ActiveUIDocument;
                CSGlobals.RevitSel = CSGlobals.UIRevitDoc.Selection;

                // With no active document nothing is written, the server is not called and the
                // result stays Succeeded.
                if (CSGlobals.ActiveDocument != null)
                {
                    // The document cache supplies the element list; an empty cache skips the whole
                    // export.
                    CSDocCache docCache = CSGlobals.RL._Cache.GetOrCreateCachedDoc(CSGlobals.ActiveDocument);
                    if (docCache != null && docCache.Elementi.Count > 0) {
                        CSMosDocLivInfos dli = new CSMosDocLivInfos();
                        dli.LoadListaLivelli(CSGlobals.ActiveDocument);

                        CSMosDocFaseInfos dfi = new CSMosDocFaseInfos();
                        dfi.LoadListaFasi(CSGlobals.ActiveDocument);

                        // Code page 1252 resolves only after CSCmdInit has registered the
                        // code-pages provider; this command is available only after that.
                        Encoding fileEncoding = Encoding.GetEncoding(1252);

                        // append is false, so content from an earlier run is discarded.
                        using (System.IO.StreamWriter file = new System.IO.StreamWriter(_strFileName, false, fileEncoding))
                        {
                        // Stays true until the first qualifying element is written; it controls
                        // both the one-time header and whether the server is called.
                        bool bWriteFirst = true;

                        foreach (var elem in docCache.Elementi) {
                            // Only cached entries that are flagged HasSicurezza and _bIsMainModel
                            // are exported.
                            if (elem.Value != null && elem.Value.HasSicurezza && elem.Value._bIsMainModel ) {
                               try {
                                    // The cached UniqueId is looked up again in the live document;
                                    // an entry whose element no longer exists writes nothing.
                                    Element e = CSGlobals.ActiveDocument.GetElement(elem.Value._UniqueId);
                                    if (e!=null) {
                                         // The level and phase lists are written once, just before
                                         // the first element record, so a file with no elements
                                         // has no header.
                                         if (bWriteFirst) {
                                                bWriteFirst = false;
                                                dli.SerializeTo(file);
                                                dfi.SerializeTo(file);
                                            }

                                            // Each record is this "1" marker followed by a fixed
                                            // order of lines: UniqueId, name, family name,
                                            // categories, level, created phase, demolished phase,
                                            // element data, type UniqueId, type name, inherited
                                            // type data.
                                            file.WriteLine("1");  // indica un elemento
                                            file.WriteLine(e.UniqueId);
                                            string name = e.Name;
                                            // An empty name or the literal "???" is replaced, so
                                            // the reader never gets a blank name line.
                                            if (name.Length <= 0 || name.CompareTo("???") == 0) name = "Elemento senza nome";

                                            file.WriteLine(name);
                                                file.WriteLine(elem.Value._strNomeFamiglia ?? "");
                                                // Writes the element's category lines through the
                                                // cached original info; their count depends on
                                                // SerializeCategoriesTo.
                                                elem.Value._originalInfo.SerializeCategoriesTo(file);
                                            // Every branch below writes exactly one level line,
                                            // which keeps the record in step: the level's
                                            // UniqueId, the host's UniqueId, or an empty line.
                                            if (!e.LevelId.Equals(ElementId.InvalidElementId))  { // valore sempre esistente
                                                Element eLivello = e.Document.GetElement(e.LevelId);
                                                if (eLivello !=null && !string.IsNullOrEmpty(eLivello.UniqueId)) file.WriteLine(eLivello.UniqueId);
                                                else file.WriteLine("");
                                            }
                                            else {
                                                // With no level, a TEIFI family instance hosted on a
                                                // TEL element writes the host's UniqueId instead;
                                                // any other element writes an empty line.
                                                bool inserted = false;
                                                if (elem.Value._ElemTipo == CSGlobals.TipoElemento.TEIFI) {
                                                    FamilyInstance fi = (FamilyInstance) e;
                                                    if (fi.Host != null && CSGlobals.GetTipoElemento(fi.Host) == CSGlobals.TipoElemento.TEL) {
                                                        file.WriteLine(fi.Host.UniqueId);
                                                        inserted = true;
                                                    }
                                                }
                                                if (!inserted) file.WriteLine("");
                                            }

                                            // ElementId.ToString writes the numeric id. A missing
                                            // or invalid phase becomes an empty line, so the line
                                            // count per record does not change.
                                            if (e.CreatedPhaseId != ElementId.InvalidElementId && e.IsPhaseCreatedValid(e.CreatedPhaseId)) { // valore sempre esistente
                                                file.WriteLine(e.CreatedPhaseId.ToString());
                                            }
                                            else file.WriteLine("");

                                            if (e.DemolishedPhaseId != ElementId.InvalidElementId && e.IsPhaseDemolishedValid(e.DemolishedPhaseId)) { // valore sempre esistente
                                                file.WriteLine(e.DemolishedPhaseId.ToString());
                                            }
                                            else file.WriteLine("");

                                            // The element's own data goes on one line, as produced
                                            // by SicsToString.
                                            string strLine = elem.Value._InfosE.SicsToString();
                                                file.WriteLine(strLine);

                                            file.WriteLine(elem.Value._UniqueIdTipo);
                                                string strFamilyType = elem.Value._originalInfo.TypeName();
                                                file.WriteLine(strFamilyType);

                                            // The type's data is written only when the element is
                                            // flagged to inherit it; otherwise an empty line holds
                                            // its place.
                                            strLine = elem.Value._InfosE._bEreditaSic ? elem.Value._InfosT.SicsToString() : "";
                                                file.WriteLine(strLine);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // An element that throws is reported through Trace.Assert,
                                        // and the loop continues with the next cache entry.
                                        Trace.Assert(false, ex.Message);
                                    }
                                }
                            }

                            // Written after all records, so a reader can stop at the first "0"
                            // marker line.
                            file.WriteLine("0");    // indicatore di fine

                            file.Close();
                            // The server is called only when at least one element record was
                            // written.
                            if (!bWriteFirst) {

                                // Send our Message to ReviServerN
                                uint errCode = 0;

                                try {
                                    // The server reads the closed file at _strFileName and reports
                                    // its outcome through errCode.
                                    CSGlobals.RL._ReviServer.GeneraSic(_strFileName, ref errCode);
                                }
                                catch (Exception ex) {
                                    Trace.Assert(false, ex.Message);
                                    // A server failure ends the command as Failed, with its message.
                                    throw;
                                }

                                // Example: eGeneraOk gives Succeeded; eIsNotConnected gives Failed
                                // with the message; any other code, such as a user cancel, gives
                                // Cancelled.
                                switch (errCode) {
                                    case (UInt32)CSGlobals.EReturn.eGeneraOk:
                                        retCode = Autodesk.Revit.UI.Result.Succeeded;
                                        break;
                                    // eIsNotConnected means the licence is missing; every code except
                                    // these two is treated as a user cancel.
                                    case (UInt32)CSGlobals.EReturn.eIsNotConnected: // no seriale enabling and/or hardware protection
                                        message = "Questa operazione richiede seriale d'abilitazione e protezione hardware";
                                        retCode = Autodesk.Revit.UI.Result.Failed;
                                        break;
                                    default:
                                        retCode = Autodesk.Revit.UI.Result.Cancelled;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the export or a rethrown server failure becomes Failed, and
                // its text is returned to Revit.
                message = ex.Message;
                retCode = Autodesk.Revit.UI.Result.Failed;
            }
            // On success the model is regenerated and elements are auto-joined inside their own
            // transaction, because the command uses manual transaction mode.
            if (retCode== Autodesk.Revit.UI.Result.Succeeded && CSGlobals.ActiveDocument != null) {
                Transaction t = new Transaction(CSGlobals.ActiveDocument, "CSCmdGeneraSic");
                t.Start();
                CSGlobals.ActiveDocument.Regenerate();
                CSGlobals.ActiveDocument.AutoJoinElements();
                t.Commit();
            }

            return retCode;
        }
        #endregion
        /// <summary>
        /// Returns false until CSCmdInit has run and while no document is active.
        /// </summary>
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (!CSCmdInit.IsInitialized()) return false;
            return true;
        }
    }

    /// <summary>
    ///   Importa file Sicurezza da Mosaico - Interfaccia per Revit external commands
    /// </summary>
    ///
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    internal class CSCmdImportQS : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// A separate temporary path from the export's path; the server writes the import data
        /// here.
        /// </summary>
        internal static string _strFileName = Path.GetTempFileName();

        #region IExternalCommand Members
        /// <summary>
        ///   Implementation of the IExternalCommand.Execute method
        /// </summary>
        /// 
        public Autodesk.Revit.UI.Result Execute(
          ExternalCommandData commandData,
          ref string message,
          ElementSet elements)
        {
            // Stays Succeeded unless the server's code or an exception changes it.
            Autodesk.Revit.UI.Result retCode = Autodesk.Revit.UI.Result.Succeeded;

            // Declared outside the try block so the commit or rollback after the catch can reach
            // it.
            Transaction t = null;

            try
            {
                CSGlobals.UIRevitApp = commandData.Application;
                CSGlobals.RevitApp = CSGlobals.UIRevitApp.Application;
                CSGlobals.UIRevitDoc = commandData.Application.ActiveUIDocument;
                CSGlobals.RevitSel = CSGlobals.UIRevitDoc.Selection;

                CSDocCache docCache = CSGlobals.RL._Cache.GetOrCreateCachedDoc(CSGlobals.ActiveDocument);

                // With no active document nothing is imported and the command returns Succeeded.
                if (CSGlobals.ActiveDocument != null) {
                    // Prima riunisce i dati da ImportQS
                    uint errCode = 0;

                    try {
                        // The server writes the import data to _strFileName. Any return code other
                        // than eGeneraOk skips reading the file.
                        CSGlobals.RL._ReviServer.ImportQS(_strFileName, ref errCode);
                    }
                    catch (Exception ex) {
                        Trace.Assert(false, ex.Message);
                        // A server failure ends the command as Failed, with its message.
                        throw;
                    }

                    switch (errCode) {
                        case (UInt32)CSGlobals.EReturn.eGeneraOk:
                            break;
                        case (UInt32)CSGlobals.EReturn.eIsNotConnected: // no seriale enabling and/or hardware protection
                            message = "Questa operazione richiede seriale d'abilitazione e protezione hardware";

                            retCode = Autodesk.Revit.UI.Result.Failed;
                            break;
                        default:
                            // L'utente ha cancellato l'operazione
                            retCode = Autodesk.Revit.UI.Result.Cancelled;
                            break;
                    }

                    // The transaction is opened only when the server reported success, so a
                    // cancelled or unlicensed run changes nothing.
                    if (retCode == Autodesk.Revit.UI.Result.Succeeded) {
                        // apre una transazione perché sicuramente ci sono modifiche al database
                        t = new Transaction(CSGlobals.ActiveDocument, "CSCmdImportQS");
                        t.Start();

                        // Reads with the same code page used for the export file.
                        Encoding fileEncoding = Encoding.GetEncoding(1252);
                        using (System.IO.StreamReader file = new System.IO.StreamReader(_strFileName, fileEncoding))
                        {
                            // Set when any parameter value actually changes; it decides whether
                            // the document cache is dropped.
                            bool bAggiornato = false;
                            // Kept for the whole file, so a UniqueId met again in a later record
                            // is applied only once.
                            Dictionary<string, bool> dictFoundElemID = new Dictionary<string, bool>();
                            // Reads the file line by line; any line other than "1" is consumed as
                            // a single line and skipped, so the "0" marker and unknown lines are
                            // passed over.
                            while (!file.EndOfStream) {

                                // legge tipo di elemento
                                string strTipoElemento = file.ReadLine();
                                // An element record is the "1" marker followed by five lines:
                                // element type as an integer, UniqueId, name, family name and the
                                // value to store.
                                if (strTipoElemento == "1") { // si tratta di dati di un elemento

                                    string strTempTipoElemento = file.ReadLine();
                                    // converte in tipo
                                    CSGlobals.TipoElemento tipoElemento = CSGlobals.TipoElemento.TEUnknow;
                                    int tempTipoElemento = -1;
                                    // A type line that is not an integer leaves the type as
                                    // TEUnknow, which then has to match the live element's type.
                                    if (int.TryParse(strTempTipoElemento, out tempTipoElemento)) {
                                        tipoElemento = (CSGlobals.TipoElemento)tempTipoElemento;
                                    }

                                    // All five lines are read before any check, so a skipped
                                    // record still leaves the reader at the next marker.
                                    string elemID = file.ReadLine();
                                    string name = file.ReadLine();
                                    string strFamilyName = file.ReadLine();
                                    string infosE = file.ReadLine();

                                    // Records with an empty UniqueId, or with one already handled
                                    // earlier in the file, are skipped; only the first occurrence
                                    // is applied.
                                    if (!string.IsNullOrEmpty(elemID) && !dictFoundElemID.ContainsKey(elemID)) { // controllo di argomenti
                                        Element? e = null;

                                        // verifica se elemento già in memoria

                                        try {
                                             // A failed lookup is only asserted in debug builds; e
                                             // stays null and the name search below runs.
                                             e = CSGlobals.ActiveDocument.GetElement(elemID);
                                        }
                                        catch (Exception ex) {
                                            Debug.Assert(false, ex.Message);
                                        }

                                        // When the UniqueId is unknown or names an element of
                                        // another type, every element is scanned for one with the
                                        // same name, type and family name.
                                        if (e == null || CSGlobals.GetTipoElemento(e) != tipoElemento) {
                                            // è necessario analizzare ogni elemento per stabilire se quelli assegnati sono nelle categorie definite
                                            FilteredElementCollector fec = new FilteredElementCollector(CSGlobals.ActiveDocument);
                                            List<ElementId> col = new List<ElementId>();
                                            // The collector needs a filter before it can be read;
                                            // excluding a single id leaves every other element in
                                            // the result.
                                            col.Add(new ElementId(-999999999));
                                            ExclusionFilter exclusionFilter = new ExclusionFilter(col);

                                            IList<Element> docElements = fec.WherePasses(exclusionFilter).ToElements();
                                            // Lets the Windows message queue run before the
                                            // possibly long scan.
                                            System.Windows.Forms.Application.DoEvents();
                                            foreach (Element docElem in docElements)
                                            {
                                                // Skips null elements and elements that
                                                // CSGlobals.IsElementoAssociable rejects; the first
                                                // element that then matches all three values is
                                                // used.
                                                if (docElem==null || !CSGlobals.IsElementoAssociable(docElem)) continue;

                                                // verifica delle condizioni obbligatorie
                                                if (docElem.Name != name || CSGlobals.GetTipoElemento(docElem) != tipoElemento || strFamilyName != CSGlobals.GetFamilyName(docElem)) continue;

                                                e = docElem;
                                                break;
                                            }
                                        }

                                        // Only an element that exposes the parameter returned by
                                        // GetMosaicoParameters is updated.
                                        if (e != null && CSGlobals.GetMosaicoParameters(e, out var param, false)) {
                                            string strVal = param.AsString();
                                            string strNewVal = infosE;
                                            // A null or empty current value counts as "". Example:
                                            // current null and new "" means no write; current "A"
                                            // and new "B" sets "B" and marks the document as
                                            // updated.
                                            if ((!string.IsNullOrEmpty(strVal) ? strVal : "") != strNewVal) {
                                                param.Set(strNewVal);
                                                bAggiornato = true;
                                            }
                                        }

                                        // The id is recorded whether or not an element was found
                                        // or changed.
                                        dictFoundElemID.Add (elemID, true);
                                    }
                                }
                            }
                            file.Close();
                            // When any parameter changed, the cached document is discarded so the
                            // next read rebuilds it from the new values.
                            if (bAggiornato) {
                                CSGlobals.RL._Cache.RemoveCacheDoc(CSGlobals.ActiveDocument);
                            }
                            retCode = Autodesk.Revit.UI.Result.Succeeded;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                retCode = Autodesk.Revit.UI.Result.Failed;
            }

            // Regeneration and auto-join run while the import transaction is still open, before it
            // is committed below.
            if (retCode == Autodesk.Revit.UI.Result.Succeeded && CSGlobals.ActiveDocument != null) {
                CSGlobals.ActiveDocument.Regenerate();
                CSGlobals.ActiveDocument.AutoJoinElements();
            }

            // A failed import is undone, so no part of it stays in the model.
            if (t!= null && t.HasStarted())
            {
                if (retCode == Autodesk.Revit.UI.Result.Failed) t.RollBack(); else t.Commit();
            }

            return retCode;
        }
        #endregion

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories) {
            if (!CSCmdInit.IsInitialized()) return false;
            return true;
        }
   }

    /// <summary>
    ///   Inizializza RevitLink - Interfaccia per Revit external commands
    /// </summary>
    ///
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    internal class CSCmdInit : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// Static, so it covers the whole Revit session; no code in this class sets it back to
        /// false.
        /// </summary>
        private static Boolean _isInitialized = false;

        #region IExternalCommand Members
        /// <summary>
        ///   Implementation of the IExternalCommand.Execute method
        /// </summary>
        /// 
        public Autodesk.Revit.UI.Result Execute(
          ExternalCommandData commandData,
          ref string message,
          ElementSet elements)
        {
            // A marquee progress dialog is shown while the server object is created, then closed.
            using (ProgressDlg progressDlg = new ProgressDlg()) {
                progressDlg.lblStatus.Text = "Avvio Mosaico Server...";
                progressDlg.progCtrl.Style = ProgressBarStyle.Marquee;
                progressDlg.Show();
                Type objClassType;
                // Classe del server indicata nel .config dell'add-in (dove non c'è COM), altrimenti il CLSID.
                string strServerClass = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Reflection.Assembly.GetExecutingAssembly().Location).AppSettings.Settings["ReviServerNClass"]?.Value;

                // Ottiene il tipo COM dal CLSID.
                objClassType = String.IsNullOrEmpty(strServerClass) ? Marshal.GetTypeFromCLSID(new Guid("D03528EE-CBBA-4825-BA64-B764F05F2FCA")) : Type.GetType(strServerClass, true);

                // Creates the COM server from its fixed CLSID, or the configured class. If the class
                // is not registered, objClassType can be null and the exception is not caught here.
                CSGlobals.RL._ReviServer = (ReviServerN.Application)Activator.CreateInstance(objClassType);

                progressDlg.Close();
            }

            // The code-page provider is registered whether or not a document is open; export and
            // import both use code page 1252.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

            // With an open document, its cache is built, the custom parameters are added and the
            // cached formula parameters are checked.
            if (CSGlobals.ActiveDocument != null) {
                CSDocCache docCache = CSGlobals.RL._Cache.GetOrCreateCachedDoc(CSGlobals.ActiveDocument);
                CSGlobals.RL.AddCustomParameters(CSGlobals.ActiveDocument, ParametriMosaicoBit.TutteLeUdm);
                docCache.ValidateFormulasParameters();
            }
            // Set only after the server is created; if creation throws, the command stays
            // available and can be run again.
            _isInitialized = true;

            return Autodesk.Revit.UI.Result.Succeeded;
        }
        #endregion

        /// <summary>
        /// The command is offered only until it has run once.
        /// </summary>
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return !_isInitialized;
        }
        /// <summary>
        /// Also false when no document is active, which disables every command that depends on it.
        /// </summary>
        public static bool IsInitialized() {
            if (CSGlobals.ActiveDocument == null) return false;
            return _isInitialized;
        }
    }

    /// <summary>
    ///   Lancia Mosaico- Interfaccia per Revit external commands
    /// </summary>
    ///
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    internal class CSCmdMosaico : IExternalCommand, IExternalCommandAvailability
    {
        #region IExternalCommand Members
        /// <summary>
        ///   Implementation of the IExternalCommand.Execute method
        /// </summary>
        /// 
        public Autodesk.Revit.UI.Result Execute(
          ExternalCommandData commandData,
          ref string message,
          ElementSet elements)
        {
            CSGlobals.UIRevitDoc = commandData.Application.ActiveUIDocument;
            // The server executable's path is checked first because Mosaico.exe is looked for in
            // the same folder.
            if (!File.Exists(CSReviMessage.ReviServerNFullPath))
            {
                MessageBox.Show("ReviServerN.exe non trovato o processo già attivo");
                return Autodesk.Revit.UI.Result.Failed;

            }
            // Example: a server at C:\App\ReviServerN.exe gives C:\App\Mosaico.exe.
            string strPathMosaico = System.IO.Path.Combine(
                Path.GetDirectoryName(CSReviMessage.ReviServerNFullPath), "Mosaico.exe");
            if (!File.Exists(strPathMosaico))
            {
                MessageBox.Show(strPathMosaico + " non trovato");
                return Autodesk.Revit.UI.Result.Failed;


            }
            // Starts the program and returns at once without waiting for it to exit.
            Process.Start(strPathMosaico);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        #endregion
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (!CSCmdInit.IsInitialized()) return false;
            return true;
        }
    }

    /// <summary>
    ///   Lancia il dialogo delle opzioni- Interfaccia per Revit external commands
    /// </summary>
    ///
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    internal class CSCmdOpzioni : IExternalCommand, IExternalCommandAvailability
    {
        #region IExternalCommand Members
        /// <summary>
        ///   Implementation of the IExternalCommand.Execute method
        /// </summary>
        /// 
        public Autodesk.Revit.UI.Result Execute(
          ExternalCommandData commandData,
          ref string message,
          ElementSet elements)
        {
            try 
            { 
                CSGlobals.UIRevitApp = commandData.Application;
                CSGlobals.RevitApp = CSGlobals.UIRevitApp.Application;
                CSGlobals.UIRevitDoc = commandData.Application.ActiveUIDocument;
                CSGlobals.RevitSel = CSGlobals.UIRevitDoc.Selection;

                ConfigurationDlg dlg = new ConfigurationDlg();
                // Nothing changes when the dialog is cancelled; the command still returns
                // Succeeded.
                if (dlg.ShowDialog() == DialogResult.OK) {
                    CSCache.RefreshConfigParam (true);
                    CSGlobals.RL._Cache.ClearAllDocumentsCache();

                    // After the caches are cleared, one is rebuilt for every open document, not
                    // just the active one.
                    foreach (Document doc in CSGlobals.RevitApp.Documents)
                    {
                        CSGlobals.RL._Cache.GetOrCreateCachedDoc(doc);
                    }
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return Autodesk.Revit.UI.Result.Failed;
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        #endregion
        /// <summary>
        /// Available only after CSCmdInit has run and while a document is active.
        /// </summary>
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (!CSCmdInit.IsInitialized()) return false;
            return true;
        }
    }

}
