/*
 * Builds the list of a document's phases and writes each phase's element id and name as line-based
 * records. LoadListaFasi clears the list, wraps every phase in a CSMosDocFaseInfo and keeps only
 * the named ones. SerializeTo then writes the list and ends it with "0".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Xml;
using RevitApplication = Autodesk.Revit.ApplicationServices.Application;


namespace ReviLink2k25n
{
    public class CSMosDocFaseInfos
    {
        /// <summary>
        /// Element id, UniqueId field and name of one phase.
        /// </summary>
        public class CSMosDocFaseInfo
        {
            public ElementId _Id = null;
            public string _UniqueId;
            public string _strNome;

            //========================================================================================================================
            public CSMosDocFaseInfo(Autodesk.Revit.DB.Phase Fase)
            {
                // A null phase gives InvalidElementId and empty strings.
                if (Fase != null)
                {
                    _Id = Fase.Id;
                    _UniqueId = Fase.UniqueId;
                    _strNome = Fase.Name;
                }
                else
                {
                    _Id = Autodesk.Revit.DB.ElementId.InvalidElementId;
                    _UniqueId = "";
                    _strNome = "";
                }
            }

            //========================================================================================================================
            // INIZIO - ANALIZZA I PARAMETRI DELL'PHASE ELEMENTO PASSATO IN INPUT
            //========================================================================================================================
            public CSMosDocFaseInfo(Autodesk.Revit.DB.Element Elm)
            {
                // Defaults are set first. An element that is not a Phase makes the cast give null,
                // so phase.Id throws, and the instance is left with an invalid id and empty
                // strings.
                _UniqueId = "";
                _strNome = "";
                _Id = Autodesk.Revit.DB.ElementId.InvalidElementId;
                try
                {
                    Autodesk.Revit.DB.Phase phase = Elm as Autodesk.Revit.DB.Phase;

                    _Id = phase.Id;
                    _UniqueId = phase.UniqueId;
                    _strNome = phase.Name;
                }
                catch (System.Exception)
                {
                    _UniqueId = "";
                    _Id = Autodesk.Revit.DB.ElementId.InvalidElementId;
                }
            }
        }

        /// <summary>
        /// Filled by LoadListaFasi and read by SerializeTo.
        /// </summary>
        public List<CSMosDocFaseInfo> _ListaFasi = new List<CSMosDocFaseInfo>();

        //--------------------------------------------------------------------------------------------------------
        //               Get Fasi
        //--------------------------------------------------------------------------------------------------------
        public bool LoadListaFasi(Autodesk.Revit.DB.Document doc)
        {
            // Stays false for a null document or when reading the phases throws. In that case the
            // list may hold the phases added before the failure, because it was cleared first.
            bool bRetVal = false;

            if (_ListaFasi != null)
            {
                if (doc != null)
                {
                    try
                    {
                        _ListaFasi.Clear();

                        foreach (Autodesk.Revit.DB.Phase fase in doc.Phases)
                        {
                            if (fase != null)
                            {
                                CSMosDocFaseInfo NewFase = new CSMosDocFaseInfo(fase);
                                // _UniqueId is overwritten with the text of the element id, so for
                                // listed phases it holds the id rather than the Revit UniqueId.
                                // SerializeTo only checks that it is not empty.
                                NewFase._UniqueId = fase.Id.ToString();

                                // Phases with an empty name are left out.
                                if (!String.IsNullOrEmpty(NewFase._strNome))
                                {
                                    _ListaFasi.Add(NewFase);
                                }
                            }
                        }
                        bRetVal = true;
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Each phase with a non-empty _UniqueId is written as "1", its element id and its name, in
        /// list order, and a final "0" closes the list. Returns false only for a null writer.
        /// </summary>
        public bool SerializeTo(StreamWriter sw)
        {
            bool bRetVal = false;
            if (sw != null)
            {
                foreach (CSMosDocFaseInfo pInfo in _ListaFasi)
                {
                    if (!String.IsNullOrEmpty(pInfo._UniqueId))
                    {
                        sw.WriteLine("1");
                        sw.WriteLine(pInfo._Id.ToString());
                        sw.WriteLine(pInfo._strNome);
                    }
                }
                sw.WriteLine("0");
                bRetVal = true;
            }
            return bRetVal;
        }
    }
}
