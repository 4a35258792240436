using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ReviLink2k25n
{
    /// <summary>
    /// Holds one element's computed plugin parameter values, in the order of the plugin's parameter
    /// list.
    /// </summary>
    public class CSMosElmParInfos
    {
        public class CSMosElmParInfo
        {
            public string StrNome { get; set; }
            public string StrValore { get; set; }
        }

        private List<CSMosElmParInfo> _ListaParametri = new List<CSMosElmParInfo>();

        //--------------------------------------------------------------------------------------------------------
        //               Carica parametri dall'elemento
        //--------------------------------------------------------------------------------------------------------
        public bool LoadListaParametri(Autodesk.Revit.DB.Element elm, CSMosDocParInfos parametriMosaico = null)
        {
            string strMsg = "";

            CSMosaicoProjectData pro = CSMosaicoProjectDataSerializer.GetMosaicoProjectData(ref strMsg);

            foreach (MosaicoParameter item in pro.CreateMosaicoParameters().Parameters)
            {
                LoadParametro(elm, item, parametriMosaico);
            }

            // A project data that could not be read leaves a message: then false.
            return String.IsNullOrEmpty(strMsg);
        }

        /// <summary>
        /// When a document collector is passed, the same value is also recorded there, so both
        /// outputs stay in step.
        /// </summary>
        void LoadParametro(Element elm, MosaicoParameter mpar, CSMosDocParInfos parametriMosaico = null)
        {
            string strValore = "";
            mpar.CalculateValue(elm, out strValore);
            _ListaParametri.Add(new CSMosElmParInfo()
            {
                StrNome = mpar.Name,
                StrValore = strValore
            });
            parametriMosaico?.AddValoreParametro(mpar.Name, strValore);
        }

        // scrive la lista dei parametri Mosaico sul file xml
        public bool SerializeTo(StreamWriter sw)
        {
            bool bRetVal = false;
            if (sw != null)
            {
                foreach (CSMosElmParInfo pInfo in _ListaParametri)
                {
                    sw.WriteLine("1");
                    sw.WriteLine(pInfo.StrNome);
                    // Line breaks (carriage returns and line feeds) are removed so name and value
                    // stay one line each; a null value would throw here.
                    string strValoreClean = pInfo.StrValore.Replace("\r", "").Replace("\n", "");
                    sw.WriteLine(strValoreClean);
                }
                sw.WriteLine("0");
                bRetVal = true;
            }
            return bRetVal;
        }
    }
}
