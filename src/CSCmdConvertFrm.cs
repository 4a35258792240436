/*
 * Rewrites the Mosaico formula parameter of every cached element that has articles, and of its
 * type, after the user confirms. For each such element, a map is built from each Mosaico parameter
 * name and from its suffix after the last '-' to the full name. ReplaceArtsParamsTo applies that
 * map to the formula, and the parameter is set only when the text changes. A shared set of
 * UniqueIds makes each element or type formula processed once. The finally block always drops the
 * document cache, and the transaction started at the top is committed at the end whatever the
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

namespace ReviLink2k25n
{
  /// <summary>
  /// Execute starts its own Transaction before the try block and commits it after.
  /// </summary>
  [Transaction(TransactionMode.Manual)]
  [Regeneration(RegenerationOption.Manual)]
  class CSCmdConvertFrm : IExternalCommand, IExternalCommandAvailability
  {
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
      // Stays Cancelled when there is no document or the user answers No; the transaction is still
      // committed.
      Result res = Result.Cancelled;

      Transaction transaction = new Transaction(CSGlobals.ActiveDocument, "CSCmdConvertFrm");
      transaction.Start();
      ProgressDlg wndShow = null;

      try
      {
        CSGlobals.UIRevitApp = commandData.Application;
        CSGlobals.RevitApp = CSGlobals.UIRevitApp.Application; // Due Application perchè probabilmente da Revit 2017 l'avevano fatto diventare statico 

        CSGlobals.UIRevitDoc = commandData.Application.ActiveUIDocument;
        CSGlobals.RevitSel = CSGlobals.UIRevitDoc.Selection;

        if (CSGlobals.ActiveDocument != null &&
          System.Windows.Forms.MessageBox.Show("Verranno processati tutti gli elementi del disegno e verranno aggiornate le formule associate a Mosaico.\r\n\r\nContinuare?", "Conferma", MessageBoxButtons.YesNo) ==
            DialogResult.Yes)
        {
          wndShow = new ProgressDlg();
          wndShow.lblStatus.Text = "Aggiornamento formule elementi del disegno...";
          wndShow.progCtrl.Style = ProgressBarStyle.Marquee;
          wndShow.Show();

          int nModCount = 0;

          CSCache.CSDocCache docCache = CSGlobals.RL._Cache.GetOrCreateCachedDoc(CSGlobals.ActiveDocument);

          if (docCache != null && docCache.Elementi.Count > 0)
          {
            int nCountDone = 0;
            int nSec;
            int nOldSec =0;
            // Keyed by UniqueId across all items, so a type shared by many instances is rewritten
            // only once.
            Dictionary<string, bool> dictEleDone = new Dictionary<string, bool>();

            foreach (var item in docCache.Elementi)
            {
              nCountDone++;

              // The label is refreshed at most every 100 items, and only when the clock second has
              // changed. For example, items 100 and 200 falling in the same second update it once.
              if (nCountDone % 100 == 0)
              {
                nSec = DateTime.Now.Second;
                if (nOldSec != nSec)
                {
                  wndShow.lblStatus.Text = string.Format("Aggiornamento formule del disegno: elaborati {0} di {1} elementi", nCountDone, docCache.Elementi.Count);
                  nOldSec = nSec;
                }
              }

              if (item.Value != null && item.Value.HasArticoli && !dictEleDone.ContainsKey(item.Value._UniqueId))
              {
                Element elem = CSGlobals.ActiveDocument.GetElement(item.Value._UniqueId);
                if (elem != null)
                {
                  Dictionary<string, string> dictFormParam = new Dictionary<string, string>();
                  foreach (RevitPropInfo2 pInfo in item.Value.ParametriMosaico)
                  {
                    // A name such as "ABC-LUN" maps both "ABC-LUN" and "LUN" to "ABC-LUN". When
                    // two names share a suffix, the first one seen keeps it.
                    string[] strSubParts = pInfo.strPName.Split('-');
                    if (strSubParts != null && strSubParts.Count() > 0)
                    {
                      dictFormParam[pInfo.strPName] = pInfo.strPName;
                      if (strSubParts.Count() > 1)
                      {
                        string strUnPrefixed = strSubParts[strSubParts.Count() - 1];
                        if (!string.IsNullOrEmpty(strUnPrefixed) && !dictFormParam.ContainsKey(strUnPrefixed))
                        {
                          dictFormParam[strUnPrefixed] = pInfo.strPName;
                        }
                      }
                    }
                  }

                  for (int nWork = 0; nWork < 2; nWork++)
                  {
                    // Pass 0 uses the element and pass 1 its type. A missing type UniqueId gives
                    // null, and that pass is skipped.
                    Element elemF = nWork == 0 ? elem : string.IsNullOrEmpty(item.Value._UniqueIdTipo) ? null : CSGlobals.ActiveDocument.GetElement(item.Value._UniqueIdTipo);

                    Parameter pInfo = null;

                    if (elemF != null && CSGlobals.GetMosaicoParameters(elemF, out pInfo, nWork == 0))
                    {
                      // Marked done before the formula is compared, so an unchanged formula is not
                      // checked again by later instances.
                      bool bFormDone = dictEleDone.ContainsKey(elemF.UniqueId);
                      dictEleDone[elemF.UniqueId] = true;

                      if (!bFormDone)
                      {
                        string strFormArts = pInfo.AsString();
                        string strTest = strFormArts;

                        CSGlobals.ReplaceArtsParamsTo(ref strTest, dictFormParam);
                        // nModCount counts changed parameters, so an element and its type are
                        // counted separately.
                        if (strTest !=strFormArts)
                        {
                          pInfo.Set(strTest);
                          nModCount++;
                        }
                      }
                    }
                  }
                }
              }
            }
          }
          wndShow.Close();
          wndShow.Dispose();

          string strRes;
          if (nModCount > 0)
          {
            strRes = string.Format("Sono state aggiornate le formule di {0} elementi del disegno di Revit", nModCount.ToString());
          }
          else
          {
            strRes = "Nessun elemento del disegno di Revit è stato modificato";
          }

          TaskDialog dialog = new TaskDialog("Aggiornamento formule");
          dialog.MainInstruction = "Aggiornamento formule concluso";
          dialog.MainContent = strRes;
          dialog.Show();
          dialog.Dispose();

          res = Result.Succeeded;
        } // if (CSGlobals.ActiveDocument != null && ...
      } // try...
      catch (Exception ex)
      {
        // The progress window is closed on a failure as well.
        wndShow?.Dispose();
        message = ex.Message;
        res = Result.Failed; // da ignorare
      }
      finally
      {
        // Always runs, so the next command rebuilds the cache from the model.
        CSGlobals.RL._Cache.RemoveCacheDoc(CSGlobals.ActiveDocument);
      }
      // Regeneration and auto-join run only on success, before the commit.
      if (res == Result.Succeeded && CSGlobals.ActiveDocument != null)
      {
        CSGlobals.ActiveDocument.Regenerate();
        CSGlobals.ActiveDocument.AutoJoinElements();
      }

      // The commit runs for every result, so changes set before an exception are kept.
      if (transaction != null && transaction.HasStarted())
      {
        transaction.Commit();
      }

      return res;
    } // Execute

    /// <summary>
    /// Needs no selection, only an initialized add-in and an active document.
    /// </summary>
    public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
    {
      if (!CSCmdInit.IsInitialized())
      {
        return false;
      }

      if (CSGlobals.ActiveDocument == null)
      {
        return false;
      }

      return true;
    }
  } // class CSCmdConvertFrm
} // namespace ReviLink2k25n
