/*
 * Reads the levels of a Revit document into a list of name and elevation records, then writes them
 * as plain text lines. LoadListaLivelli must run first to fill _ListaLivelli. SerializeTo writes
 * each record as a "1" marker line followed by four value lines, and ends the list with a "0"
 * line.
 */
using System.Collections.Generic;
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using System.IO;
using Syncfusion.XlsIO;

namespace ReviLink2k25n
{
    public class CSMosDocLivInfos
    {
        public List<CSMosDocLivInfo> _ListaLivelli = new List<CSMosDocLivInfo>();
        public class CSMosDocLivInfo
        {
            public string _UniqueId;
            public string _strNome;
            public double _dElevazione;
            public double _dElevazioneP;
            /// <summary>
            /// If Elm is not a Level, the cast yields null and the first property access throws.
            /// The catch then leaves the id and name empty and both elevations at zero.
            /// </summary>
            public CSMosDocLivInfo(Element Elm)
            {
                this._UniqueId = "";
                this._strNome = "";
                this._dElevazione = 0;
                this._dElevazioneP = 0;
                try
                {
                    Level LG = Elm as Level;
                    this._UniqueId = LG.UniqueId;
                    this._strNome = LG.Name;
                    this._dElevazione = LG.Elevation;
                    this._dElevazioneP = LG.ProjectElevation;
                }
                catch (Exception EEx)
                {
                    this._UniqueId = "";
                }
            }
        }
        public CSMosDocLivInfos() { }

        public bool LoadListaLivelli(Document doc)
        {
            bool Risp = false;
            if ((this._ListaLivelli != null) && (doc != null))
            {
                try
                {
                    // Clearing first makes repeated calls replace the list rather than append to
                    // it. An exception partway through leaves a partial list and returns false.
                    this._ListaLivelli.Clear();
                    foreach (Autodesk.Revit.DB.Element EEL in new FilteredElementCollector(doc).OfClass(typeof(Level)).ToElements())
                    {
                        if (EEL != null)
                        {
                            CSMosDocLivInfo LG = new CSMosDocLivInfo(EEL);
                            // Records with an empty name are dropped, and this includes every
                            // element whose Level cast failed.
                            if (!string.IsNullOrEmpty(LG._strNome))
                            {
                                this._ListaLivelli.Add(LG);
                            }
                        }
                    }
                    Risp = true;
                }
                catch (Exception Ex)
                {
                }
            }
            return Risp;
        }

        public bool SerializeTo(StreamWriter sw)
        {
            bool Risp = false;
            if (sw != null)
            {
                foreach (CSMosDocLivInfo LG in this._ListaLivelli)
                {
                    if (!string.IsNullOrEmpty(LG._UniqueId))
                    {
                        sw.WriteLine("1");
                        sw.WriteLine(LG._UniqueId);
                        sw.WriteLine(LG._strNome);
                        // ToString follows the current culture, so the comma swap turns "3,5" into
                        // "3.5" and keeps the decimal separator the same on any locale.
                        string dG = LG._dElevazione.ToString(); dG = dG.Replace(",", ".");
                        sw.WriteLine(dG);
                        dG = LG._dElevazioneP.ToString(); dG = dG.Replace(",", ".");
                        sw.WriteLine(dG);
                    }
                }
                // The "0" line tells a reader that no more "1"-prefixed records follow, even when
                // the list is empty.
                sw.WriteLine("0");
                Risp = true;
            }
            return Risp;
        }
    }
}
