// Stand-in for the Revit API (RevitAPI.dll, RevitAPIUI.dll): the arguments of the events the add-in handles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Events
{
    public class RevitAPIEventArgs : EventArgs { internal RevitAPIEventArgs() { } }

    /// <summary>
    /// Revit's pre-event arguments offer Cancellable and Cancel() to stop the operation. This stub
    /// has neither, so no handler can cancel the operation.
    /// </summary>
    public class RevitAPIPreDocEventArgs : RevitAPIEventArgs
    {
        internal RevitAPIPreDocEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class RevitAPIPostDocEventArgs : RevitAPIEventArgs
    {
        internal RevitAPIPostDocEventArgs(Document document, RevitAPIEventStatus status)
        {
            Document = document;
            Status = status;
        }
        public Document Document { get; }
        public RevitAPIEventStatus Status { get; }
    }

    public class DocumentOpenedEventArgs : RevitAPIPostDocEventArgs
    {
        /// <summary>
        /// Revit also raises this event when an open fails or is cancelled, and sets Status to
        /// match. This stub always sets Status to Succeeded.
        /// </summary>
        internal DocumentOpenedEventArgs(Document document) : base(document, RevitAPIEventStatus.Succeeded) { }
    }

    public class DocumentCreatedEventArgs : RevitAPIPostDocEventArgs
    {
        internal DocumentCreatedEventArgs(Document document) : base(document, RevitAPIEventStatus.Succeeded) { }
    }

    public class DocumentSavingAsEventArgs : RevitAPIPreDocEventArgs
    {
        internal DocumentSavingAsEventArgs(Document document) : base(document) { }
    }

    public class DocumentSavedAsEventArgs : RevitAPIPostDocEventArgs
    {
        internal DocumentSavedAsEventArgs(Document document, RevitAPIEventStatus status) : base(document, status) { }
    }

    public class DocumentClosingEventArgs : RevitAPIPreDocEventArgs
    {
        internal DocumentClosingEventArgs(Document document, int documentId) : base(document) { DocumentId = documentId; }
        public int DocumentId { get; }
    }

    public class DocumentClosedEventArgs : RevitAPIPostDocEventArgs
    {
        internal DocumentClosedEventArgs(int documentId) : base(null, RevitAPIEventStatus.Succeeded) { DocumentId = documentId; }
        public int DocumentId { get; }
    }

    public class FileExportingEventArgs : RevitAPIPreDocEventArgs
    {
        internal FileExportingEventArgs(Document document) : base(document) { }
    }

    public class DocumentChangedEventArgs : RevitAPIEventArgs
    {
        private readonly Document _doc;
        private readonly List<ElementId> _added, _modified, _deleted;

        internal DocumentChangedEventArgs(Document doc, List<ElementId> added, List<ElementId> modified, List<ElementId> deleted)
        {
            _doc = doc;
            _added = added;
            _modified = modified;
            _deleted = deleted;
        }

        public Document GetDocument() { return _doc; }
        public ICollection<ElementId> GetAddedElementIds() { return _added.ToList(); }
        public ICollection<ElementId> GetModifiedElementIds() { return _modified.ToList(); }
        public ICollection<ElementId> GetDeletedElementIds() { return _deleted.ToList(); }
    }
}

namespace Autodesk.Revit.UI.Events
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Events;

    public class IdlingEventArgs : RevitAPIEventArgs { internal IdlingEventArgs() { } }

    public class ViewActivatedEventArgs : RevitAPIEventArgs
    {
        internal ViewActivatedEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class TextBoxEnterPressedEventArgs : RevitAPIEventArgs { internal TextBoxEnterPressedEventArgs() { } }
}
