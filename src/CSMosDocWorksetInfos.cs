/*
 * Collects a document's worksets, keyed by name, and writes them as line-based records. AddWorkset
 * looks a WorksetId up in the stored document's workset table and stores the workset the first
 * time its name is seen. SerializeTo writes the id, UniqueId and name of each stored workset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;


namespace ReviLink2k25n
{
    public class CSMosDocWorksetInfos
    {
        /// <summary>
        /// Id, UniqueId and name of one workset, held as text; a null workset gives empty strings.
        /// </summary>
        public class CSMosWorksetsInfo
        {
            public string _Id;
            public string _UniqueId;
            public string _strNome;

            //--------------------------------------------------------------------------------------------------------
            // INIZIO - ANALIZZA I PARAMETRI DELL'WORKSET ELEMENTO PASSATO IN INPUT
            //--------------------------------------------------------------------------------------------------------

            public CSMosWorksetsInfo(Autodesk.Revit.DB.Workset workset)
            {
                if (workset != null)
                {
                    _Id = workset.Id.ToString();
                    _UniqueId = workset.UniqueId.ToString();
                    _strNome = workset.Name;
                }
                else
                {
                    _Id = "";
                    _UniqueId = "";
                    _strNome = "";
                }
            }
        }

        /// <summary>
        /// Document whose workset table AddWorkset reads.
        /// </summary>
        private Document _Document;

        /// <summary>
        /// Keyed by workset name rather than by id, so a second workset whose name is already
        /// present is not stored.
        /// </summary>
        public Dictionary<string, CSMosWorksetsInfo> _ListaWorkset = new Dictionary<string, CSMosWorksetsInfo>();

        //--------------------------------------------------------------------------------------------------------
        //               CONSTRUCTOR
        //--------------------------------------------------------------------------------------------------------
        public CSMosDocWorksetInfos(Autodesk.Revit.DB.Document doc)
        {
            _Document = doc;
        }

        //--------------------------------------------------------------------------------------------------------
        //               Get Workset da id
        //--------------------------------------------------------------------------------------------------------
        public bool AddWorkset(WorksetId wsId)
        {
            // Without a document, nothing can be looked up.
            if (_Document == null)
                return false;

            Workset workset = _Document.GetWorksetTable().GetWorkset(wsId);
            bool bRetVal = false;

            if (_ListaWorkset != null)
            {
                if (workset != null)
                {
                    try
                    {
                        CSMosWorksetsInfo NewWorkset = new CSMosWorksetsInfo(workset);
                        NewWorkset._Id = workset.Id.ToString();
                        NewWorkset._UniqueId = workset.UniqueId.ToString();
                        NewWorkset._strNome = workset.Name;

                        // The name is the key: a repeated or empty name stores nothing and leaves
                        // the result false.
                        if (!_ListaWorkset.ContainsKey(workset.Name))
                        {
                            if (!String.IsNullOrEmpty(workset.Name))
                            {
                                _ListaWorkset.Add(workset.Name, NewWorkset);
                                bRetVal = true;
                            }
                        }

                    }
                    catch (System.Exception)
                    {
                    }
                }
            }

            // True only when the workset was stored now.
            return bRetVal;
        }

        //--------------------------------------------------------------------------------------------------------
        //               SERIALIZE
        //--------------------------------------------------------------------------------------------------------
        public bool SerializeTo(StreamWriter sw)
        {
            // Returns false only for a null writer.
            bool bRetVal = false;
            if (sw != null)
            {
                foreach (CSMosWorksetsInfo wsInfo in _ListaWorkset.Values)
                {
                    // Entries without a UniqueId are skipped. Each other workset becomes "1", id,
                    // UniqueId and name, in dictionary order, and a final "0" closes the list.
                    if (!String.IsNullOrEmpty(wsInfo._UniqueId))
                    {
                        sw.WriteLine("1");
                        sw.WriteLine(wsInfo._Id);
                        sw.WriteLine(wsInfo._UniqueId);
                        sw.WriteLine(wsInfo._strNome);
                    }
                }

                sw.WriteLine("0");
                bRetVal = true;
            }
            return bRetVal;
        }
    }
}
