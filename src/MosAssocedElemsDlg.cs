/*
 * Shows a filterable list of drawing elements with Mosaico data attached, either one row per
 * instance or one row per type with an instance count, and keeps the Revit selection in step with
 * the rows selected in the grid. Filter checks and the summary combo both call ReloadElements,
 * which rebuilds every row and reads element flags either from a full document scan or from the
 * document cache. The bSkipUpdate flag lets code change filter checks or clear rows without
 * setting off a reload or a selection change. The delete handler clears the Mosaico parameters of
 * the selected rows in one transaction, rebuilds the cache and re-applies the filters so the grid
 * is reloaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using System.IO;

namespace ReviLink2k25n
{
    public partial class MosAssocedElemsDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Positions of the five items in ListBoxFiltri, in the order the designer adds them; they
        /// also index _bCurFilter, so both must keep the same order.
        /// </summary>
        private const int nIndexNoData = 0;
        private const int nIndexArts = 1;
        private const int nIndexCaps = 2;
        private const int nIndexSics = 3;
        private const int nIndexMans = 4;

        /// <summary>
        /// Icons loaded in the Shown handler and drawn side by side by GetBitmapFor; they stay null
        /// if loading fails and are disposed when the form closes.
        /// </summary>
        private Bitmap bitmapArts = null;
        private Bitmap bitmapCaps = null;
        private Bitmap bitmapSics = null;
        private Bitmap bitmapMans = null;

        /// <summary>
        /// Revit selection taken when the dialog is built, before grid clicks change it, so
        /// bntAnnulla_Click can put it back.
        /// </summary>
        ICollection<ElementId> _oldSelectedElementSet;

        /// <summary>
        /// Set after the delete handler runs, whether or not its transaction committed, so the
        /// caller can tell that element data may have changed.
        /// </summary>
        public bool _ClearedRevitElements = false;

        /// <summary>
        /// While true, ItemCheck does not rebuild the filter and SelectionChanged does not touch
        /// the Revit selection; it is raised around batches of check changes and row clearing.
        /// </summary>
        bool bSkipUpdate = false;
        /// <summary>
        /// Current filter state, one flag per filter index, rebuilt from scratch on each ItemCheck
        /// outside bSkipUpdate; it starts all false.
        /// </summary>
        bool[] _bCurFilter = new bool[5];

        /// <summary>
        /// Casts the combo index to RiepilogoEnum, so the combo items ("Istanze", "Tipi") must stay
        /// in the same order as the enum values.
        /// </summary>
        RiepilogoEnum TipoRiepilogo
        {
            get { return (RiepilogoEnum)comboBoxRiepilogo.SelectedIndex; }
        }

        /// <summary>
        /// Setting SelectedIndex at the end fires SelectedIndexChanged, so ReloadElements runs here
        /// with all filter flags still false; the grid stays empty until the Shown handler checks
        /// the filters.
        /// </summary>
        public MosAssocedElemsDlg()
        {
            InitializeComponent();

            // Read before any grid selection exists, since dataGridElementi_SelectionChanged
            // replaces the Revit selection.
            _oldSelectedElementSet = CSGlobals.UIRevitDoc.Selection.GetElementIds();
            // Pins the first eleven columns to their collection order, so the code that fills rows
            // by position (cells 0 to 11) matches what is displayed.
            this.dataGridElementi.Columns[0].DisplayIndex = 0;
            this.dataGridElementi.Columns[1].DisplayIndex = 1;
            this.dataGridElementi.Columns[2].DisplayIndex = 2;
            this.dataGridElementi.Columns[3].DisplayIndex = 3;
            this.dataGridElementi.Columns[4].DisplayIndex = 4;
            this.dataGridElementi.Columns[5].DisplayIndex = 5;
            this.dataGridElementi.Columns[6].DisplayIndex = 6;
            this.dataGridElementi.Columns[7].DisplayIndex = 7;
            this.dataGridElementi.Columns[8].DisplayIndex = 8;
            this.dataGridElementi.Columns[9].DisplayIndex = 9;
            this.dataGridElementi.Columns[10].DisplayIndex = 10;

            this.comboBoxRiepilogo.SelectedIndex = 0; //Riepilogo per Istanze
        }

        /// <summary>
        /// Loads the four icons, then checks the data filters so that the grid is filled only once.
        /// A missing Arts.png shows its message; failures on the other three are silently skipped
        /// and those bitmaps stay null.
        /// </summary>
        private void MosAssocedElemsDlg_Shown(object sender, EventArgs e)
        {
            // Carica immagine dei dati collegati
            try
            {
                bitmapArts = new Bitmap(new Uri(System.IO.Path.Combine(CSGlobals.RL.ImagesDir, "Arts.png")).LocalPath);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message.ToString());
            }

            try
            {
                bitmapCaps = new Bitmap(new Uri(System.IO.Path.Combine(CSGlobals.RL.ImagesDir, "Caps.png")).LocalPath);
            }
            catch (System.Exception ex)
            { }

            try
            {
                bitmapSics = new Bitmap(new Uri(System.IO.Path.Combine(CSGlobals.RL.ImagesDir, "Sics.png")).LocalPath);
            }
            catch (System.Exception ex)
            { }

            try
            {
                bitmapMans = new Bitmap(new Uri(System.IO.Path.Combine(CSGlobals.RL.ImagesDir, "Mans.png")).LocalPath);
            }
            catch (System.Exception ex)
            { }
            // With bSkipUpdate set, these three checks update the list without building a filter
            // or reloading.
            bSkipUpdate = true;
            this.ListBoxFiltri.SuspendLayout();
            ListBoxFiltri.SetItemChecked(nIndexArts, true);
            ListBoxFiltri.SetItemChecked(nIndexCaps, true);
            ListBoxFiltri.SetItemChecked(nIndexSics, true);
            bSkipUpdate = false;
            // Only this check runs the ItemCheck handler, which builds the filter from
            // CheckedIndices {1,2,3} plus this item's new Checked state, giving
            // [false,true,true,true,true], and reloads once.
            ListBoxFiltri.SetItemChecked(nIndexMans, true);
            this.ListBoxFiltri.ResumeLayout();
        }

        /// <summary>
        /// Turns the selected grid rows into a Revit selection; an empty grid selection sets an
        /// empty list, which clears the Revit selection.
        /// </summary>
        private void dataGridElementi_SelectionChanged(object sender, EventArgs e)
        {
            // Evidenzia gli elementi di Revit
            if (CSGlobals.ActiveDocument != null && !bSkipUpdate)
            {
                // Collects ids from every selected row, since full-row selection allows several
                // rows at once.
                List<ElementId> lstSelectedElemIds = new List<ElementId>();
                foreach (DataGridViewRow dRow in dataGridElementi.SelectedRows)
                {
                    string cellValue = "";
                    if (dRow.Cells[0].Value != null)
                    {
                        try
                        {
                            cellValue = dRow.Cells[0].Value.ToString();
                        }
                        catch (Exception) { }
                    }
                    // Rows whose id cell is null or empty add nothing.
                    if (!string.IsNullOrEmpty(cellValue))
                    {
                        // In type mode the id cell holds the type's integer id as text; a value
                        // that does not parse is skipped.
                        if (TipoRiepilogo == RiepilogoEnum.Tipi)
                        {
                            int elemTypeId = 0;
                            if (int.TryParse(cellValue, out elemTypeId))
                            {
                                ElementId typeId = new ElementId(elemTypeId);
                                //trovo le istanze
                                FilteredElementCollector allIstances = GetAllElementsUsingType(CSGlobals.ActiveDocument, typeId);
                                // A type row selects every non-type element that uses that type,
                                // not only the instance shown in the row.
                                lstSelectedElemIds.AddRange(allIstances.Select(item => item.Id));
                            }
                        }
                        else if (TipoRiepilogo == RiepilogoEnum.Istanze)
                        {
                            // In instance mode the id cell holds the element's UniqueId string,
                            // which GetElement resolves directly.
                            Element elem = CSGlobals.ActiveDocument.GetElement(cellValue);
                            lstSelectedElemIds.Add(elem.Id);
                        }
                    }
                }
                // Replaces the whole Revit selection rather than adding to it.
                CSGlobals.UIRevitDoc.Selection.SetElementIds(lstSelectedElemIds);
            }
        }

        /// <summary>
        /// Restores the selection captured in the constructor, if one was read.
        /// </summary>
        private void bntAnnulla_Click(object sender, EventArgs e)
        {
            // Ripristina selezione iniziale
            if (_oldSelectedElementSet != null)
            {
                CSGlobals.UIRevitDoc.Selection.SetElementIds(_oldSelectedElementSet);
            }
        }

        /// <summary>
        /// Each row owns the two bitmaps that GetBitmapFor made for it, so they are disposed before
        /// the rows are dropped; the shared icon fields are never stored in cells and stay alive.
        /// </summary>
        private void RemoveAllRows()
        {
            foreach (DataGridViewRow r in dataGridElementi.Rows)
            {
                if (r.Cells[colImagesIstanza.Index].Value != null)
                {
                    try
                    {
                        (r.Cells[colImagesIstanza.Index].Value as Bitmap).Dispose();
                    }
                    catch (Exception) { }
                }
                if (r.Cells[colImagesTipo.Index].Value != null)
                {
                    try
                    {
                        (r.Cells[colImagesTipo.Index].Value as Bitmap).Dispose();
                    }
                    catch (Exception) { }
                }
            }
            // Clearing the rows can change the grid selection, which raises SelectionChanged
            // unless bSkipUpdate is set.
            dataGridElementi.Rows.Clear();
        }

        /// <summary>
        /// Releases row bitmaps and then the four shared icons; each disposal is wrapped separately
        /// so one failure does not stop the rest.
        /// </summary>
        private void MosAssocedElemsDlg_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Stops row removal at close from changing the Revit selection through
            // SelectionChanged.
            bSkipUpdate = true;
            RemoveAllRows();
            bSkipUpdate = false;
            try
            {
                if (bitmapArts != null)
                {
                    bitmapArts.Dispose();
                }
            }
            catch (Exception) { }

            try
            {
                if (bitmapCaps != null){
                    bitmapCaps.Dispose();
                }
            }
            catch (Exception) { }

            try
            {
                if (bitmapSics != null){
                    bitmapSics.Dispose();
                }
            }
            catch (Exception) { }

            try
            {
                if (bitmapMans != null){
                    bitmapMans.Dispose();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Restituisce le immagini dei dati associati
        /// </summary>
        /// <param name="bHasArt">Ha articoli</param>
        /// <param name="bHasCap">Ha capitolati</param>
        /// <param name="bHasSic">Ha sicurezza</param>
        /// <param name="bHasMan">Ha manutenzione</param>
        private Bitmap GetBitmapFor(bool bHasArt, bool bHasCap, bool bHasSic, bool bHasMan)
        {
            // Sets aside 16 pixels of width for each true flag; for example articles and safety
            // give a 32 by 16 canvas.
            int imgWidth = 16 * ((bHasArt ? 1 : 0) + (bHasCap ? 1 : 0) + (bHasSic ? 1 : 0) + (bHasMan ? 1 : 0));
            // With no flags the width is 0, which a Bitmap cannot have, so a 1 by 16 transparent
            // image is made instead.
            Bitmap newBitmap = new Bitmap((imgWidth == 0 ? 1 : imgWidth), 16);
            try
            {
                using (Graphics g = Graphics.FromImage(newBitmap))
                {
                    g.Clear(System.Drawing.Color.Transparent);
                    // Icons are drawn at their own size from left to right in the fixed order
                    // articles, capitolati, safety, maintenance, each starting where the last one
                    // ended; with articles and safety, safety starts at x equal to the articles
                    // icon width.
                    int x = 0;
                    if (bHasArt)
                    {
                        g.DrawImage(bitmapArts, new Rectangle(x, 0, bitmapArts.Width, bitmapArts.Height));
                        x += bitmapArts.Width;
                    }
                    if (bHasCap)
                    {
                        g.DrawImage(bitmapCaps, new Rectangle(x, 0, bitmapCaps.Width, bitmapCaps.Height));
                        x += bitmapCaps.Width;
                    }
                    if (bHasSic)
                    {
                        g.DrawImage(bitmapSics, new Rectangle(x, 0, bitmapSics.Width, bitmapSics.Height));
                        x += bitmapSics.Width;
                    }
                    if (bHasMan)
                    {
                        g.DrawImage(bitmapMans, new Rectangle(x, 0, bitmapMans.Width, bitmapMans.Height));
                        x += bitmapMans.Width;
                    }
                }
            }
            catch (System.Exception) { }
            // Any drawing failure, such as a null icon, is swallowed, and the canvas is returned
            // with whatever was drawn before it; the caller owns it and RemoveAllRows disposes it.
            return newBitmap;
        }

        /// <summary>
        /// Rebuilds the grid from scratch for the current mode and filters. With the no-data filter
        /// checked it scans the whole document; otherwise it walks the cached elements of the
        /// active document.
        /// </summary>
        private void ReloadElements()
        {
            RemoveAllRows();
            // Instance mode shows instance names and instance icons and hides the count; type mode
            // does the opposite.
            if (TipoRiepilogo == RiepilogoEnum.Istanze)
            {
                dataGridElementi.Columns[colImagesIstanza.Name].Visible = true;
                dataGridElementi.Columns[colNomeIstanza.Name].Visible = true;
                dataGridElementi.Columns[colNum.Name].Visible = false;
            }
            else if (TipoRiepilogo == RiepilogoEnum.Tipi)
            {
                dataGridElementi.Columns[colImagesIstanza.Name].Visible = false;
                dataGridElementi.Columns[colNomeIstanza.Name].Visible = false;
                dataGridElementi.Columns[colNum.Name].Visible = true;
            }
            // Fetched for the cache branch; the document scan below builds its own element caches
            // instead.
            CSCache.CSDocCache _cachedDoc = CSGlobals.RL._Cache.GetOrCreateCachedDoc(CSGlobals.ActiveDocument);

            // Checking the no-data filter switches to the full scan, since elements without data
            // cannot be found by walking the cache.
            if (_bCurFilter[nIndexNoData])
            {
                // A marquee dialog, because the number of elements is not known ahead of time.
                ProgressDlg dlg = new ProgressDlg();
                try
                {
                    if (CSGlobals.ActiveDocument != null)
                    {
                        dlg.lblStatus.Text = "Elaborazione elementi del disegno...";
                        dlg.progCtrl.Style = ProgressBarStyle.Marquee;
                        dlg.Show();
                        // The collector takes elements that pass an exclusion filter built from a
                        // single id, so the scan is not restricted by category or class; type
                        // elements are dropped in the loop below.
                        FilteredElementCollector collector = new FilteredElementCollector(CSGlobals.ActiveDocument);
                        List<ElementId> excludedCategories = new List<ElementId>();
                        excludedCategories.Add(new ElementId(-999999999));
                        ExclusionFilter exclusionFilter = new ExclusionFilter(excludedCategories);
                        IList<Element> elems = collector.WherePasses(exclusionFilter).ToElements();
                        // Lets the progress dialog paint before the long loop.
                        System.Windows.Forms.Application.DoEvents();
                        // Type mode only: maps each type id, as text, to the number of kept
                        // instances using it.
                        Dictionary<string, int> typeElementsIds = new Dictionary<string, int>();
                        foreach (Element curElem in elems)
                        {
                            if (curElem != null)
                            {
                                // Wall, floor and similar host types and family symbols are types,
                                // not drawing elements, and are left out.
                                if (curElem is HostObjAttributes) continue;
                                if (curElem is FamilySymbol) continue;
                                Parameter mosCostoParam = null;
                                // Only elements for which GetMosaicoParameters returns true and
                                // gives a parameter are listed.
                                if (CSGlobals.GetMosaicoParameters(curElem, out mosCostoParam))
                                {
                                    if (mosCostoParam != null)
                                    {
                                        bool bKeep = false;
                                        // An element whose cache entry has a UniqueId is listed
                                        // only if a checked filter matches. Without one, the cache
                                        // is dropped and the element is listed, with empty flags.
                                        CSCache.CSElemCache curElemCache = new CSCache.CSElemCache(CSGlobals.ActiveDocument, curElem);
                                        if (!string.IsNullOrEmpty(curElemCache._UniqueId))
                                        {
                                            // In this branch the no-data flag is always true, so
                                            // an element with none of the four data kinds is kept,
                                            // and one with data is kept when one of its kinds is
                                            // checked; with filters no-data and articles, an
                                            // element having only capitolati is dropped.
                                            bKeep = (_bCurFilter[nIndexNoData] ? (!curElemCache.HasArticoli && !curElemCache.HasCapitolati && !curElemCache.HasSicurezza &&
                                                !curElemCache.HasManutenzione) : false) ||
                                                (_bCurFilter[nIndexArts] ? curElemCache.HasArticoli : false) ||
                                                (_bCurFilter[nIndexCaps] ? curElemCache.HasCapitolati : false) ||
                                                (_bCurFilter[nIndexSics] ? curElemCache.HasSicurezza : false) ||
                                                (_bCurFilter[nIndexMans] ? curElemCache.HasManutenzione : false);
                                        }
                                        else
                                        {
                                            bKeep = true;
                                            curElemCache = null;
                                        }
                                        if(bKeep)
                                        {
                                            // The first kept instance of a type adds the row;
                                            // later ones only raise the count and skip row
                                            // creation, so names and icons come from that first
                                            // instance.
                                            if (TipoRiepilogo == RiepilogoEnum.Tipi)
                                            {
                                                ElementId id = curElem.GetTypeId();
                                                if (id == null || id == ElementId.InvalidElementId){ continue; }
                                                // The type id is stored as its integer text, which
                                                // is the form SelectionChanged and the delete
                                                // handler parse back.
                                                string sid = id.IntegerValue.ToString();
                                                if (typeElementsIds.ContainsKey(sid))
                                                {
                                                    int n = typeElementsIds[sid];
                                                    n++;
                                                    typeElementsIds[sid] = n;
                                                    continue;
                                                }
                                                else
                                                {
                                                    typeElementsIds.Add(sid, 1);
                                                }
                                            }
                                            // Twelve values, one per grid column in collection
                                            // order: id, count, category, family, type, instance
                                            // name, four hidden flags, instance icon, type icon.
                                            object[] newRowData = new object[12];
                                            if (TipoRiepilogo == RiepilogoEnum.Tipi)
                                            {
                                                newRowData[0] = typeElementsIds.Last().Key;
                                            }
                                            else
                                            {
                                                newRowData[0] = curElem.UniqueId;
                                            }
                                            string typeName = "";
                                            string familyName = string.Empty;
                                            // Elements without a type keep empty type and family
                                            // names.
                                            if(curElem.GetTypeId() != ElementId.InvalidElementId)
                                            {
                                                ElementType elemType = CSGlobals.ActiveDocument.GetElement(curElem.GetTypeId()) as ElementType;
                                                typeName = elemType.Name;
                                                familyName = elemType.FamilyName;
                                            }
                                            string catName = CSGlobals.GetCategoryName(curElem.Category);
                                            newRowData[1] = string.Empty;
                                            newRowData[2] = catName;
                                            newRowData[3] = familyName;
                                            newRowData[4] = typeName;
                                            // Shows the element name followed by its Revit id,
                                            // e.g. "Door (ID: 4711)".
                                            newRowData[5] = string.Format("{0} (ID: {1})", curElem.Name, curElem.Id);
                                            if (curElemCache != null)
                                            {
                                                // Cells 6 to 9 fill the hidden check columns; they
                                                // are not used by the filtering, which reads the
                                                // cache directly.
                                                newRowData[6] = curElemCache.HasArticoli; // article_hidden
                                                newRowData[7] = curElemCache.HasCapitolati; // captol_hidden
                                                newRowData[8] = curElemCache.HasSicurezza; // sicurezza_hidden
                                                newRowData[9] = curElemCache.HasManutenzione; // manutenzione_hidden
                                                // Cell 10 goes to the instance icon column and uses
                                                // the E-suffixed flags; cell 11 goes to the type
                                                // icon column and uses the T-suffixed flags.
                                                newRowData[10] = GetBitmapFor(curElemCache.HasArticoliE, curElemCache.HasCapitolatiE, curElemCache.HasSicurezzaE, curElemCache.HasManutenzioneE);
                                                newRowData[11] = GetBitmapFor(curElemCache.HasArticoliT, curElemCache.HasCapitolatiT, curElemCache.HasSicurezzaT, curElemCache.HasManutenzioneT);
                                            }
                                            else
                                            {
                                                newRowData[6] = false;
                                                newRowData[7] = false;
                                                newRowData[8] = false;
                                                newRowData[9] = false;
                                                newRowData[10] = GetBitmapFor(false, false, false, false);
                                                newRowData[11] = GetBitmapFor(false, false, false, false);
                                            }
                                            dataGridElementi.Rows.Add(newRowData);
                                        }
                                    }
                                }
                            }
                        }
                        // Puts the final counts into the "N elem" column now that every instance
                        // has been counted; three kept walls of type "123" leave one row with id
                        // "123" and count 3.
                        if (TipoRiepilogo == RiepilogoEnum.Tipi)
                        {
                            foreach(DataGridViewRow r in dataGridElementi.Rows)
                            {
                                string id = r.Cells[0].Value as string;
                                if (typeElementsIds.ContainsKey(id)){
                                    r.Cells[1].Value = typeElementsIds[id];
                                }
                            }
                        }
                        // Sorts by instance name even in type mode, where that column is hidden.
                        this.dataGridElementi.Sort(this.colNomeIstanza, ListSortDirection.Ascending);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
                // Reached on success and after an error, so the progress dialog is always closed;
                // the return skips the cache branch.
                dlg.Close();
                dlg.Dispose();
                return;
            }
            else if (_cachedDoc != null)
            {
                // Any exception here is swallowed, which can leave the grid partly filled.
                try
                {
                    Dictionary<string, int> typeElementsIds = new Dictionary<string, int>();
                    // Only elements already in the cache are seen here, so elements with no cached
                    // data never appear in this branch.
                    foreach (KeyValuePair<string, CSCache.CSElemCache> curElemCachePair in _cachedDoc.Elementi)
                    {
                        if (curElemCachePair.Value != null && !string.IsNullOrEmpty(curElemCachePair.Value._UniqueId))
                        {
                            // Entries whose UniqueId no longer resolves in the document are
                            // skipped.
                            Element elem = CSGlobals.ActiveDocument.GetElement(curElemCachePair.Value._UniqueId);
                            if (elem != null)
                            {
                                // The OR of the four terms is 1 only when the element has a data
                                // kind whose filter is checked; with capitolati and maintenance
                                // checked, an entry having only articles gives 0 and is skipped.
                                if ((0 |
                                    ((curElemCachePair.Value.HasArticoli ? _bCurFilter[nIndexArts] : false) ? 1 : 0) |
                                    ((curElemCachePair.Value.HasCapitolati ? _bCurFilter[nIndexCaps] : false) ? 1 : 0) |
                                    ((curElemCachePair.Value.HasSicurezza ? _bCurFilter[nIndexSics] : false) ? 1 : 0) |
                                    ((curElemCachePair.Value.HasManutenzione ? _bCurFilter[nIndexMans] : false) ? 1 : 0)) == 0)
                                { continue; }
                                
                                // Same per-type counting as in the document scan: one row per
                                // type, further instances only raise its count.
                                if (TipoRiepilogo == RiepilogoEnum.Tipi)
                                {
                                    ElementId id = elem.GetTypeId();
                                    if (id == null || id == ElementId.InvalidElementId) { continue; }
                                    string sid = id.IntegerValue.ToString();
                                    if (typeElementsIds.ContainsKey(sid))
                                    {
                                        int n = typeElementsIds[sid];
                                        n++;
                                        typeElementsIds[sid] = n;
                                        continue;
                                    }
                                    else
                                    {
                                        typeElementsIds.Add(sid, 1);
                                    }
                                }
                                object[] newRowData = new object[12];
                                if (TipoRiepilogo == RiepilogoEnum.Tipi)
                                {
                                    newRowData[0] = typeElementsIds.Last().Key;
                                }
                                else
                                {
                                    newRowData[0] = curElemCachePair.Value._UniqueId;
                                }
                                string typeName = "";
                                string familyName = string.Empty;
                                if (elem.GetTypeId() != ElementId.InvalidElementId)
                                {
                                    ElementType elemType = CSGlobals.ActiveDocument.GetElement(elem.GetTypeId()) as ElementType;
                                    typeName = elemType.Name;
                                    familyName = elemType.FamilyName;
                                }
                                string catName = CSGlobals.GetCategoryName(elem.Category);
                                newRowData[1] = string.Empty;
                                newRowData[2] = catName;
                                newRowData[3] = familyName;
                                newRowData[4] = typeName;
                                newRowData[5] = string.Format("{0} (ID: {1})", elem.Name, elem.Id);
                                newRowData[6] = curElemCachePair.Value.HasArticoli; // article_hidden
                                newRowData[7] = curElemCachePair.Value.HasCapitolati; // captol_hidden
                                newRowData[8] = curElemCachePair.Value.HasSicurezza; // sicurezza_hidden
                                newRowData[9] = curElemCachePair.Value.HasManutenzione; // manutenzione_hidden
                                newRowData[10] = GetBitmapFor(curElemCachePair.Value.HasArticoliE, curElemCachePair.Value.HasCapitolatiE,
                                        curElemCachePair.Value.HasSicurezzaE, curElemCachePair.Value.HasManutenzioneE);
                                newRowData[11] = GetBitmapFor(curElemCachePair.Value.HasArticoliT, curElemCachePair.Value.HasCapitolatiT,
                                        curElemCachePair.Value.HasSicurezzaT, curElemCachePair.Value.HasManutenzioneT);
                                dataGridElementi.Rows.Add(newRowData);
                            }
                        }
                    }
                    // Writes the counts into column 1, keyed by the type id text stored in cell 0.
                    if (TipoRiepilogo == RiepilogoEnum.Tipi)
                    {
                        foreach (DataGridViewRow r in dataGridElementi.Rows)
                        {
                            string id = r.Cells[0].Value as string;
                            if (typeElementsIds.ContainsKey(id))
                            {
                                r.Cells[1].Value = typeElementsIds[id];
                            }
                        }
                    }
                    this.dataGridElementi.Sort(this.colNomeIstanza, ListSortDirection.Ascending);
                }
                catch (Exception){                }
            }
        }

        /// <summary>
        /// ItemCheck fires before the item's state changes, so CheckedIndices still holds the old
        /// state; the item being changed takes its value from e.NewValue instead.
        /// </summary>
        private void ListBoxFiltri_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (!bSkipUpdate)
            {
                // A new array each time, so no stale flag survives from an earlier call.
                _bCurFilter = new bool[5];
                for (int n = 0; n < 5; n++)
                {
                    // With items 1 to 4 checked and item 2 being unchecked, the result is
                    // [false,true,false,true,true].
                    _bCurFilter[n] = (n == e.Index
                    ? e.NewValue == CheckState.Checked
                    : ListBoxFiltri.CheckedIndices.Contains(n));
                }
                // Every real check change reloads the whole grid.
                ReloadElements();
            }
        }

        /// <summary>
        /// Clears Mosaico data for the selected rows after the user confirms: the type and all its
        /// instances in type mode, or each element in instance mode. The cache is then rebuilt and
        /// the grid reloaded.
        /// </summary>
        private void btnEliminaDatiSelezionati_Click(object sender, EventArgs e)
        {
            // Nothing happens when no cache can be had for the active document, even if the user
            // would confirm.
            CSCache.CSDocCache _cachedDoc = CSGlobals.RL._Cache.GetOrCreateCachedDoc(CSGlobals.ActiveDocument);
            string question = string.Empty;
            if(TipoRiepilogo == RiepilogoEnum.Tipi)
            {
                question = "Eliminare tutti i dati di Mosaico associati ai TIPI delle righe selezionate nella tabella ?";
            }
            else
            {
                question = "Eliminare tutti i dati di Mosaico associati alle ISTANZE delle righe selezionate nella tabella?";
            }
            // The question text names TIPI or ISTANZE so the user knows how far the clearing
            // reaches.
            if (_cachedDoc != null && DialogResult.Yes == MessageBox.Show(question, "Elimina dati", MessageBoxButtons.YesNo))
            {
                // All clears happen in one transaction, so they are committed together by the
                // single Commit after the loop, or rolled back together when one fails.
                Transaction t = new Transaction(CSGlobals.ActiveDocument, "btnEliminaDatiSelezionati_Click");
                try
                {
                    t.Start();
                    // UniqueIds already cleared in instance mode, so the same element is not
                    // written twice.
                    Dictionary<string, bool> usedElemIds = new Dictionary<string, bool>();
                    foreach (DataGridViewRow r in dataGridElementi.SelectedRows)
                    {
                        string elemId = "";
                        if (r.Cells[0].Value != null)
                        {
                            try
                            {
                                elemId = r.Cells[0].Value.ToString();
                            }
                            catch (Exception) { }
                        }
                        if (!string.IsNullOrEmpty(elemId))
                        {
                            // Type rows carry an integer type id; text that does not parse is
                            // skipped without error.
                            if(TipoRiepilogo == RiepilogoEnum.Tipi)
                            {
                                int id = 0;
                                if(int.TryParse(elemId, out id))
                                {
                                    //trovo l'element type
                                    ElementId typeId = new ElementId(id);
                                    ElementType elem_Type = CSGlobals.ActiveDocument.GetElement(typeId) as ElementType;
                                    if (elem_Type != null)
                                    {
                                        Parameter mosCostoParam = null;
                                        // Clears the type's own parameter only when it can be
                                        // written; a read-only one is left as is.
                                        if (CSGlobals.GetMosaicoParameters(elem_Type, out mosCostoParam, false))
                                        {
                                            if (!mosCostoParam.IsReadOnly) { mosCostoParam.Set(""); }
                                        }
                                        // Then clears the parameter on every non-type element
                                        // using the type, found with GetAllElementsUsingType.
                                        List<ElementId> allElementsId = new List<ElementId>();
                                        FilteredElementCollector allIstances = GetAllElementsUsingType(CSGlobals.ActiveDocument, typeId);
                                        allElementsId.AddRange(allIstances.Select(item => item.Id));
                                        foreach (ElementId instId in allElementsId)
                                        {
                                            CSGlobals.SetParamMosaicoCosto(CSGlobals.ActiveDocument.GetElement(instId), null);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                string uniqueElemId = elemId;
                                // Each UniqueId is handled once, even if selected in more than one
                                // row.
                                if (!string.IsNullOrEmpty(uniqueElemId) && !usedElemIds.ContainsKey(uniqueElemId))
                                {
                                    Element elem = CSGlobals.ActiveDocument.GetElement(uniqueElemId);
                                    if (elem != null)
                                    {
                                        Parameter mosCostoParam = null;
                                        if (CSGlobals.GetMosaicoParameters(elem, out mosCostoParam, true))
                                        {
                                            if (!mosCostoParam.IsReadOnly) { mosCostoParam.Set(""); }
                                        }
                                        // Clears the element's instance parameter in addition to
                                        // the parameter returned above.
                                        CSGlobals.SetParamMosaicoCosto(elem, null);
                                    }
                                    // Recorded even when the element does not resolve, so it is
                                    // not looked up again.
                                    usedElemIds.Add(uniqueElemId, true);
                                }
                            }
                        }
                    }
                    // A single commit covers every cleared row.
                    t.Commit();
                }
                catch (Exception ex)
                {
                    // Rolls back only a started transaction, then shows the full exception text.
                    if (t.HasStarted()) t.RollBack();
                    MessageBox.Show(ex.ToString());
                }
                // Set on both success and rollback, since the flags are read after the try.
                _ClearedRevitElements = true;
                // Drops and rebuilds the cached document so the reload reads the parameter values
                // just cleared.
                CSGlobals.RL._Cache.RemoveCacheDoc(CSGlobals.ActiveDocument);
                CSGlobals.RL._Cache.GetOrCreateCachedDoc(CSGlobals.ActiveDocument);

                // Leaves articles, capitolati and safety checked and maintenance unchecked without
                // reloading.
                bSkipUpdate = true;
                this.ListBoxFiltri.SuspendLayout();
                ListBoxFiltri.SetItemChecked(nIndexArts, true);
                ListBoxFiltri.SetItemChecked(nIndexCaps, true);
                ListBoxFiltri.SetItemChecked(nIndexSics, true);
                // Unchecking maintenance first makes the next call a real change; SetItemChecked
                // raises ItemCheck only when the state changes, so an already checked item would
                // not trigger the reload.
                ListBoxFiltri.SetItemChecked(nIndexMans, false);
                bSkipUpdate = false;
                // This single ItemCheck rebuilds the filter, including the unchanged no-data item
                // from CheckedIndices, and reloads the grid once.
                ListBoxFiltri.SetItemChecked(nIndexMans, true);
                this.ListBoxFiltri.ResumeLayout();
            }
        }

        /// <summary>
        /// Switching between instance and type summary reloads with the current filters.
        /// </summary>
        private void comboBoxRiepilogo_SelectedIndexChanged(object sender, EventArgs e)
        {
            ReloadElements();
        }

        /// <summary>
        /// Builds a collector for non-type elements whose type parameter equals elemTypeId; it is
        /// returned unenumerated and callers read the ids from it with Select.
        /// </summary>
        private static FilteredElementCollector GetAllElementsUsingType(Document doc, ElementId elemTypeId)
        {
            // Reads each element's ELEM_TYPE_PARAM, the parameter that holds the id of its type.
            ParameterValueProvider typeParameterValues = new ParameterValueProvider(new ElementId(BuiltInParameter.ELEM_TYPE_PARAM));
                       
            FilterNumericRuleEvaluator evaluator = new FilterNumericEquals();

            FilterRule filter_Rule = new FilterElementIdRule(typeParameterValues, evaluator, elemTypeId);

            ElementParameterFilter parameterFilter = new ElementParameterFilter(filter_Rule);
            // WhereElementIsNotElementType keeps type elements out, so only placed elements using
            // the type are returned.
            return new FilteredElementCollector(doc).WhereElementIsNotElementType().WherePasses(parameterFilter);
        }

    }
}
