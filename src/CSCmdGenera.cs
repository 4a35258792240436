/*
 * Regenerates the active document and runs automatic element joining inside one transaction named
 * after the command, then commits it. With no active document nothing happens. Execute reports
 * Succeeded on every path, and IsCommandAvailable enables the command only after CSCmdInit reports
 * initialization.
 */
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Windows.Forms;


using Autodesk.Revit.DB.Structure;

namespace ReviLink2k25n
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]

    class CSCmdGenera : IExternalCommand, IExternalCommandAvailability
    {
        #region Implementation of IExternalCommand
        /// <summary>
        /// The main Execute method (inherited from IExternalCommand) must be 
        /// public
        /// </summary>
        public Autodesk.Revit.UI.Result Execute(
          ExternalCommandData commandData,
          ref string message,
          Autodesk.Revit.DB.ElementSet elements)
        {
            Autodesk.Revit.UI.Result result = Autodesk.Revit.UI.Result.Succeeded;

            if (CSGlobals.ActiveDocument != null)
            {
                // Regenerate and AutoJoinElements modify the model, so both must run between Start
                // and Commit.
                Transaction oTrasaction = new Transaction(CSGlobals.ActiveDocument, "CSCmdGenera");
                oTrasaction.Start();

                CSGlobals.ActiveDocument.Regenerate();
                CSGlobals.ActiveDocument.AutoJoinElements();
                oTrasaction.Commit();
            }

            // result is never changed, so Succeeded is returned whether or not a document was
            // open.
            return result;
        }

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (CSCmdInit.IsInitialized() == false)
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
