using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace ReviLink2k25n
{
    /// <summary>
    /// Segue le modifiche e le eliminazioni degli elementi del disegno inviati a Mosaico e in attesa
    /// della sua risposta. InitModificationUpdater registers it for any change or deletion of
    /// elements that are not curve elements.
    /// </summary>
    public class CSModificationUpdater : IUpdater
    {
        private UpdaterId _updaterId;

        public CSModificationUpdater(AddInId id)
        {
            _updaterId = new UpdaterId(id, new Guid("4053F9D8-743B-4CDE-8CC4-5D260A19ED41"));
        }

        /// <summary>
        /// Once an element sent to Mosaico is changed or deleted, the pending assignment no longer
        /// matches the drawing: the wait ends as when the watched file is deleted (its answer is no
        /// longer applied), and the assign command is available again.
        /// </summary>
        public void Execute(UpdaterData data)
        {
            if (data.GetModifiedElementIds().Concat(data.GetDeletedElementIds()).Any(CSCmdAssocia.IsProtectedElement))
                CSGlobals.RL.OnFileWatchedDeleted(null, null);
        }

        public string GetAdditionalInformation()
        {
            return "Elementi del disegno in attesa della risposta di Mosaico";
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.FloorsRoofsStructuralWalls;
        }

        public UpdaterId GetUpdaterId()
        {
            return _updaterId;
        }

        public string GetUpdaterName()
        {
            return "Mosaico - ReMo";
        }
    }
}
