/*
 * Keeps the Mosaico parameters defined in the project data, with the distinct values seen for
 * each, and writes them as nested line-based records. LoadListaParametriText must run first: it
 * loads the project's parameter definitions and fills the list from
 * CSMosaicoProjectDataSerializer. Until then, Contains returns -1 and AddValoreParametro drops
 * every value. SerializeTo writes each parameter followed by its values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitApplication = Autodesk.Revit.ApplicationServices.Application;

namespace ReviLink2k25n
{
    public class CSMosDocParInfos
    {
        /// <summary>
        /// One Mosaico parameter. Valori is a set, so each distinct value is kept once.
        /// </summary>
        public class CSMosDocParInfo
        {
            public int Id { get; set; }
            public string StrNome { get; set; }
            public HashSet<string> Valori { get; set; } = new HashSet<string>();
        }

        /// <summary>
        /// Mosaico parameters keyed by name.
        /// </summary>
        private Dictionary<string, CSMosDocParInfo> _ListaParametriMosaicoText = new Dictionary<string, CSMosDocParInfo>();
        /// <summary>
        /// Project parameter definitions from the document's binding map, keyed by definition name.
        /// </summary>
        private Dictionary<string, Definition> _ListaParametriProgetto = new Dictionary<string, Definition>();

        //--------------------------------------------------------------------------------------------------------
        //               Get Parametri dal testo
        //--------------------------------------------------------------------------------------------------------
        public bool LoadListaParametriText(Autodesk.Revit.DB.Document doc)
        {
            // Always returns true; neither the result of LoadParametriProgetto nor any message
            // left in strMsg is checked.
            bool bRetVal = true;

            LoadParametriProgetto(doc);

            string strMsg = "";
            CSMosaicoProjectData pro = CSMosaicoProjectDataSerializer.GetMosaicoProjectData(ref strMsg);
                        
            // The dictionary is not cleared here, so Add throws if a name is already present. That
            // happens whether the name repeats inside the project data or comes from a second call
            // on the same instance.
            foreach (MosaicoParameter item in pro.CreateMosaicoParameters().Parameters)
            {
                _ListaParametriMosaicoText.Add(item.Name, new CSMosDocParInfo() { Id = item.Id, StrNome = item.Name });
            }

            return bRetVal;
        }

        //--------------------------------------------------------------------------------------------------------
        //               Get Parametri Progetto
        //--------------------------------------------------------------------------------------------------------
        public bool LoadParametriProgetto(Autodesk.Revit.DB.Document doc)
        {
            // True once the whole binding map has been walked. False for a null document or for an
            // exception, such as Add meeting a second definition with the same name.
            bool bRetVal = false;

            if (_ListaParametriProgetto != null)
            {
                if (doc != null)
                {
                    try
                    {
                        _ListaParametriProgetto.Clear();
                                                
                        DefinitionBindingMapIterator iterator = doc.ParameterBindings.ForwardIterator();
                        iterator.Reset();

                        while (iterator.MoveNext())
                        {
                            Definition def = iterator.Key;
                            if (def != null)
                            {
                                _ListaParametriProgetto.Add(def.Name, def);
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
        /// Returns the parameter's Id, or -1 when the name was not loaded; the lookup is
        /// case-sensitive.
        /// </summary>
        public int Contains(string parDefName)
        {
            if (_ListaParametriMosaicoText.ContainsKey(parDefName))
            {
                return _ListaParametriMosaicoText[parDefName].Id;
            }
            return -1;
        }

        public void AddValoreParametro(string parDefName, string valore)
        {
            // Values for names that are not in the list are dropped.
            if (_ListaParametriMosaicoText.ContainsKey(parDefName))
            {
                _ListaParametriMosaicoText[parDefName].Valori.Add(valore);
            }
        }

        // scrive la lista dei parametri Mosaico sul file xml
        public bool SerializeTo(StreamWriter sw)
        {
            // Returns false only for a null writer.
            bool bRetVal = false;
            if (sw != null)
            {
                // Each parameter is written as "1", id and name, then a "2" line before each of
                // its values and a "0" closing its values. A last "0" closes the whole list.
                foreach (CSMosDocParInfo pInfo in _ListaParametriMosaicoText.Values)
                {
                    sw.WriteLine("1");
                    sw.WriteLine(pInfo.Id);
                    sw.WriteLine(pInfo.StrNome);
                    foreach (string strValore in pInfo.Valori)
                    {
                        // Line breaks (carriage returns and line feeds) are stripped because each
                        // value must fit on a single line of the line-based format.
                        string strValoreClean = strValore.Replace("\r", "").Replace("\n", "");

                        sw.WriteLine("2");
                        sw.WriteLine(strValoreClean);
                    }
                    sw.WriteLine("0");
                }
                sw.WriteLine("0");
                bRetVal = true;
            }
            return bRetVal;
        }
    }
}
