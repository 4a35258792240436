/*
 * Writes every cached element of the active document to a temporary text file in code page 1252,
 * one value per line, then hands the file to the ReviServer's ExportQS and turns its return code
 * into the command result. The file holds level data, phase data, a sequence of element records
 * each opened by 1, and a final 0. After a successful run the document is regenerated and
 * auto-joined inside a transaction. IsCommandAvailable applies the same non-empty cache test that
 * Execute uses before writing.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;

namespace ReviLink2k25n
{
  /// <summary>
  /// Comando Revit esportazione quantity surveyor
  /// </summary>
  [
    Transaction(TransactionMode.Manual),
    Regeneration(RegenerationOption.Manual)
  ]
  class CSCmdExportQS : IExternalCommand, IExternalCommandAvailability
  {
    /// <summary>
    /// The name is created once, when the class is first used, and every run reuses it. The
    /// StreamWriter below overwrites it each time.
    /// </summary>
    internal static string _strFileName = Path.GetTempFileName();

    /// <summary>
    /// Esecuzione comando
    /// </summary>
    /// <param name="commandData"></param>
    /// <param name="message"></param>
    /// <param name="elements"></param>
    /// <returns></returns>
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
      Result retRes = Result.Succeeded;
      try
      {
        CSGlobals.UIRevitApp = commandData.Application; // Inizializzo dati gestione applicazione UI
        CSGlobals.RevitApp   = CSGlobals.UIRevitApp.Application; // Inizializzo dati gestione applicazione corrente
        CSGlobals.UIRevitDoc = commandData.Application.ActiveUIDocument; // Inizializzo dati gestione documento UI corrente
        CSGlobals.RevitSel   = CSGlobals.UIRevitDoc.Selection; // Inizializzo dati gestione selezione

        // The cache lookup runs before the null test on ActiveDocument, so it receives whatever
        // ActiveDocument holds.
        CSCache.CSDocCache actualCachedDoc = CSGlobals.RL._Cache.GetOrCreateCachedDoc(CSGlobals.ActiveDocument);

        if(CSGlobals.ActiveDocument != null && actualCachedDoc != null && actualCachedDoc.Elementi.Count > 0)
        {
          var docLivInfos = new CSMosDocLivInfos();
          docLivInfos.LoadListaLivelli(CSGlobals.ActiveDocument);


          var docPhaseInfos = new CSMosDocFaseInfos();
          docPhaseInfos.LoadListaFasi(CSGlobals.ActiveDocument);

          Encoding encoding = Encoding.GetEncoding(1252);

          // Passing false for append truncates the output of any earlier run.
          using(var w = new StreamWriter(_strFileName,false,encoding))
          {
            // Levels and then phases come before the element records, so the reader must read them
            // in this order.
            docLivInfos.SerializeTo(w);
            docPhaseInfos.SerializeTo(w);

            // Cache entries with a null value, or whose element is no longer in the document, are
            // skipped. This flag records whether at least one record was actually written.
            bool bElemsExported = false;
            foreach(KeyValuePair<string,CSCache.CSElemCache> pairElemAct in actualCachedDoc.Elementi)
            {
              // The cache key is a UniqueId string. GetElement returns null when no element has
              // that id, and the record is then skipped.
              Element currElem = CSGlobals.ActiveDocument.GetElement(pairElemAct.Key);
              if((pairElemAct.Value != null) && (currElem != null))
              {
                bElemsExported = true;
                w.WriteLine(1); //1 Record

                w.WriteLine((int)CSGlobals.GetTipoElemento(currElem)); //Tipo elemento
                w.WriteLine(currElem.UniqueId); //UID
                String strElementName = currElem.Name;
                // An empty name, or the literal "???", is replaced by a placeholder so the name
                // line is never blank.
                if((strElementName.Length <= 0) || (strElementName.CompareTo("???") == 0)) //Controllo se l'entità selezionata dall'utente è un'entità con nome ignoto, in questo caso provvedo a mettere un nome
                {
                  strElementName = "Elemento senza nome";
                }

                w.WriteLine(strElementName); //Nome Elemento
                w.WriteLine((pairElemAct.Value._strNomeFamiglia != null) ? pairElemAct.Value._strNomeFamiglia : ""); //Nome Famiglia

                pairElemAct.Value._originalInfo.SerializeCategoriesTo(w); //Serialize categories

                // Every branch writes exactly one level line: the level's UniqueId, the host's
                // UniqueId, or an empty string. This keeps the record length fixed.
                if(currElem.LevelId.Equals(ElementId.InvalidElementId) == false) //Level UID
                {
                  Element currLevel = currElem.Document.GetElement(currElem.LevelId);
                  w.WriteLine(((currLevel != null) && (String.IsNullOrEmpty(currLevel.UniqueId) == false)) ? currLevel.UniqueId : "");
                }
                else
                {
                  bool bLivLinkFound = false;
                  // A family instance without a level uses its host's UniqueId when the host is of
                  // type TEL.
                  if(pairElemAct.Value._ElemTipo == CSGlobals.TipoElemento.TEIFI)
                  {
                    var currFam = (FamilyInstance)currElem;
                    if((currFam.Host != null) && (CSGlobals.GetTipoElemento(currFam.Host) == CSGlobals.TipoElemento.TEL))
                    {
                      w.WriteLine(currFam.Host.UniqueId);
                      bLivLinkFound = true;
                    }
                  }
                  if(bLivLinkFound == false)
                  {
                    w.WriteLine(""); //NO Level UID
                  }
                }

                // Phase ids are written with ElementId.ToString. A missing or invalid created or
                // demolished phase gives an empty line, again one line each.
                if(currElem.CreatedPhaseId != ElementId.InvalidElementId && currElem.IsPhaseCreatedValid(currElem.CreatedPhaseId) is true)
                {
                  w.WriteLine(currElem.CreatedPhaseId.ToString());
                }
                else
                {
                  w.WriteLine("");
                }
                if(currElem.DemolishedPhaseId != ElementId.InvalidElementId && currElem.IsPhaseDemolishedValid(currElem.DemolishedPhaseId) is true)
                {
                  w.WriteLine(currElem.DemolishedPhaseId.ToString());
                }
                else
                {
                  w.WriteLine("");
                }

                // Each parameter is written as 1, its name and its value. The 0 after the loop
                // closes the parameter list.
                foreach(RevitPropInfo2 act in pairElemAct.Value.ParametriMosaico)
                {
                  w.WriteLine(1); //Record di un parametro
                  w.WriteLine(act.strPName); //Nome Parametro

                  String strPValue = (act.objPValue != null) ? act.objPValue.ToString() : "";
                  // Commas become dots, so "12,5" is written as "12.5". Commas inside text values
                  // are replaced as well.
                  strPValue = strPValue.Replace(",",".");
                  w.WriteLine((act.objPValue != null) ? strPValue : ""); //Valore Parametro (a stringa)
                }
                w.WriteLine(0); //0 Record

                // Element-level lists, the type UniqueId, the original element type, type name and
                // family name, and then the type-level lists follow in a fixed line order.
                w.WriteLine(pairElemAct.Value._InfosE.ArtsToString());
                w.WriteLine(pairElemAct.Value._InfosE.CapsToString());
                w.WriteLine(pairElemAct.Value._InfosE.SicsToString());
                w.WriteLine(pairElemAct.Value._InfosE.MansToString());
                w.WriteLine(pairElemAct.Value._UniqueIdTipo);
                String strOTypeName  = pairElemAct.Value._originalInfo.TypeName();
                int iTipoElemento    = (int)(pairElemAct.Value._originalInfo.TipoElemento());
                String strOFamilyName = pairElemAct.Value._originalInfo.FamilyName();
                w.WriteLine(iTipoElemento);
                w.WriteLine(strOTypeName);
                w.WriteLine(strOFamilyName);
                w.WriteLine(pairElemAct.Value._InfosT.ArtsToString());
                w.WriteLine(pairElemAct.Value._InfosT.CapsToString());
                w.WriteLine(pairElemAct.Value._InfosT.SicsToString());
                w.WriteLine(pairElemAct.Value._InfosT.MansToString());
              }
            }
            // This 0 follows the last element record. With an empty loop the file holds only the
            // level data, the phase data and this 0.
            w.WriteLine(0); //0 Record => end Of File
            // Closing here flushes the data and releases the file before ExportQS reads it.
            w.Close();

            //Effettuo export file QS solo se ci sono elementi da esportare
            if(bElemsExported == true)
            {
              // If ExportQS throws, the command ends as Failed with its message. This also skips
              // the regeneration.
              uint lReturnCode = 0;
              try
              {
                CSGlobals.RL._ReviServer.ExportQS(_strFileName,ref lReturnCode);
              }
              catch(Exception ex)
              {
                // Trace.Assert with false always reports a failure with the exception text before
                // the rethrow.
                Trace.Assert(false,ex.Message);
                throw;
              }

              // Only eGeneraOk counts as success. eIsNotConnected reports the licence message, and any
              // other value is treated as Cancelled.
              switch(lReturnCode)
              {
                case (UInt32)CSGlobals.EReturn.eGeneraOk:
                  retRes = Result.Succeeded;
                  break;
                case (UInt32)CSGlobals.EReturn.eIsNotConnected:
                  message = "Questa operazione richiede seriale d'abilitazione e protezione hardware";
                  retRes  = Result.Failed;
                  break;
                default:
                  retRes = Result.Cancelled;
                  break;
              }
            }
          }
        }
      }
      catch(Exception e)
      {
        // Any failure while writing the file, including one rethrown from ExportQS, is reported
        // here as Failed.
        message = e.Message;
        retRes  = Result.Failed;
      }

      //Effettuo solo se non ci sono stati errori di export
      if((retRes == Result.Succeeded) && (CSGlobals.ActiveDocument != null))
      {
        // The regeneration also runs when nothing was exported: retRes stays Succeeded if every
        // cache entry was skipped or the cache was empty.
        Transaction tr = new Transaction(CSGlobals.ActiveDocument,"CSCmdExportQS");
        tr.Start();
        CSGlobals.ActiveDocument.Regenerate();
        CSGlobals.ActiveDocument.AutoJoinElements();
        tr.Commit();
      }
      return retRes;
    }

    public bool IsCommandAvailable(UIApplication applicationData,CategorySet selectedCategories)
    {
      if(!CSCmdInit.IsInitialized())
        return false;
      //La mappa Elementi contiene gli elementi associati all'estrazione
      CSCache.CSDocCache actualCachedDoc = CSGlobals.RL._Cache.GetOrCreateCachedDoc(CSGlobals.ActiveDocument);
      // The availability test matches the condition Execute checks before writing the file.
      return (actualCachedDoc != null && actualCachedDoc.Elementi.Count > 0);
    }
  }
}
