using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ReviLink2k25n
{
    /// <summary>
    ///   Attiva o disattiva la scrittura del parametro costo - Interfaccia per Revit external commands
    /// </summary>
    ///
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    internal class CSCmdParametroCosto : IExternalCommand, IExternalCommandAvailability
    {
        public Autodesk.Revit.UI.Result Execute(
          ExternalCommandData commandData,
          ref string message,
          ElementSet elements)
        {
            // The toggle also gives the button its new text and images.
            CSGlobals.RL.ParametroCostoToggle();
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (!CSCmdInit.IsInitialized()) return false;
            return true;
        }
    }
}
