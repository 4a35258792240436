/*
 * Exports the selected elements to a Latin-1 text file and hands its path to the Mosaico server
 * for assignment. The selection is first widened with the subcomponents of top-level family
 * instances and the members of stacked walls. Each element then becomes one fixed-length record,
 * built from the document cache when the element is known or computed fresh when it is not.
 * Document-wide sections follow the records. On server reply 1 the processed ids become protected,
 * which disables the command until ClearProtectedElements runs. UpdateDocument later reads a file
 * at the same path, in a different record layout, and writes the returned codes into element and
 * type parameters inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using System.Text;
using System.Linq;
using System.Diagnostics;


namespace ReviLink2k25n
{
  /// <summary>
  /// Execute opens no transaction and only writes a file, while UpdateDocument opens and commits
  /// its own Transaction, as manual mode requires.
  /// </summary>
  [Transaction(TransactionMode.Manual)]
  [Regeneration(RegenerationOption.Manual)]
  class CSCmdAssocia : IExternalCommand, IExternalCommandAvailability
  {
    /// <summary>
    /// A static initializer creates one temporary file per load of the class. Every run of Execute
    /// overwrites it, and UpdateDocument reads from the same path.
    /// </summary>
    internal static string _strFileName = Path.GetTempFileName();
    /// <summary>
    /// Riferimenti agli elementi del disegno che non possono essere rimossi dallo strumento di selezione
    /// </summary>
    static List<ElementId> _protectedElements = new List<ElementId>();

    /// <summary>
    /// Returns Succeeded when there is no document or no selection, or when no record was written.
    /// Returns Cancelled when the server reply is neither 1 nor 3, and Failed with the exception
    /// message when anything throws.
    /// </summary>
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
      Result res = Result.Succeeded;

      try
      {
        // Refreshed from commandData on every run, so the calls below work on the current
        // application, document and selection.
        CSGlobals.UIRevitApp = commandData.Application;
        CSGlobals.RevitApp = CSGlobals.UIRevitApp.Application; // Due Application perchè probabilmente da Revit 2017 l'avevano fatto diventare statico 

        CSGlobals.UIRevitDoc = commandData.Application.ActiveUIDocument;
        CSGlobals.RevitSel = CSGlobals.UIRevitDoc.Selection;

        // With no active document or an empty selection nothing is written and the result stays
        // Succeeded.
        if (CSGlobals.ActiveDocument != null && CSGlobals.RevitSel != null && CSGlobals.RevitSel.GetElementIds().Count > 0)
        {
          // docCache may be null; every element is then treated as unknown and goes through the
          // fresh-computation branch.
          CSCache.CSDocCache docCache = CSGlobals.RL._Cache.GetOrCreateCachedDoc(CSGlobals.ActiveDocument);
          CSCache.CSElemCache elemCache = null;

          // Levels and phases are serialized before the element records. Worksets, materials and
          // layers are gathered during the loop and serialized after the element list.
          CSMosDocLivInfos docLivInfos = new CSMosDocLivInfos();
          docLivInfos.LoadListaLivelli(CSGlobals.ActiveDocument);

          CSMosDocFaseInfos docFaseInfos = new CSMosDocFaseInfos();
          docFaseInfos.LoadListaFasi(CSGlobals.ActiveDocument);

          CSMosDocWorksetInfos worksetInfos = new CSMosDocWorksetInfos(CSGlobals.ActiveDocument);

          CSMosDocParInfos parInfos = new CSMosDocParInfos();
          parInfos.LoadListaParametriText(CSGlobals.ActiveDocument);

          CSMosDocMaterialInfos matInfos = new CSMosDocMaterialInfos(CSGlobals.ActiveDocument);

          CSMosDocCompoundStructureLayerInfos layersInfos = new CSMosDocCompoundStructureLayerInfos(CSGlobals.ActiveDocument);

          // Collects unknown elements whose originals span several types, families or categories;
          // they get no record and are listed together in one warning after the file is closed.
          List<ElementId> originalElemsNotOk = new List<ElementId>();

          // UpdateDocument reads with the same code page, so changing it here means changing it
          // there too.
          var encoding = Encoding.GetEncoding(1252); // Latin-1 Western European
          // Append is false, so content left over from a previous run is discarded.
          using (StreamWriter sw = new StreamWriter(_strFileName, false, encoding))
          {
            docLivInfos.SerializeTo(sw);
            docFaseInfos.SerializeTo(sw);

            // Becomes true once any element record is written, and only then is the server called.
            bool bElemOk = false;
            int nNumElement = 0;

            // Recupera elementi del progetto selezionati

            var setElementsToProcess = new HashSet<ElementId>(CSGlobals.RevitSel.GetElementIds());

            // Aggiunge elementi alla selezione e rimuove le copie (case di compound structure, famiglie agganciate,...) 

            setElementsToProcess.UnionWith(
              new FilteredElementCollector(CSGlobals.ActiveDocument, setElementsToProcess).
              OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(a => a.SuperComponent == null).
              SelectMany(a => a.GetSubComponentIds()));

            // This second union runs over the set already widened by the first one, so stacked
            // walls reached through subcomponents are expanded too. For example, selecting a
            // stacked wall together with one of its members adds the remaining members, and the
            // HashSet keeps the selected member only once.
            setElementsToProcess.UnionWith(
              new FilteredElementCollector(CSGlobals.ActiveDocument, setElementsToProcess).
              OfClass(typeof(Wall)).Cast<Wall>().Where(a => a.IsStackedWall).
              SelectMany(a => a.GetStackedWallMemberIds()));

            // Makes the group warning appear at most once per run; once true, the checks are
            // skipped. The offending elements are still processed.
            bool bAlertGroups = false;

            foreach (ElementId elemid in setElementsToProcess)
            {
              nNumElement++;

              Element elem = CSGlobals.ActiveDocument.GetElement(elemid);

              if (!bAlertGroups)
              {
                // A GroupId of InvalidElementId has IntegerValue -1, so a value of zero or more
                // marks an element that belongs to a group.
                if (elem is Autodesk.Revit.DB.Group || elem.GroupId.IntegerValue >= 0)
                {
                  bAlertGroups = true;
                }
                if (elem is Wall)
                {
                  // The stacked-wall expansion adds members to the set, so selecting any stacked
                  // wall always triggers this warning.
                  if ((elem as Wall).IsStackedWall || (elem as Wall).IsStackedWallMember)
                  {
                    bAlertGroups = true;
                  }
                }
                if (bAlertGroups)
                {
                  MessageBox.Show("Non è possibile assegnare alle istanze interne ad un gruppo o a un muro sovrapposto. Assegnare al tipo o scomporre gli elementi", "Mosaico - ReMo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
              }

              // Reset on each pass so that a miss in the cache never reuses the entry of the
              // previous element.
              elemCache = null;
              if (docCache != null)
              {
                elemCache = docCache.GetCachedElem(elem);
              }

              // Both branches write the same layout. The fields are, in order: "1", UniqueId, Id,
              // comment, family name, categories, level, created phase, demolished phase, workset,
              // element parameters, material ids, Mosaico parameters closed by "0", four element
              // lines, a type line, the type name and four type lines.
              if (elemCache != null)
              {
                // Aggiunge elemento conosciuto gia associato

                bElemOk = true;

                sw.WriteLine("1");
                sw.WriteLine(elem.UniqueId);

                string strId = elem.Id.ToString();
                sw.WriteLine(strId);

                string strCommento = "";
                CSGlobals.GetElemParameterAsString(elem, CSCache.PCommentoElem, ref strCommento);
                sw.WriteLine(strCommento);

                sw.WriteLine(elemCache._strNomeFamiglia == null ? "" : elemCache._strNomeFamiglia);

                elemCache._originalInfo.SerializeCategoriesTo(sw);

                // Every path writes exactly one line: the level UniqueId, the UniqueId of a
                // level-type host for TEIFI instances, or an empty line. This keeps the record
                // length fixed.
                if (!elem.LevelId.Equals(ElementId.InvalidElementId))
                {
                  Element elemLev = elem.Document.GetElement(elem.LevelId);
                  sw.WriteLine(elemLev == null || String.IsNullOrEmpty(elemLev.UniqueId) ? "" : elemLev.UniqueId); 
                }
                else
                {
                  // Caso porte e finestre:  il valore di default è ereditato dall'elemento ospitante (Level)

                  bool bfoundLev = false;
                  if (elemCache._ElemTipo == CSGlobals.TipoElemento.TEIFI)
                  {
                    FamilyInstance fi = (FamilyInstance)elem;
                    if (fi.Host != null && CSGlobals.GetTipoElemento(fi.Host) == CSGlobals.TipoElemento.TEL)
                    {
                      sw.WriteLine(fi.Host.UniqueId);
                      bfoundLev = true;
                    }
                  }
                  if (!bfoundLev)
                  {
                    sw.WriteLine("");
                  }
                }

                // The phase is written only when it is set and valid for the element; otherwise
                // the line is left empty.
                if (elem.CreatedPhaseId != ElementId.InvalidElementId && elem.IsPhaseCreatedValid(elem.CreatedPhaseId))
                {
                  sw.WriteLine(elem.CreatedPhaseId.ToString());
                }
                else
                {
                  sw.WriteLine("");
                }

                if (elem.DemolishedPhaseId != ElementId.InvalidElementId && elem.IsPhaseDemolishedValid(elem.DemolishedPhaseId))
                {
                  sw.WriteLine(elem.DemolishedPhaseId.ToString());
                }
                else
                {
                  sw.WriteLine("");
                }

                // The workset is also registered in worksetInfos, so the workset section lists
                // only the worksets used by written elements.
                if (elem.WorksetId != WorksetId.InvalidWorksetId)
                {
                  sw.WriteLine(elem.WorksetId.ToString());
                  worksetInfos.AddWorkset(elem.WorksetId);
                }
                else
                {
                  sw.WriteLine("");
                }

                // Element parameters are matched against the document-level text parameter list
                // loaded before the loop.
                CSMosElmParInfos elemParInfos = new CSMosElmParInfos();
                elemParInfos.LoadListaParametri(elem, parInfos);
                elemParInfos.SerializeTo(sw);

                // matInfos accumulates materials over all elements for the closing section, while
                // the fresh elemMatInfos below yields only this element's material ids on a single
                // line.
                matInfos.AddMaterials(elem);         // aggiorna il mio dictionary

                CSMosDocMaterialInfos elemMatInfos = new CSMosDocMaterialInfos(CSGlobals.ActiveDocument);
                elemMatInfos.AddMaterials(elem);
                string strMatIdList = elemMatInfos.MaterialIdsToString();
                sw.WriteLine(strMatIdList);

                if (elem is Wall)
                {
                  // Only walls contribute compound-structure layers.
                  layersInfos.AddLayers(elem);
                }

                // Each parameter is written as "1", name and value. A decimal comma becomes a dot,
                // so a value printing "2,5" is written "2.5", and a null value gives an empty
                // line.
                foreach (RevitPropInfo2 pInfo in elemCache.ParametriMosaico)
                {
                  sw.WriteLine("1");

                  sw.WriteLine(pInfo.strPName);

                  string value = pInfo.objPValue == null ? "" : pInfo.objPValue.ToString();
                  value = value.Replace(",", ".");

                  sw.WriteLine(pInfo.objPValue == null ? "" : value);
                }

                sw.WriteLine("0");   // fine dei parametri di mosaico, nessun parametro IFC

                // Four element info lines, then the UniqueId of the type.
                sw.WriteLine(elemCache._InfosE.ArtsToString());
                sw.WriteLine(elemCache._InfosE.CapsToString());
                sw.WriteLine(elemCache._InfosE.SicsToString());
                sw.WriteLine(elemCache._InfosE.MansToString());

                sw.WriteLine(elemCache._UniqueIdTipo);

                string strTipo = elemCache._originalInfo.TypeName();
                sw.WriteLine(strTipo);

                sw.WriteLine(elemCache._InfosT.ArtsToString());
                sw.WriteLine(elemCache._InfosT.CapsToString());
                sw.WriteLine(elemCache._InfosT.SicsToString());
                sw.WriteLine(elemCache._InfosT.MansToString());
              }
              else
              {
                CSGlobals.TipoElemento eType = CSGlobals.GetTipoElemento(elem);

                // Elements that are neither cached nor associable are skipped silently: they get
                // no record and do not appear in the warning.
                if (CSGlobals.IsElementoAssociable(elem))
                {
                  // Aggiunge elemento NON conosciuto

                  bElemOk = true;

                  List<RevitPropInfo2> listPropInfos = new List<RevitPropInfo2>();
                  String strFormArts = "";
                  String strFormCaps = "";
                  String strCodicePredef = "";
                  String strFamName = "";
                  bool bTypeCaricaOk = false;
                  bool bTypeEnergOk = false;
                  bool bHasArtCodProg = false;
                  bool bHasArtCodTip = false;

                  CSElemOriginalInfo originalInfo = null;

                  // Fills listPropInfos and the ref values; originalInfo is dereferenced straight
                  // after this call.
                  CSCache.CSElemCache.GetMosaicoAssocData(CSGlobals.ActiveDocument, elem, eType, listPropInfos,
                    ref strFamName, ref strCodicePredef, ref bTypeCaricaOk, ref bTypeEnergOk, ref strFormArts, ref strFormCaps,
                    ref bHasArtCodProg, ref bHasArtCodTip, ref originalInfo);

                  // A non-homogeneous element is left out of the file but still belongs to the set
                  // that becomes protected on reply 1.
                  if (!originalInfo.HasHomogeneousOriginalElements())
                  {
                    originalElemsNotOk.Add(elem.Id);
                  }
                  else
                  {
                    sw.WriteLine("1");
                    sw.WriteLine(elem.UniqueId);

                    string strId = elem.Id.ToString();
                    sw.WriteLine(strId);

                    string strCommento = "";
                    CSGlobals.GetElemParameterAsString(elem, CSCache.PCommentoElem, ref strCommento);
                    sw.WriteLine(strCommento);

                    sw.WriteLine(strFamName);

                    originalInfo.SerializeCategoriesTo(sw);

                    if (!elem.LevelId.Equals(ElementId.InvalidElementId))
                    {
                      Element elemLev = elem.Document.GetElement(elem.LevelId);
                      sw.WriteLine(elemLev == null || String.IsNullOrEmpty(elemLev.UniqueId) ? "" : elemLev.UniqueId);
                    }
                    else
                    {
                      // Caso porte e finestre:  il valore di default è ereditato dall'elemento ospitante (Level)

                      bool bfoundLev = false;
                      if (eType == CSGlobals.TipoElemento.TEIFI)
                      {
                        FamilyInstance fi = (FamilyInstance)elem;
                        if (fi.Host != null && CSGlobals.GetTipoElemento(fi.Host) == CSGlobals.TipoElemento.TEL)
                        {
                          sw.WriteLine(fi.Host.UniqueId);
                          bfoundLev = true;
                        }
                      }
                      if (!bfoundLev)
                      {
                        sw.WriteLine("");
                      }
                    }

                    if (elem.CreatedPhaseId != ElementId.InvalidElementId && elem.IsPhaseCreatedValid(elem.CreatedPhaseId))
                    {
                      sw.WriteLine(elem.CreatedPhaseId.ToString());
                    }
                    else
                    {
                      sw.WriteLine("");
                    }

                    if (elem.DemolishedPhaseId != ElementId.InvalidElementId && elem.IsPhaseDemolishedValid(elem.DemolishedPhaseId))
                    {
                      sw.WriteLine(elem.DemolishedPhaseId.ToString());
                    }
                    else
                    {
                      sw.WriteLine("");
                    }

                    if (elem.WorksetId != WorksetId.InvalidWorksetId)
                    {
                      sw.WriteLine(elem.WorksetId.ToString());
                      worksetInfos.AddWorkset(elem.WorksetId);
                    }
                    else
                    {
                      sw.WriteLine("");
                    }

                    CSMosElmParInfos elemParInfos = new CSMosElmParInfos();
                    elemParInfos.LoadListaParametri(elem, parInfos);
                    elemParInfos.SerializeTo(sw);

                    matInfos.AddMaterials(elem);         // aggiorna il mio dictionary

                    CSMosDocMaterialInfos elemMatInfos = new CSMosDocMaterialInfos(CSGlobals.ActiveDocument);
                    elemMatInfos.AddMaterials(elem);
                    string strMatIdList = elemMatInfos.MaterialIdsToString();
                    sw.WriteLine(strMatIdList);

                    if (elem is Wall)
                    {
                      layersInfos.AddLayers(elem);
                    }

                    foreach (RevitPropInfo2 pInfo in listPropInfos)
                    {
                      sw.WriteLine("1");

                      sw.WriteLine(pInfo.strPName);

                      string value = pInfo.objPValue == null ? "" : pInfo.objPValue.ToString();
                      value = value.Replace(",", ".");

                      sw.WriteLine(pInfo.objPValue == null ? "" : value);
                    }

                    sw.WriteLine("0"); // fine dei parametri di mosaico, nessun parametro IFC

                    // Empty placeholders keep this record the same length as a cached one.
                    sw.WriteLine(""); // _InfosE.ArtsToString()
                    sw.WriteLine(""); // _InfosE.CapsToString()
                    sw.WriteLine(""); // _InfosE.SicsToString()
                    sw.WriteLine(""); // _InfosE.MansToString()

                    // In this branch the type line holds the predefined code, whereas the cached
                    // branch writes the type UniqueId here.
                    sw.WriteLine(strCodicePredef);

                    string strTipo = originalInfo.TypeName();
                    sw.WriteLine(strTipo);

                    sw.WriteLine(""); // _InfosT.ArtsToString()  
                    sw.WriteLine(""); // _InfosT.CapsToString()
                    sw.WriteLine(""); // _InfosT.SicsToString()
                    sw.WriteLine(""); // _InfosT.MansToString()
                  }
                }
              }
            }

            // A "0" in place of a record's leading "1" ends the element list.
            sw.WriteLine("0"); // fine degli elementi

            worksetInfos.SerializeTo(sw);
            parInfos.SerializeTo(sw);
            matInfos.SerializeTo(sw);
            layersInfos.SerializeTo(sw);
            sw.WriteLine("0"); // fine del file

            // Closed explicitly, before the server reads the file, so that all content is flushed
            // to disk.
            sw.Close();

            if (originalElemsNotOk.Any())
            {
              MessageBox.Show("Sono stati ignorati alcuni elementi che appartengono a più tipi, famiglie o categorie. ID:" + string.Join(",", originalElemsNotOk), "Mosaico - ReMo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // When no record was written the server is not called and the result stays Succeeded.
            if (bElemOk)
            {
              uint nReply = 0;
              try
              {
                // An exception ends the command as Failed, with its message.
                CSGlobals.RL._ReviServer.AssignDataToElems(_strFileName, ref nReply);
              }
              catch (Exception excp)
              {
                // The assertion passes the message to the trace listeners, then the bare throw
                // rethrows the exception with its stack intact.
                Trace.Assert(false, excp.Message);
                throw;
              }

              // nReply stays 0 if the server does not set it, and 0 falls to the default case,
              // Cancelled. Reply 3 succeeds without protecting anything.
              switch (nReply)
              {
                // The whole widened set is protected, including elements that got no record. Once
                // the list is non-empty, IsCommandAvailable returns false.
                case 1:
                  // Assegnamento ok, iscrive gli elementi alla lista di quelli selezionabili
                  _protectedElements.AddRange(setElementsToProcess);
                  // Aggiunge l'ascoltatore per i report di Excel
                  CSGlobals.RL.InitFileWatcher(_strFileName, CSGlobals.ActiveDocument.Title);
                  break;
                case 3:
                  break;
                default:
                  res = Result.Cancelled;
                  break;
              }
            } // else res is Result.Succeeded
          }
        }
      }
      catch (Exception ex)
      {
        // Revit shows this message to the user when the command returns Failed.
        message = ex.Message;
        res = Result.Failed; // da ignorare
      }

      return res;
    }   // Execute

    /// <summary>
    /// Reads records that start with "1", each followed by twenty lines: ten for the type (GUID,
    /// code, eight strings) and ten for the element in the same order. Any other line is skipped.
    /// The method returns Succeeded unless an exception escapes, which leaves the transaction
    /// rolled back.
    /// </summary>
    public static Result UpdateDocument(CSCache.CSDocCache docCache)
    {
      // Disposed at the end: a reading that throws leaves it rolled back, not open.
      using Transaction transaction = new Transaction(CSGlobals.ActiveDocument, "CSCmdAssocia");
      // Parameter writes, regeneration and auto-join all happen inside this one transaction.
      transaction.Start();

      bool bRefreshCache = false;

      // string.Replace swaps the whole two-character sequence, not each character. For example
      // "A;|B" becomes "A \nB", while a lone ";" is left unchanged.
      string delimitersReceived = ";|";
      string delimitersMissed = " \n";

      var encoding = Encoding.GetEncoding(1252); // Latin-1 Western European

      using (StreamReader sr = new StreamReader(_strFileName, encoding))
      {
        while (!sr.EndOfStream)
        {
          string strData = sr.ReadLine();

          if (strData == "1")
          {
            string strTipGUID = sr.ReadLine();
            string strTipArtCodProgPrz = sr.ReadLine();

            // A missing line makes ReadLine return null and Replace throw; the exception leaves
            // this method without committing, and the transaction is rolled back.
            string strCodPredef = sr.ReadLine().Replace(delimitersReceived, delimitersMissed);               // Famiglie
            string strTipPrezzari = sr.ReadLine().Replace(delimitersReceived, delimitersMissed);
            string strTipPrezzariRif = sr.ReadLine().Replace(delimitersReceived, delimitersMissed);

            string strCodProgDescErr = sr.ReadLine().Replace(delimitersReceived, delimitersMissed);
            string strCaricamentiCodDescErr = sr.ReadLine().Replace(delimitersReceived, delimitersMissed);
            string strCaricamentiCodStampaDescErr = sr.ReadLine().Replace(delimitersReceived, delimitersMissed);
            string strCaricamentiCodErr = sr.ReadLine().Replace(delimitersReceived, delimitersMissed);
            string strCaricamentiCodStampaErr = sr.ReadLine().Replace(delimitersReceived, delimitersMissed);

            string eGUID = sr.ReadLine();
            string strEArtCodProgPrz = sr.ReadLine();

            string eCodPredef = sr.ReadLine().Replace(delimitersReceived, delimitersMissed);
            string strEPrezzari = sr.ReadLine().Replace(delimitersReceived, delimitersMissed);
            string strEPrezzariRif = sr.ReadLine().Replace(delimitersReceived, delimitersMissed);

            string eCodProgDescErr = sr.ReadLine().Replace(delimitersReceived, delimitersMissed);
            string eCaricamentiCodDescErr = sr.ReadLine().Replace(delimitersReceived, delimitersMissed);
            string eCaricamentiCodStampaDescErr = sr.ReadLine().Replace(delimitersReceived, delimitersMissed);
            string eCaricamentiCodErr = sr.ReadLine().Replace(delimitersReceived, delimitersMissed);
            string eCaricamentiCodStampaErr = sr.ReadLine().Replace(delimitersReceived, delimitersMissed);

            // Per record, keeps an element and a type that share a UniqueId from being processed
            // twice. Ids not found in the document are added as well.
            Dictionary<string, bool> dictEle = new Dictionary<string, bool>();

            // Pass 0 handles the element and pass 1 handles the type. GetMosaicoParameters is told
            // which of the two it is looking at through its last argument.
            for (int nWork = 0; nWork < 2; nWork++)
            {
              string strE = "";
              string strArtCodProgPrz = "";
              if (nWork == 0)
              {
                strE = eGUID;
                strArtCodProgPrz = strEArtCodProgPrz;
              }
              else
              {
                strE = strTipGUID;
                strArtCodProgPrz = strTipArtCodProgPrz;
              }

              if (!string.IsNullOrEmpty(strE)) // In tutti e due i  casi deve essere eGUID non vuoto
              {
                if (!dictEle.ContainsKey(strE))
                {
                  Autodesk.Revit.DB.Element elem = CSGlobals.ActiveDocument.GetElement(strE);
                  Autodesk.Revit.DB.Parameter pInfo = null;
                  if (elem != null && CSGlobals.GetMosaicoParameters(elem, out pInfo, nWork == 0))
                  {
                    string strPOld = pInfo.AsString();
                    // A null old value counts as "", so null versus "" is not a change. A
                    // read-only parameter is not set, but the cache is still invalidated.
                    if ((string.IsNullOrEmpty(strPOld) ? "" : strPOld) != strArtCodProgPrz)
                    {
                      if (!pInfo.IsReadOnly)
                      {
                        pInfo.Set(strArtCodProgPrz);
                      }

                      if (!bRefreshCache)
                      {
                        // A changed element clears its own cache entry. A changed type is passed
                        // to SetCachedElemsOfType only when it really is an ElementType.
                        if (nWork < 1)
                        {
                          docCache.SetCachedElem(CSGlobals.ActiveDocument, elem, null);
                        }
                        else if (elem is ElementType)
                        {
                          docCache.SetCachedElemsOfType(CSGlobals.ActiveDocument, elem as ElementType);
                        }
                      }
                    }

                    if (nWork == 0)
                    {
                      // SetParamMosaicoCosto is called only when the element had no code before
                      // this assignment.
                      if (strPOld == null || !strPOld.Any())
                      { 
                        CSGlobals.SetParamMosaicoCosto(elem, null);
                      }
                    }

                    // The element pass writes the Element* fields and the type pass the Family*
                    // fields, each taking the values read for its half of the record.
                    if (nWork == 0)
                    {
                      CSGlobals.SetMosaicoParameter(elem, ParametriMosaicoBit.ElementEPCod, eCodPredef);
                      CSGlobals.SetMosaicoParameter(elem, ParametriMosaicoBit.ElementPrezzari, strEPrezzari);
                      CSGlobals.SetMosaicoParameter(elem, ParametriMosaicoBit.ElementPrezzariRif, strEPrezzariRif);
                      CSGlobals.SetMosaicoParameter(elem, ParametriMosaicoBit.ElementEPCodDesc, eCodProgDescErr);
                      CSGlobals.SetMosaicoParameter(elem, ParametriMosaicoBit.ElementCapCodDesc, eCaricamentiCodDescErr);
                      CSGlobals.SetMosaicoParameter(elem, ParametriMosaicoBit.ElementCapCodStampaDesc, eCaricamentiCodStampaDescErr);
                      CSGlobals.SetMosaicoParameter(elem, ParametriMosaicoBit.ElementCapCod, eCaricamentiCodErr);
                      CSGlobals.SetMosaicoParameter(elem, ParametriMosaicoBit.ElementCapCodStampa, eCaricamentiCodStampaErr);
                    }
                    else
                    {
                      CSGlobals.SetMosaicoParameter(elem, ParametriMosaicoBit.FamilyEPCod, strCodPredef);
                      CSGlobals.SetMosaicoParameter(elem, ParametriMosaicoBit.FamilyPrezzari, strTipPrezzari);
                      CSGlobals.SetMosaicoParameter(elem, ParametriMosaicoBit.FamilyPrezzariRif, strTipPrezzariRif);
                      CSGlobals.SetMosaicoParameter(elem, ParametriMosaicoBit.FamilyEPCodDesc, strCodProgDescErr);
                      CSGlobals.SetMosaicoParameter(elem, ParametriMosaicoBit.FamilyCapCodDesc, strCaricamentiCodDescErr);
                      CSGlobals.SetMosaicoParameter(elem, ParametriMosaicoBit.FamilyCapCodStampaDesc, strCaricamentiCodStampaDescErr);
                      CSGlobals.SetMosaicoParameter(elem, ParametriMosaicoBit.FamilyCapCod, strCaricamentiCodErr);
                      CSGlobals.SetMosaicoParameter(elem, ParametriMosaicoBit.FamilyCapCodStampa, strCaricamentiCodStampaErr);
                    }
                  }
                  dictEle.Add(strE, true);
                }
              }
            } // for
          }
        }
        // The file is closed before Regenerate and AutoJoinElements run in the still-open
        // transaction.
        sr.Close();

        CSGlobals.ActiveDocument.Regenerate();
        CSGlobals.ActiveDocument.AutoJoinElements();
      }
      if (transaction != null && transaction.HasStarted())
      {
        // When the commit rolls back, the whole document cache is dropped so it is rebuilt from
        // the model. The method still returns Succeeded.
        if (transaction.Commit() == TransactionStatus.RolledBack || bRefreshCache)
        {
          // Commit non riuscito oppure la cache non è aggiornata
          CSGlobals.RL._Cache.RemoveCacheDoc(CSGlobals.ActiveDocument);
        }
      }

      return Result.Succeeded;
    }

    public static bool AnyProtectedElement()
    {
      if (_protectedElements.Any())
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Emptying the list makes the command available again.
    /// </summary>
    public static void ClearProtectedElements()
    {
      _protectedElements.Clear();
    }

    /// <summary>
    /// True when the element was sent to Mosaico with the last assignment and its answer is pending.
    /// </summary>
    public static bool IsProtectedElement(ElementId id)
    {
      // List.Contains is a linear scan over every protected id, including the expanded
      // subcomponents and stacked-wall members.
      return _protectedElements.Contains(id);
    }

    /// <summary>
    /// Available only when the add-in is initialized, a UI document is active, no assignment is
    /// pending and the selection is not empty.
    /// </summary>
    public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
    {
      if (!CSCmdInit.IsInitialized())
      {
        return false;
      }

      if (applicationData.ActiveUIDocument== null)
      {
        return false;
      }

      if (AnyProtectedElement())
      {
        return false;
      }

      return applicationData.ActiveUIDocument.Selection.GetElementIds().Count > 0;
    }
  } // class CSCmdAssocia
} // namespace ReviLink2k25n
