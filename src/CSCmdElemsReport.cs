using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Windows.Forms;

namespace ReviLink2k25n
{
  /// <summary>
  /// Comando Revit apre dialogo per la selezione proprietà legate ad un elemento
  /// </summary>
  [
    Transaction(TransactionMode.Manual),
    Regeneration(RegenerationOption.Manual)
  ]
  class CSCmdElemsReport : IExternalCommand, IExternalCommandAvailability
  {
    /// <summary>
    /// Esecuzione comando
    /// </summary>
    /// <param name="commandData"></param>
    /// <param name="message"></param>
    /// <param name="elements"></param>
    /// <returns></returns>
    public Result Execute(
      ExternalCommandData commandData,
      ref string message,
      ElementSet elements)
    {
      // Cancel is the default, so an exception or a missing document never triggers the
      // regeneration below.
      var res = DialogResult.Cancel;
      // The dialog is kept outside the try so its _ClearedRevitElements flag can be read after it
      // closes.
      MosAssocedElemsDlg dlg = null;
      try
      {
        CSGlobals.UIRevitApp  = commandData.Application; // commandData.Application è un UIApplication; si richiede l'inizializzazione di UIRevitApp
        CSGlobals.RevitApp    = CSGlobals.UIRevitApp.Application; // Per poter ottenere active document
        CSGlobals.UIRevitDoc  = commandData.Application.ActiveUIDocument;
        CSGlobals.RevitSel    = CSGlobals.UIRevitDoc.Selection;

        // With no active document, no dialog opens and the command still returns Succeeded.
        if(CSGlobals.ActiveDocument != null)
        {
          dlg = new MosAssocedElemsDlg();
          res = dlg.ShowDialog();
        }
      }
      catch(Exception e)
      {
        message = e.Message;
        return Result.Failed;
      }

      //Attendo la chiusura del form poi regenero / aggiorno join dei soli elementi modificati
      if(CSGlobals.ActiveDocument != null && ((dlg != null && dlg._ClearedRevitElements == true) || res == DialogResult.OK))
      {
        // Regenerate and AutoJoinElements change the model, so they need their own transaction;
        // this runs if the dialog closed with OK or reported cleared elements.
        Transaction tr = new Transaction(CSGlobals.ActiveDocument,"CSCmdElemsReport");
        tr.Start();
        CSGlobals.ActiveDocument.Regenerate();
        CSGlobals.ActiveDocument.AutoJoinElements();
        tr.Commit();
      }
      if (dlg != null)
        dlg.Dispose();
      return Result.Succeeded;
    }

    /// <summary>
    /// This command is available once CSCmdInit is initialized, even with no selection.
    /// </summary>
    public bool IsCommandAvailable(UIApplication applicationData,CategorySet selectedCategories)
    {
      if(!CSCmdInit.IsInitialized())
        return false;
      //Esecuzione sempre attiva
      return true;
    }
  }
}
