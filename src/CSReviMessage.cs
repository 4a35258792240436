/*
 * Bridges Revit and a separate server process over XDMessaging channels. OnReviLinkStartup
 * registers the inbound channels and attaches Listener_MessageReceived. That handler passes each
 * message to a private helper, which selects or temporarily isolates elements or categories in the
 * active view of CSGlobals.ActiveDocument and then refreshes it through CSGlobals.UIRevitDoc. Two
 * channels instead store the server's executable path and process id in static fields.
 * OnReviLinkShutdown reads those fields after detaching the handler and unregistering the
 * channels, and ends that server. The public On...Command and OnOpenArchivioRequest methods send
 * the other way, broadcasting '|'-joined text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Diagnostics;

using TheCodeKing.Net.Messaging;
using Autodesk.Revit.DB;

namespace ReviLink2k25n
{
	public class CSReviMessage
	{
        /// <summary>
        /// Set only by the setReviServerNPath message. It is static, so every instance shares it,
        /// and shutdown compares it with the running process's executable path before ending that
        /// process.
        /// </summary>
        static string _reviServerNFullPath = "";
        /// <summary>
        /// The server's process id, kept as the text received. It is parsed only at shutdown, so a
        /// non-numeric value is stored here and simply makes shutdown skip the process check.
        /// </summary>
        static string _reviServerProccessId = "";

        /// <summary>
        /// One delimiter serves both directions: incoming list messages are split on it and
        /// outgoing lists are joined with it, so both ends of the channel must agree on '|'.
        /// </summary>
        static char[] _delimiterChar = { '|' };

        /// <summary>
        /// Each instance owns its own listener, and channels registered on it stay registered until
        /// OnReviLinkShutdown removes them.
        /// </summary>
        private XDListener Listener = new XDListener();
        public CSReviMessage()
        {

        }
        public static string ReviServerNFullPath { get { return _reviServerNFullPath; } }

        /// <summary>
        /// The InTransaction channels are registered separately, but the handler sends each one to
        /// the same helper as its plain counterpart.
        /// </summary>
        public virtual void OnReviLinkStartup()
        {
            //Attivazione del listener XDMessages comunque
            Listener.RegisterChannel("setReviServerNPath");
            Listener.RegisterChannel("setReviServerProccessId");

            Listener.RegisterChannel("selectElement");
            Listener.RegisterChannel("selectElements");
            Listener.RegisterChannel("isolateElement");
            Listener.RegisterChannel("isolateCategory");
            Listener.RegisterChannel("resetHideIsolate");
            Listener.RegisterChannel("isolateCategoryByElementId");
            Listener.RegisterChannel("isolateElements");
            Listener.RegisterChannel("isolateCategoriesByElementsId");

            //Aggiunte per Transazione
            Listener.RegisterChannel("selectElementInTransaction");
            Listener.RegisterChannel("selectElementsInTransaction");
            Listener.RegisterChannel("isolateElementInTransaction");
            Listener.RegisterChannel("isolateCategoryInTransaction");
            Listener.RegisterChannel("resetHideIsolateInTransaction");
            Listener.RegisterChannel("isolateCategoryByElementIdInTransaction");
            Listener.RegisterChannel("isolateElementsInTransaction");
            Listener.RegisterChannel("isolateCategoriesByElementsIdInTransaction");

            // Each call adds one more subscription, so startup should run once per instance;
            // otherwise every message is handled more than once.
            Listener.MessageReceived += new XDListener.XDMessageHandler(Listener_MessageReceived);

        }
        /// <summary>
        /// The handler is detached before the channels are unregistered, so messages arriving
        /// during teardown are no longer dispatched. Removing a freshly created delegate works
        /// because delegates compare equal by target and method.
        /// </summary>
        public virtual void OnReviLinkShutdown()
        {
            Listener.MessageReceived -= new XDListener.XDMessageHandler(Listener_MessageReceived);

            //Deregistrazione del listener XDMessages comunque

            Listener.UnRegisterChannel("isolateCategoriesByElementsId");
            Listener.UnRegisterChannel("isolateElements");
            Listener.UnRegisterChannel("isolateCategoryByElementId");
            Listener.UnRegisterChannel("resetHideIsolate");
            Listener.UnRegisterChannel("isolateCategory");
            Listener.UnRegisterChannel("isolateElement");
            Listener.UnRegisterChannel("selectElements");
            Listener.UnRegisterChannel("selectElement");

            Listener.UnRegisterChannel("setReviServerProccessId");
            Listener.UnRegisterChannel("setReviServerNPath");


            Listener.UnRegisterChannel("selectElementInTransaction");
            Listener.UnRegisterChannel("selectElementsInTransaction");
            Listener.UnRegisterChannel("isolateElementInTransaction");
            Listener.UnRegisterChannel("isolateCategoryInTransaction");
            Listener.UnRegisterChannel("resetHideIsolateInTransaction");
            Listener.UnRegisterChannel("isolateCategoryByElementIdInTransaction");
            Listener.UnRegisterChannel("isolateElementsInTransaction");
            Listener.UnRegisterChannel("isolateCategoriesByElementsIdInTransaction");


            //Eventuale killin di ReviServerN se è lui che viene chiuso per primo
            int reviServerPid;
            // The process check runs only when a numeric id was received. Without one, shutdown
            // leaves any server running.
            if (Int32.TryParse(_reviServerProccessId, out reviServerPid))
            {
                try
                {
                    // GetProcessById throws ArgumentException when no process has that pid, which
                    // is swallowed here because the server may already be gone. Only the server
                    // whose path it announced is ended, not whatever process has that id.
                    Process p = Process.GetProcessById(reviServerPid);
                    // HasExited is checked first so a finished process is not killed. Reading
                    // MainModule can throw Win32Exception, which is caught below and leaves the
                    // process running.
                    if(!p.HasExited && String.Equals(p.MainModule.FileName, _reviServerNFullPath, StringComparison.OrdinalIgnoreCase)) p.Kill();
                }
                catch (ArgumentException)
                {
                }
                catch (System.ComponentModel.Win32Exception)
                {
                }
            }

        }

        /// <summary>
        /// Dispatches on the channel name only, and a channel without a case is ignored. Each
        /// isolate case first clears the view's temporary hide/isolate, so the new isolation
        /// replaces the previous one instead of adding to it. The helpers' return values are not
        /// used.
        /// </summary>
        private void Listener_MessageReceived(object sender, XDMessageEventArgs e)
        {
            switch(e.DataGram.Channel)
            {
                case "setReviServerNPath":
                    // Stored as given, with no check that the path exists.
                    _reviServerNFullPath = e.DataGram.Message;

                    break;
                case "selectElement":
                case "selectElementInTransaction":
                    // A single id is wrapped in a one-item list so it goes through the same parse
                    // and lookup as a multi-select.
                    String strIdE = e.DataGram.Message;

                    List<string> lIdEe = new List<string>();
                    lIdEe.Add(strIdE);

                    selectElements(lIdEe);

                    break;
                case "selectElements":
                case "selectElementsInTransaction":
                    // For example "12|34|x" gives "12", "34" and "x", and entries that do not
                    // parse as integers are dropped later. An empty message gives one empty entry,
                    // which produces an empty selection.
                    List<string> lIdEs = new List<string>(e.DataGram.Message.Split(_delimiterChar));

                    selectElements(lIdEs);
                    break;
                case "isolateElement":
                case "isolateElementInTransaction":
                    resetHideIsolate();

                    string strIdI = e.DataGram.Message;

                    isolateElement(strIdI);

                    break;
                case "isolateCategory":
                case "isolateCategoryInTransaction":
                    resetHideIsolate();

                    string strIdC = e.DataGram.Message;

                    isolateCategory(strIdC);

                    break;
                case "resetHideIsolate":
                case "resetHideIsolateInTransaction":
                    resetHideIsolate();

                    break;
                case "isolateCategoryByElementId":
                case "isolateCategoryByElementIdInTransaction":
                    resetHideIsolate();

                    String strIE = e.DataGram.Message;
                    isolateCategoryByElementId(strIE);
                    break;
                case "isolateElements":
                case "isolateElementsInTransaction":
                    resetHideIsolate();

                    // Split the same way as for selection; ids that are invalid or unknown are
                    // filtered out inside isolateElements.
                    List<string> lStrEIdsI = new List<string>(e.DataGram.Message.Split(_delimiterChar));

                    isolateElements(lStrEIdsI);
                    break;
                case "isolateCategoriesByElementsId":
                case "isolateCategoriesByElementsIdInTransaction":
                    resetHideIsolate();

                    List<string> lStrEIdsC = new List<string>(e.DataGram.Message.Split(_delimiterChar));
                    isolateCategoriesByElementsId(lStrEIdsC);
                    break;
                case "setReviServerProccessId":
                    // Kept as text and parsed only when OnReviLinkShutdown runs.
                    _reviServerProccessId = e.DataGram.Message;
                    break;
            }
        }
        /// <summary>
        /// Builds the new selection from ids that parse as integers and resolve to an element in
        /// the active document. It then replaces Revit's current selection with that list, so an
        /// empty list clears the selection. Returns 1 on every path, whatever was selected.
        /// </summary>
        int selectElements(List<string> Ids)
        {
            List<ElementId> lSelIds = new List<ElementId>();

            if (CSGlobals.ActiveDocument != null)
            {
                foreach (var strId in Ids)
                {
                    int idInt = 0;
                    if (Int32.TryParse(strId, out idInt))
                    {
                        ElementId elmId = new ElementId(idInt);

                        Element elm = CSGlobals.ActiveDocument.GetElement(elmId);
                        if (elm != null)
                        {
                            // Adds the element's own Id, so only ids the document resolved are
                            // passed on.
                            lSelIds.Add(elm.Id);
                        }

                    }
                }

                // Without a UI document the list is built but the selection stays unchanged.
                if (CSGlobals.UIRevitDoc != null)
                {
                    CSGlobals.UIRevitDoc.Selection.SetElementIds(lSelIds);
                }
            }

            return 1;
        }

        /// <summary>
        /// Isolates the parsed id directly, without first looking up an element with that id. Text
        /// that does not parse, no active document or no active view makes the call do nothing.
        /// </summary>
        int isolateElement(string id)
        {
            int idInt = 0;
            if (Int32.TryParse(id, out idInt))
            {
                ElementId elmId = new ElementId(idInt);

                if (CSGlobals.ActiveDocument != null)
                {
                    if (CSGlobals.ActiveDocument.ActiveView != null)
                    {
                        CSGlobals.ActiveDocument.ActiveView.IsolateElementTemporary(elmId);
                        //RefreshActiveView
                        if (CSGlobals.UIRevitDoc != null)
                        {
                            // Refreshing redraws the view so the temporary isolation shows at
                            // once.
                            CSGlobals.UIRevitDoc.RefreshActiveView();
                        }
                    }
                }
            }
            return 1;
        }
        /// <summary>
        /// The message is taken as a category id, not an element id, and is isolated as given.
        /// Int32.TryParse also accepts a leading minus sign.
        /// </summary>
        int isolateCategory(string id)
        {
            int idInt = 0;
            if (Int32.TryParse(id, out idInt))
            {
                ElementId elmId = new ElementId(idInt);
                if (CSGlobals.ActiveDocument != null)
                {
                    if (CSGlobals.ActiveDocument.ActiveView != null)
                    {
                        CSGlobals.ActiveDocument.ActiveView.IsolateCategoryTemporary(elmId);
                        //RefreshActiveView
                        if (CSGlobals.UIRevitDoc != null)
                        {
                            CSGlobals.UIRevitDoc.RefreshActiveView();
                        }
                    }
                }
            }
            return 1;
        }
        /// <summary>
        /// Turns off only the temporary hide/isolate mode of the active view. Every isolate channel
        /// calls this before isolating.
        /// </summary>
        int resetHideIsolate()
        {
            if (CSGlobals.ActiveDocument != null)
            {
                if (CSGlobals.ActiveDocument.ActiveView != null)
                {
                    CSGlobals.ActiveDocument.ActiveView.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
                    //RefreshActiveView
                    if (CSGlobals.UIRevitDoc != null)
                    {
                        CSGlobals.UIRevitDoc.RefreshActiveView();
                    }
                }
            }
            return 1;
        }
        /// <summary>
        /// Looks the element up and isolates its whole category, so an element id of 42 isolates
        /// every element in the view that shares that element's category. Bad text, unknown ids and
        /// elements without a category do nothing, and both return paths give 1.
        /// </summary>
        int isolateCategoryByElementId(string id)
        {
            int idInt = 0;
            if (Int32.TryParse(id, out idInt))
            {
                ElementId elmId = new ElementId(idInt);
                if (CSGlobals.ActiveDocument != null)
                {
                    Element ele = CSGlobals.ActiveDocument.GetElement(elmId);

                    if (CSGlobals.ActiveDocument.ActiveView != null && ele != null && ele.Category != null)
                    {
                        CSGlobals.ActiveDocument.ActiveView.IsolateCategoryTemporary(ele.Category.Id);
                        //RefreshActiveView
                        if (CSGlobals.UIRevitDoc != null)
                        {
                            CSGlobals.UIRevitDoc.RefreshActiveView();
                        }
                        return 1;
                    }
                }
            }

            return 1;
        }

        /// <summary>
        /// Collects the category of each element that resolves. Two elements of the same category
        /// add that category id twice, and the list is passed on as built.
        /// </summary>
        int isolateCategoriesByElementsId(List<string> elementsIds)
        {
            List<ElementId> lCatsIds = new List<ElementId>();

            if (CSGlobals.ActiveDocument != null)
            {
                foreach (var strId in elementsIds)
                {
                    int idInt = 0;
                    if (Int32.TryParse(strId, out idInt))
                    {
                        ElementId elmId = new ElementId(idInt);

                        Element elm = CSGlobals.ActiveDocument.GetElement(elmId);
                        if (elm != null && elm.Category != null)
                        {
                            lCatsIds.Add(elm.Category.Id);
                        }
                    }
                }

                CSGlobals.ActiveDocument.ActiveView.IsolateCategoriesTemporary(lCatsIds);

                if (CSGlobals.UIRevitDoc != null)
                {
                    CSGlobals.UIRevitDoc.RefreshActiveView();
                }
            }

            return 1;
        }

        /// <summary>
        /// Uses the same filter as selectElements, but the resolved ids are isolated in the active
        /// view instead of selected.
        /// </summary>
        int isolateElements(List<string> elementsIds)
        {
            List<ElementId> lElId = new List<ElementId>();

            if (CSGlobals.ActiveDocument != null)
            {
                foreach (var strId in elementsIds)
                {
                    int idInt = 0;
                    if (Int32.TryParse(strId, out idInt))
                    {
                        ElementId elmId = new ElementId(idInt);

                        Element elm = CSGlobals.ActiveDocument.GetElement(elmId);
                        if (elm != null)
                        {
                            lElId.Add(elm.Id);
                        }
                    }
                }

                CSGlobals.ActiveDocument.ActiveView.IsolateElementsTemporary(lElId);

                //RefreshActiveView
                if (CSGlobals.UIRevitDoc != null)
                {
                    CSGlobals.UIRevitDoc.RefreshActiveView();
                }
            }

            return 1;
        }

        /// <summary>
        /// Sends the ids as one '|'-joined string of each ElementId's string form, the same shape
        /// the inbound list channels split. A null collection sends nothing, while an empty one
        /// sends an empty string.
        /// </summary>
        public void OnSelectElementsCommand(ICollection<ElementId> selectedElementIds)
        {
            if (selectedElementIds == null)
            {
                return;
            }
  
            string concatenatedString = string.Join(new string(_delimiterChar), selectedElementIds);

            XDBroadcast.SendToChannel("OnSelectElementsCommand", concatenatedString);
        }

        /// <summary>
        /// Builds the same format as OnSelectElementsCommand; only the channel name differs.
        /// </summary>
        public void OnFilterElementsCommand(ICollection<ElementId> selectedElementIds)
        {
            if (selectedElementIds == null)
            {
                return;
            }

            string concatenatedString = string.Join(new string(_delimiterChar), selectedElementIds);

            XDBroadcast.SendToChannel("OnFilterElementsCommand", concatenatedString);
        }

        /// <summary>
        /// Any() on a string is true when it has at least one character, so an empty database name
        /// or archive id returns without sending. For "Main" and "7" the message is "Main|7".
        /// </summary>
        public void OnOpenArchivioRequest(string databaseName, string idArchivio)
        {
            if (!databaseName.Any())
            {
                return;
            }
            if (!idArchivio.Any())
            {
                return;
            }

            string concatenatedString = String.Join(new string(_delimiterChar), new String[] { databaseName, idArchivio });

            XDBroadcast.SendToChannel("OnOpenArchivioRequest", concatenatedString);
        }

    }
}
