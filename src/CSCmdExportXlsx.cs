/*
 * Collects Revit elements and element types that carry Mosaico parameters, builds one row per IFC
 * GUID from them, and writes the rows to an Xlsx table that the user can save and open. Execute
 * works in two phases that share a column map. The scan of the active document fills the row
 * dictionary and assigns a spreadsheet column letter to each Mosaico parameter the first time it
 * is found. The write phase uses the same map to place each value and to decide which columns
 * exist. IsCommandAvailable enables the command only after CSCmdInit reports initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using Syncfusion.XlsIO;


namespace ReviLink2k25n
{
    /// <summary>
    /// Manual transaction mode is declared, but Execute only reads the model and opens no
    /// transaction of its own.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]

    class CSCmdExportXlsx : IExternalCommand, IExternalCommandAvailability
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
            // The dialog is created before the try so the catch path can close it.
            ProgressDlg oProgressDlg = new ProgressDlg();
            // The engine is created inside the try and disposed in finally. It stays null if an
            // exception happens before it is created, which the null-conditional dispose handles.
            ExcelEngine excelEngine = null;

            // The catch covers the scan, the workbook build, the save and the shell launch, so a
            // failure in any of them ends the command as Failed.
            try
            {
                //*** Start

                // Create dictionary for elements to export
                Dictionary<string, XlsxRowData> oDictXlsxRowData = new Dictionary<string, XlsxRowData>();
                // Maps a header text to its column letter. The six fixed columns take A to F in
                // the order below. Mosaico parameter names are added later, and only when some
                // element has them. Each takes the next free letter in the order it is first
                // found, so the column layout depends on the data being exported.
                Dictionary<string, string> oColumnsCollection = new Dictionary<string, string>();

                // Dictionnary of column
                int iColumnIndex = 1;
                // GetColumnNameByIndex turns a 1-based number into letters, so these six calls
                // yield A through F. The post-increments leave iColumnIndex at 7.
                oColumnsCollection.Add(XlsxColumnsName.IfcGUID, XlsxColumnsName.GetColumnNameByIndex(iColumnIndex++));
                oColumnsCollection.Add(XlsxColumnsName.CategoryName, XlsxColumnsName.GetColumnNameByIndex(iColumnIndex++));
                oColumnsCollection.Add(XlsxColumnsName.FamilyName, XlsxColumnsName.GetColumnNameByIndex(iColumnIndex++));
                oColumnsCollection.Add(XlsxColumnsName.TypeName, XlsxColumnsName.GetColumnNameByIndex(iColumnIndex++));
                oColumnsCollection.Add(XlsxColumnsName.Name, XlsxColumnsName.GetColumnNameByIndex(iColumnIndex++));
                oColumnsCollection.Add(XlsxColumnsName.Id, XlsxColumnsName.GetColumnNameByIndex(iColumnIndex++));

                // iColumnIndex stays at 7 from here on and later marks the first Mosaico column
                // when cells are unlocked. Only iColumnNextIndexAvailable grows during the scan.
                int iColumnNextIndexAvailable = iColumnIndex;
                // Reused by both scan blocks and by the writer, each time holding the parameter
                // name being handled.
                string sParametroName = String.Empty;
                string sColumnName = String.Empty;

                // Funzione di esportazione
                if (CSGlobals.ActiveDocument != null)
                {
                    oProgressDlg.lblStatus.Text = "Elaborazione elementi del disegno...";
                    oProgressDlg.progCtrl.Style = ProgressBarStyle.Continuous;
                    // The dialog is shown modeless, so the scan keeps running on this thread. The
                    // dialog repaints only through DoEvents and the Update calls below.
                    oProgressDlg.Show();

                    // Elaborazione elementi disegno
                    IList<Element> oColStamperia = null;

                    // A developer switch chooses where the element list comes from. Either way the
                    // loop below applies its own filters, so the list may hold more elements than
                    // are exported.
                    if (DeveloperVariables.FastCache == true)
                    {
                        // The FastCache list is used as returned and goes through the same loop
                        // filters as the collector output.
                        oColStamperia = FastCache.GetElementiAssociabili(CSGlobals.ActiveDocument);
                    }
                    else
                    {
                        // The collector gets no class or category filter.
                        FilteredElementCollector oCol = new FilteredElementCollector(CSGlobals.ActiveDocument);

                        List<ElementId> listElementoExclude = new List<ElementId>();
                        // The exclusion filter drops only this one id. Every other element of the
                        // document passes, element types included.
                        listElementoExclude.Add(new ElementId(-999999999));

                        ExclusionFilter oFF = new ExclusionFilter(listElementoExclude);
                        // ToElements loads the whole result at once, which gives the count used as
                        // the progress maximum below.
                        oColStamperia = oCol.WherePasses(oFF).ToElements();
                    }

                    // Lets the dialog paint after a collection step that may take a while, before
                    // the loop starts.
                    System.Windows.Forms.Application.DoEvents();

                    //Inizializzazione progress bar
                    oProgressDlg.progCtrl.Step = 1;
                    oProgressDlg.progCtrl.Minimum = 0;
                    // The maximum counts every list entry, including the ones the filter below
                    // skips.
                    oProgressDlg.progCtrl.Maximum = oColStamperia.Count;

                    // i counts processed entries and drives both the bar value and the repaint
                    // throttle.
                    int i = 0;
                    foreach (Element oEle in oColStamperia)
                    {
                        // Host object types and family symbols are skipped as entries of their
                        // own. An instance can still reach its type through GetTypeId, which feeds
                        // the second block below.
                        if (oEle != null
                            && !(oEle is HostObjAttributes)
                            && !(oEle is FamilySymbol))
                        {
                            // Element
                            ElementId oEleTypeId = oEle.GetTypeId();
                            // May be null, since the as cast yields null for anything that is not
                            // an ElementType. Both blocks below allow for a null type.
                            ElementType oEleTypeRevit = CSGlobals.ActiveDocument.GetElement(oEleTypeId) as ElementType;

                            // Shared by every parameter read below and passed by ref. A row field
                            // takes its value only when the read returns true.
                            string sValue = String.Empty;

                            // Instance block: runs only when GetMosaicoParameters finds the
                            // Mosaico parameter on the element itself.
                            if (CSGlobals.GetMosaicoParameters(oEle, out Parameter oParamMosaico, IsElement: true) == true && oParamMosaico != null)
                            {
                                string sValueGuid = String.Empty;
                                // The instance IFC GUID is the row key. An element without a
                                // readable GUID produces no instance row.
                                if (CSGlobals.GetElemParameterAsString(oEle, BuiltInParameter.IFC_GUID, ref sValueGuid) == true)
                                {
                                    // The first entry wins. A later element with the same GUID
                                    // string, whether an instance or a type, is ignored, so the
                                    // dictionary holds one row per GUID.
                                    if (oDictXlsxRowData.ContainsKey(sValueGuid) == false)
                                    {
                                        // Create dictionay
                                        XlsxRowData xlsxRowData = new XlsxRowData();
                                        // Id is the Revit element id as text, not the GUID.
                                        xlsxRowData.Id = oEle.Id.ToString();
                                        xlsxRowData.IfcGUID = sValueGuid;
                                        xlsxRowData.Name = oEle.Name;
                                        // The null-conditional reads store null in TypeName and
                                        // FamilyName when the type is missing, and in CategoryName
                                        // when the category is missing. This replaces the
                                        // empty-string defaults of XlsxRowData.
                                        xlsxRowData.TypeName = oEleTypeRevit?.Name;
                                        xlsxRowData.CategoryName = oEle.Category?.Name;
                                        xlsxRowData.FamilyName = oEleTypeRevit?.FamilyName;

                                        // Commento
                                        sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCommento);
                                        // Each parameter follows the same pattern. A successful
                                        // read sets the field and, the first time the name is seen
                                        // anywhere in the scan, claims the next column letter. For
                                        // example, if EPCod is the first Mosaico parameter found,
                                        // it gets G (7), and a Commento found later gets H.
                                        // Mosaico columns therefore follow the order of discovery,
                                        // not the order of these blocks.
                                        if (CSGlobals.GetElemParameterAsString(oEle, sParametroName, ref sValue) == true)
                                        {
                                            // Set value
                                            xlsxRowData.Commento = sValue;

                                            // Aggiunge colonna se non presente nei campi Mosaico
                                            if (oColumnsCollection.ContainsKey(sParametroName) == false)
                                            {
                                                // Adding only when the name is missing keeps each
                                                // name on a single column.
                                                oColumnsCollection.Add(sParametroName, XlsxColumnsName.GetColumnNameByIndex(iColumnNextIndexAvailable++));
                                            }
                                        }

                                        // EPCod
                                        sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementEPCod);
                                        if (CSGlobals.GetElemParameterAsString(oEle, sParametroName, ref sValue) == true)
                                        {
                                            // Set value
                                            xlsxRowData.EPCod = sValue;

                                            // Aggiunge colonna se non presente nei campi Mosaico
                                            if (oColumnsCollection.ContainsKey(sParametroName) == false)
                                            {
                                                // The ContainsKey check is repeated in every block
                                                // because any element may be the first one to carry
                                                // a given parameter.
                                                oColumnsCollection.Add(sParametroName, XlsxColumnsName.GetColumnNameByIndex(iColumnNextIndexAvailable++));
                                            }
                                        }

                                        // Prezzari
                                        sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementPrezzari);
                                        if (CSGlobals.GetElemParameterAsString(oEle, sParametroName, ref sValue) == true)
                                        {
                                            // Set value
                                            xlsxRowData.Prezzari = sValue;

                                            // Aggiunge colonna se non presente nei campi Mosaico
                                            if (oColumnsCollection.ContainsKey(sParametroName) == false)
                                            {
                                                oColumnsCollection.Add(sParametroName, XlsxColumnsName.GetColumnNameByIndex(iColumnNextIndexAvailable++));
                                            }
                                        }

                                        // CapCodDesc
                                        sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCapCodDesc);
                                        if (CSGlobals.GetElemParameterAsString(oEle, sParametroName, ref sValue) == true)
                                        {
                                            // Set value
                                            xlsxRowData.CapCodDesc = sValue;

                                            // Aggiunge colonna se non presente nei campi Mosaico
                                            if (oColumnsCollection.ContainsKey(sParametroName) == false)
                                            {
                                                oColumnsCollection.Add(sParametroName, XlsxColumnsName.GetColumnNameByIndex(iColumnNextIndexAvailable++));
                                            }
                                        }

                                        // CapCodStampaDesc
                                        sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCapCodStampaDesc);
                                        if (CSGlobals.GetElemParameterAsString(oEle, sParametroName, ref sValue) == true)
                                        {
                                            // Set value
                                            xlsxRowData.CapCodStampaDesc = sValue;

                                            // Aggiunge colonna se non presente nei campi Mosaico
                                            if (oColumnsCollection.ContainsKey(sParametroName) == false)
                                            {
                                                oColumnsCollection.Add(sParametroName, XlsxColumnsName.GetColumnNameByIndex(iColumnNextIndexAvailable++));
                                            }
                                        }

                                        // EPCodDesc
                                        sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementEPCodDesc);
                                        if (CSGlobals.GetElemParameterAsString(oEle, sParametroName, ref sValue) == true)
                                        {
                                            // Set value
                                            xlsxRowData.EPCodDesc = sValue;

                                            // Aggiunge colonna se non presente nei campi Mosaico
                                            if (oColumnsCollection.ContainsKey(sParametroName) == false)
                                            {
                                                oColumnsCollection.Add(sParametroName, XlsxColumnsName.GetColumnNameByIndex(iColumnNextIndexAvailable++));
                                            }
                                        }

                                        // CapCod
                                        sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCapCod);
                                        if (CSGlobals.GetElemParameterAsString(oEle, sParametroName, ref sValue) == true)
                                        {
                                            // Set value
                                            xlsxRowData.CapCod = sValue;

                                            // Aggiunge colonna se non presente nei campi Mosaico
                                            if (oColumnsCollection.ContainsKey(sParametroName) == false)
                                            {
                                                oColumnsCollection.Add(sParametroName, XlsxColumnsName.GetColumnNameByIndex(iColumnNextIndexAvailable++));
                                            }
                                        }

                                        // CapCodStampa
                                        sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCapCodStampa);
                                        if (CSGlobals.GetElemParameterAsString(oEle, sParametroName, ref sValue) == true)
                                        {
                                            // Set value
                                            xlsxRowData.CapCodStampa = sValue;

                                            // Aggiunge colonna se non presente nei campi Mosaico
                                            if (oColumnsCollection.ContainsKey(sParametroName) == false)
                                            {
                                                oColumnsCollection.Add(sParametroName, XlsxColumnsName.GetColumnNameByIndex(iColumnNextIndexAvailable++));
                                            }
                                        }

                                        // PrezzariRif
                                        sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementPrezzariRif);
                                        // An instance contributes nine Mosaico fields. The type
                                        // block below reads the same set except Commento.
                                        if (CSGlobals.GetElemParameterAsString(oEle, sParametroName, ref sValue) == true)
                                        {
                                            // Set value
                                            xlsxRowData.PrezzariRif = sValue;

                                            // Aggiunge colonna se non presente nei campi Mosaico
                                            if (oColumnsCollection.ContainsKey(sParametroName) == false)
                                            {
                                                oColumnsCollection.Add(sParametroName, XlsxColumnsName.GetColumnNameByIndex(iColumnNextIndexAvailable++));
                                            }
                                        }

                                        // Add collection of elements
                                        oDictXlsxRowData.Add(xlsxRowData.IfcGUID, xlsxRowData);
                                    }
                                }
                            }

                            // Type block: runs for each passing element whose type carries the
                            // Mosaico parameter, whether or not the instance block ran. One
                            // element can therefore yield both an instance row and a type row.
                            if (oEleTypeRevit != null && CSGlobals.GetMosaicoParameters(oEleTypeRevit, out Parameter oParamMosaicoType, IsElement: false) == true && oParamMosaicoType != null)
                            {
                                string sValueGuid = String.Empty;

                                // Type rows are keyed by IFC_TYPE_GUID in the same dictionary as
                                // instance GUIDs. Many instances of one type add the type row only
                                // once, on the first of them.
                                if (CSGlobals.GetElemParameterAsString(oEleTypeRevit, BuiltInParameter.IFC_TYPE_GUID, ref sValueGuid) == true)
                                {
                                    if (oDictXlsxRowData.ContainsKey(sValueGuid) == false)
                                    {
                                        // Create dictionay
                                        XlsxRowData xlsxRowData = new XlsxRowData();
                                        // For a type row, Id holds the type's own element id.
                                        xlsxRowData.Id = oEleTypeRevit.Id.ToString();
                                        xlsxRowData.IfcGUID = sValueGuid;
                                        xlsxRowData.Name = oEleTypeRevit.Name;
                                        // Type rows leave TypeName and CategoryName empty. Because
                                        // the write phase sorts by TypeName, these rows come
                                        // before instance rows that have a type name.
                                        xlsxRowData.TypeName = String.Empty;
                                        xlsxRowData.FamilyName = oEleTypeRevit.FamilyName;
                                        xlsxRowData.CategoryName = String.Empty;

                                        // EPCod
                                        sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.FamilyEPCod);
                                        // Values are read from the Family* parameter names but
                                        // stored under the Element* column names, so a type value
                                        // and an instance value of the same field share one
                                        // column. For example, a type with FamilyEPCod set creates
                                        // or reuses the ElementEPCod column.
                                        if (CSGlobals.GetElemParameterAsString(oEleTypeRevit, sParametroName, ref sValue) == true)
                                        {
                                            // Set value
                                            xlsxRowData.EPCod = sValue;

                                            // Aggiunge colonna se non presente nei campi Mosaico
                                            sColumnName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementEPCod);
                                            // The column key is the element-level name, not the
                                            // Family* name just read.
                                            if (oColumnsCollection.ContainsKey(sColumnName) == false)
                                            {
                                                oColumnsCollection.Add(sColumnName, XlsxColumnsName.GetColumnNameByIndex(iColumnNextIndexAvailable++));
                                            }
                                        }

                                        // Prezzari
                                        sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.FamilyPrezzari);
                                        // Same read-then-claim pattern as the instance block,
                                        // applied to the type.
                                        if (CSGlobals.GetElemParameterAsString(oEleTypeRevit, sParametroName, ref sValue) == true)
                                        {
                                            // Set value
                                            xlsxRowData.Prezzari = sValue;

                                            // Aggiunge colonna se non presente nei campi Mosaico
                                            sColumnName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementPrezzari);
                                            if (oColumnsCollection.ContainsKey(sColumnName) == false)
                                            {
                                                oColumnsCollection.Add(sColumnName, XlsxColumnsName.GetColumnNameByIndex(iColumnNextIndexAvailable++));
                                            }
                                        }


                                        // CapCodDesc
                                        sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.FamilyCapCodDesc);
                                        if (CSGlobals.GetElemParameterAsString(oEleTypeRevit, sParametroName, ref sValue) == true)
                                        {
                                            // Set value
                                            xlsxRowData.CapCodDesc = sValue;

                                            // Aggiunge colonna se non presente nei campi Mosaico
                                            sColumnName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCapCodDesc);
                                            if (oColumnsCollection.ContainsKey(sColumnName) == false)
                                            {
                                                oColumnsCollection.Add(sColumnName, XlsxColumnsName.GetColumnNameByIndex(iColumnNextIndexAvailable++));
                                            }
                                        }

                                        // CapCodStampaDesc
                                        sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.FamilyCapCodStampaDesc);
                                        if (CSGlobals.GetElemParameterAsString(oEleTypeRevit, sParametroName, ref sValue) == true)
                                        {
                                            // Set value
                                            xlsxRowData.CapCodStampaDesc = sValue;

                                            // Aggiunge colonna se non presente nei campi Mosaico
                                            sColumnName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCapCodStampaDesc);
                                            if (oColumnsCollection.ContainsKey(sColumnName) == false)
                                            {
                                                oColumnsCollection.Add(sColumnName, XlsxColumnsName.GetColumnNameByIndex(iColumnNextIndexAvailable++));
                                            }
                                        }

                                        // EPCodDesc
                                        sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.FamilyEPCodDesc);
                                        if (CSGlobals.GetElemParameterAsString(oEleTypeRevit, sParametroName, ref sValue) == true)
                                        {
                                            // Set value
                                            xlsxRowData.EPCodDesc = sValue;

                                            // Aggiunge colonna se non presente nei campi Mosaico
                                            sColumnName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementEPCodDesc);
                                            if (oColumnsCollection.ContainsKey(sColumnName) == false)
                                            {
                                                oColumnsCollection.Add(sColumnName, XlsxColumnsName.GetColumnNameByIndex(iColumnNextIndexAvailable++));
                                            }
                                        }

                                        // CapCod
                                        sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.FamilyCapCod);
                                        if (CSGlobals.GetElemParameterAsString(oEleTypeRevit, sParametroName, ref sValue) == true)
                                        {
                                            // Set value
                                            xlsxRowData.CapCod = sValue;

                                            // Aggiunge colonna se non presente nei campi Mosaico
                                            sColumnName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCapCod);
                                            if (oColumnsCollection.ContainsKey(sColumnName) == false)
                                            {
                                                oColumnsCollection.Add(sColumnName, XlsxColumnsName.GetColumnNameByIndex(iColumnNextIndexAvailable++));
                                            }
                                        }

                                        // CapCodStampa
                                        sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.FamilyCapCodStampa);
                                        if (CSGlobals.GetElemParameterAsString(oEleTypeRevit, sParametroName, ref sValue) == true)
                                        {
                                            // Set value
                                            xlsxRowData.CapCodStampa = sValue;

                                            // Aggiunge colonna se non presente nei campi Mosaico
                                            sColumnName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCapCodStampa);
                                            if (oColumnsCollection.ContainsKey(sColumnName) == false)
                                            {
                                                oColumnsCollection.Add(sColumnName, XlsxColumnsName.GetColumnNameByIndex(iColumnNextIndexAvailable++));
                                            }
                                        }

                                        // PrezzariRif
                                        sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.FamilyPrezzariRif);
                                        if (CSGlobals.GetElemParameterAsString(oEleTypeRevit, sParametroName, ref sValue) == true)
                                        {
                                            // Set value
                                            xlsxRowData.PrezzariRif = sValue;

                                            // Aggiunge colonna se non presente nei campi Mosaico
                                            sColumnName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementPrezzariRif);
                                            // Because the check uses the element-level name, a
                                            // column first claimed by a type row is reused by
                                            // later instance rows, and the other way round.
                                            if (oColumnsCollection.ContainsKey(sColumnName) == false)
                                            {
                                                oColumnsCollection.Add(sColumnName, XlsxColumnsName.GetColumnNameByIndex(iColumnNextIndexAvailable++));
                                            }
                                        }

                                        // Add collection of elements
                                        oDictXlsxRowData.Add(xlsxRowData.IfcGUID, xlsxRowData);
                                    }
                                }
                            }
                        }

                        // The bar advances for every list entry, including null and skipped ones.
                        oProgressDlg.progCtrl.Value = i++;

                        // Disegna la progressbar
                        if (i % 300 == 0 || i == oColStamperia.Count)
                        {
                            // Repaints are throttled to every 300 entries plus the final one. For
                            // 1000 entries they happen at 300, 600, 900 and 1000.
                            oProgressDlg.Update();
                        }
                    }
                }

                // Dispose
                oProgressDlg.Close();
                // The dialog is gone before the workbook is built, so the rest of the command runs
                // with no progress display.
                oProgressDlg.Dispose();


                // Xlsx
                excelEngine = new ExcelEngine();
                IApplication application = excelEngine.Excel;
                // The default version is set before the workbook is created, so the new workbook
                // uses the Xlsx format.
                application.DefaultVersion = ExcelVersion.Xlsx;

                // New file
                IWorkbook workbook = application.Workbooks.Create(1);
                // Create(1) makes a workbook with a single sheet, and every cell below goes to it.
                IWorksheet worksheet = workbook.Worksheets[0];

                // 1 based
                int iColumnLastIndex = oColumnsCollection.Count;

                // Columns name
                sParametroName = String.Empty;
                // Column letters were handed out as consecutive numbers starting at 1, so the map
                // count equals the last column index. Six fixed columns plus three Mosaico columns
                // give 9, which is letter I.
                sColumnName = String.Empty;

                // Init
                int iRowIndex = 2;
                // Data rows start at row 2. Row 1 holds the headers, which are written while row 2
                // is being filled.
                string cellString = String.Empty;


                // Rows are ordered by TypeName with the default string comparer, so rows with a
                // null or empty TypeName come first. OrderBy keeps the scan order among rows with
                // equal names.
                var sortedXlsxRowData_Values = oDictXlsxRowData.Values
                    .OrderBy(item => item.TypeName)
                    .ToList();

                // Loop
                foreach (XlsxRowData xlsxRowData in sortedXlsxRowData_Values)
                {
                    // Headers are written only while the first data row is filled, so an export
                    // with no rows leaves row 1 without header text.
                    if (iRowIndex == 2)
                    {
                        // Addresses are built as letter plus row number. With IfcGUID in column A,
                        // this gives A1 for the header and A2 for the first row.
                        cellString = $"{oColumnsCollection[XlsxColumnsName.IfcGUID]}{iRowIndex - 1}";
                        worksheet.Range[cellString].Text = XlsxColumnsName.IfcGUID;
                    }
                    cellString = $"{oColumnsCollection[XlsxColumnsName.IfcGUID]}{iRowIndex}";
                    worksheet.Range[cellString].Text = xlsxRowData.IfcGUID;

                    if (iRowIndex == 2)
                    {
                        cellString = $"{oColumnsCollection[XlsxColumnsName.CategoryName]}{iRowIndex - 1}";
                        worksheet.Range[cellString].Text = XlsxColumnsName.CategoryName;
                    }
                    cellString = $"{oColumnsCollection[XlsxColumnsName.CategoryName]}{iRowIndex}";
                    worksheet.Range[cellString].Text = xlsxRowData.CategoryName;

                    if (iRowIndex == 2)
                    {
                        cellString = $"{oColumnsCollection[XlsxColumnsName.FamilyName]}{iRowIndex - 1}";
                        worksheet.Range[cellString].Text = XlsxColumnsName.FamilyName;
                    }
                    cellString = $"{oColumnsCollection[XlsxColumnsName.FamilyName]}{iRowIndex}";
                    worksheet.Range[cellString].Text = xlsxRowData.FamilyName;

                    if (iRowIndex == 2)
                    {
                        cellString = $"{oColumnsCollection[XlsxColumnsName.TypeName]}{iRowIndex - 1}";
                        worksheet.Range[cellString].Text = XlsxColumnsName.TypeName;
                    }
                    cellString = $"{oColumnsCollection[XlsxColumnsName.TypeName]}{iRowIndex}";
                    worksheet.Range[cellString].Text = xlsxRowData.TypeName;

                    if (iRowIndex == 2)
                    {
                        cellString = $"{oColumnsCollection[XlsxColumnsName.Name]}{iRowIndex - 1}";
                        worksheet.Range[cellString].Text = XlsxColumnsName.Name;
                    }
                    cellString = $"{oColumnsCollection[XlsxColumnsName.Name]}{iRowIndex}";
                    worksheet.Range[cellString].Text = xlsxRowData.Name;

                    if (iRowIndex == 2)
                    {
                        cellString = $"{oColumnsCollection[XlsxColumnsName.Id]}{iRowIndex - 1}";
                        worksheet.Range[cellString].Text = XlsxColumnsName.Id;
                    }
                    cellString = $"{oColumnsCollection[XlsxColumnsName.Id]}{iRowIndex}";
                    // The six fixed columns are written for every row, whether it came from an
                    // instance or a type.
                    worksheet.Range[cellString].Text = xlsxRowData.Id;

                    // Commento
                    sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCommento);
                    // A Mosaico column is written only if the scan added it, and it is looked up
                    // by the same parameter name. A row whose field was never read writes its
                    // empty-string default, so that cell stays blank.
                    if (oColumnsCollection.TryGetValue(sParametroName, out sColumnName) == true)
                    {
                        if (iRowIndex == 2)
                        {
                            cellString = $"{sColumnName}{iRowIndex - 1}";
                            // The header text is the parameter name itself.
                            worksheet.Range[cellString].Text = sParametroName;
                        }
                        cellString = $"{sColumnName}{iRowIndex}";
                        worksheet.Range[cellString].Text = xlsxRowData.Commento;
                    }

                    // EPCod
                    sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementEPCod);
                    // Every lookup uses the Element* name, which also covers values that came from
                    // Family* type parameters.
                    if (oColumnsCollection.TryGetValue(sParametroName, out sColumnName) == true)
                    {
                        if (iRowIndex == 2)
                        {
                            sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementEPCod);
                            cellString = $"{sColumnName}{iRowIndex - 1}";
                            worksheet.Range[cellString].Text = sParametroName;
                        }
                        cellString = $"{sColumnName}{iRowIndex}";
                        worksheet.Range[cellString].Text = xlsxRowData.EPCod;
                    }

                    // Prezzari
                    sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementPrezzari);
                    if (oColumnsCollection.TryGetValue(sParametroName, out sColumnName) == true)
                    {
                        if (iRowIndex == 2)
                        {
                            cellString = $"{sColumnName}{iRowIndex - 1}";
                            worksheet.Range[cellString].Text = sParametroName;
                        }
                        cellString = $"{sColumnName}{iRowIndex}";
                        worksheet.Range[cellString].Text = xlsxRowData.Prezzari;
                    }

                    // CapCodDesc
                    sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCapCodDesc);
                    if (oColumnsCollection.TryGetValue(sParametroName, out sColumnName) == true)
                    {
                        if (iRowIndex == 2)
                        {
                            cellString = $"{sColumnName}{iRowIndex - 1}";
                            worksheet.Range[cellString].Text = sParametroName;
                        }
                        cellString = $"{sColumnName}{iRowIndex}";
                        worksheet.Range[cellString].Text = xlsxRowData.CapCodDesc;
                    }

                    // CapCodStampaDesc
                    sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCapCodStampaDesc);
                    if (oColumnsCollection.TryGetValue(sParametroName, out sColumnName) == true)
                    {
                        if (iRowIndex == 2)
                        {
                            cellString = $"{sColumnName}{iRowIndex - 1}";
                            worksheet.Range[cellString].Text = sParametroName;
                        }
                        cellString = $"{sColumnName}{iRowIndex}";
                        worksheet.Range[cellString].Text = xlsxRowData.CapCodStampaDesc;
                    }

                    // EPCodDesc
                    sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementEPCodDesc);
                    if (oColumnsCollection.TryGetValue(sParametroName, out sColumnName) == true)
                    {
                        if (iRowIndex == 2)
                        {
                            cellString = $"{sColumnName}{iRowIndex - 1}";
                            worksheet.Range[cellString].Text = sParametroName;
                        }
                        cellString = $"{sColumnName}{iRowIndex}";
                        worksheet.Range[cellString].Text = xlsxRowData.EPCodDesc;
                    }

                    // CapCod
                    sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCapCod);
                    if (oColumnsCollection.TryGetValue(sParametroName, out sColumnName) == true)
                    {
                        if (iRowIndex == 2)
                        {
                            cellString = $"{sColumnName}{iRowIndex - 1}";
                            worksheet.Range[cellString].Text = sParametroName;
                        }
                        cellString = $"{sColumnName}{iRowIndex}";
                        worksheet.Range[cellString].Text = xlsxRowData.CapCod;
                    }

                    // CapCodStampa
                    sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementCapCodStampa);
                    if (oColumnsCollection.TryGetValue(sParametroName, out sColumnName) == true)
                    {
                        if (iRowIndex == 2)
                        {
                            cellString = $"{sColumnName}{iRowIndex - 1}";
                            worksheet.Range[cellString].Text = sParametroName;
                        }
                        cellString = $"{sColumnName}{iRowIndex}";
                        worksheet.Range[cellString].Text = xlsxRowData.CapCodStampa;
                    }

                    // PrezzariRif
                    sParametroName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.ElementPrezzariRif);
                    if (oColumnsCollection.TryGetValue(sParametroName, out sColumnName) == true)
                    {
                        if (iRowIndex == 2)
                        {
                            cellString = $"{sColumnName}{iRowIndex - 1}";
                            worksheet.Range[cellString].Text = sParametroName;
                        }
                        cellString = $"{sColumnName}{iRowIndex}";
                        worksheet.Range[cellString].Text = xlsxRowData.PrezzariRif;
                    }

                    // After the loop iRowIndex is one past the last data row, hence the -1 in the
                    // ranges below.
                    iRowIndex++;
                }

                // Table
                IListObject table = worksheet.ListObjects.Create("Table1", worksheet[$"A1:{XlsxColumnsName.GetColumnNameByIndex(iColumnLastIndex)}{iRowIndex - 1}"]);
                // The table spans from A1 to the last column letter and the last data row; with 8
                // columns and 5 rows that is A1:H6. The style is applied after the table is
                // created over the filled cells.
                table.BuiltInTableStyle = TableBuiltInStyles.TableStyleLight11;
                // Autofit runs after every value is in place, so the widths match the written
                // text.
                worksheet.UsedRange.AutofitColumns();

                // Se esistono le colonne dei campi Mosaico le sblocca per l'edit e imposta la protezione su tutta la worksheet
                if (iColumnLastIndex >= iColumnIndex)
                {
                    // Reached only when at least one Mosaico column exists, meaning the map holds
                    // more than six entries. The range covers the data rows from the first Mosaico
                    // column (G, index 7) to the last one. The header row and the six fixed
                    // columns keep their default locked style.
                    cellString = $"{XlsxColumnsName.GetColumnNameByIndex(iColumnIndex)}2:{XlsxColumnsName.GetColumnNameByIndex(iColumnLastIndex)}{iRowIndex - 1}";
                    worksheet.Range[cellString].CellStyle.Locked = false;

                    // Protection applies only to locked cells, so after this the user can edit
                    // just the unlocked Mosaico range.
                    worksheet.Protect("", ExcelSheetProtection.All);
                }

                // Cancelling the dialog leaves FileName empty, and the test below then skips both
                // saving and opening.
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "Xlsx File|*.xlsx";
                saveFileDialog.Title = "Salva Xlsx File";
                saveFileDialog.ShowDialog();

                // If the file name is not an empty string open the file
                if (saveFileDialog.FileName != "")
                {
                    // Salvo file
                    string fileSalvataggio = saveFileDialog.FileName;
                    // FileMode.Create overwrites an existing file of the same name. The using
                    // block closes the stream before the file is opened below.
                    using (FileStream fs = new FileStream(fileSalvataggio, FileMode.Create, FileAccess.Write))
                    {
                        workbook.SaveAs(fs);
                    }

                    // Apro file
                    System.Diagnostics.Process processStart = new System.Diagnostics.Process()
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            UseShellExecute = true,
                            FileName = fileSalvataggio
                        }
                    };
                    // UseShellExecute opens the saved file with whatever program the shell
                    // associates with its extension.
                    processStart.Start();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a save or open error, ends the command as Failed with its
                // message.
                oProgressDlg.Dispose();
                // message carries the exception text back to Revit along with the Failed result.
                message = ex.Message;
                return Autodesk.Revit.UI.Result.Failed;
            }
            finally
            {
                // Runs on success and on failure. The workbook lives inside the engine, so it is
                // released here, after saving.
                excelEngine?.Dispose();
            }

            // Returned both when the file was saved and when the save dialog was cancelled.
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        #endregion

        #region Implementation of IExternalCommandAvailability

        /// <summary>
        /// Keeps the command disabled until CSCmdInit reports initialization. The application and
        /// category arguments are not used.
        /// </summary>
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
