/*
 * Revit external command that stores the current UI application, application, active UI document
 * and selection in CSGlobals, then opens SelectPropertyDlg modally only when there is an active
 * document and at least one selected element. Otherwise it fails with an Italian message.
 * IsCommandAvailable enables the command only after initialization, with an active UI document and
 * a non-empty selection.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ReviLink2k25n
{
  /// <summary>
  /// Comando Revit esegue una copia con proprietà
  /// </summary>
  [
    Transaction(TransactionMode.Manual),
    Regeneration(RegenerationOption.Manual)
  ]
  class CSCmdCopia : IExternalCommand, IExternalCommandAvailability
  {
    /// <summary>
    /// Esecuzione comando
    /// </summary>
    /// <param name="commandData"></param>
    /// <param name="message"></param>
    /// <param name="elements"></param>
    /// <returns></returns>
    public Result Execute(ExternalCommandData commandData,ref string message,ElementSet elements)
    {
      try
      {
        //Inizializzo dati gestione applicazione UI
        CSGlobals.UIRevitApp = commandData.Application;

        //Inizializzo dati gestione applicazione corrente
        CSGlobals.RevitApp = CSGlobals.UIRevitApp.Application;

        //Inizializzo dati gestione documento UI corrente
        CSGlobals.UIRevitDoc = commandData.Application.ActiveUIDocument;

        //Inizializzo dati gestione selezione
        CSGlobals.RevitSel = CSGlobals.UIRevitDoc.Selection;

        if(CSGlobals.ActiveDocument != null)
        {
          // The pattern test also rejects a null collection, so both a null and an empty selection
          // lead to the failure branch.
          if(CSGlobals.RevitSel.GetElementIds() is ICollection<ElementId> selezione && selezione.Count > 0)
          {
            var selectPropertyDlg = new SelectPropertyDlg();
            // The dialog result is ignored, so the command returns Succeeded however the dialog is
            // closed.
            selectPropertyDlg.ShowDialog();
          }
          else
          {
            message = "Prima di procedere con il comando è necessario selezionare un'entità";
            return Result.Failed;
          }
        }
        else
        {
          message = "Nessun documento corrente";
          return Result.Failed;
        }
      }
      catch(Exception e)
      {
        // Any exception raised while filling the globals or showing the dialog ends the command as
        // Failed, with its text in message.
        message = e.Message;
        return Result.Failed;
      }
      return Result.Succeeded;
    }

    public bool IsCommandAvailable(UIApplication applicationData,CategorySet selectedCategories)
    {
      if(!CSCmdInit.IsInitialized())
        return false;
      if(applicationData.ActiveUIDocument == null)
        return false;
      // Requiring at least one selected id matches the check in Execute.
      return (applicationData.ActiveUIDocument.Selection.GetElementIds().Count >= 1);
    }
  }
}
