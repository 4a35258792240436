/*
 * Collects the materials used by elements, keyed by UniqueId, together with the value of a tag
 * parameter whose name comes from CSGlobals.GetParametroMosaicoName. AddMaterial resolves one id
 * in the stored document. The AddMaterials overloads feed it either a collection of ids or an
 * element's plain and painted materials. SerializeTo writes the collected materials sorted by
 * name, and MaterialIdsToString lists their element ids.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ReviLink2k25n
{
    public class CSMosDocMaterialInfos
    {
        /// <summary>
        /// Ids, name and tag value of one material. A material without the tag parameter leaves
        /// _strMosaicoTAG null, which StreamWriter.WriteLine writes as an empty line.
        /// </summary>
        public class CSMosMaterialInfo
        {
            public string _Id;
            public string _UniqueId;
            public string _strNome;
            public string _strMosaicoTAG;

            public CSMosMaterialInfo(Autodesk.Revit.DB.Material material)
            {
                if (material != null)
                {
                    _Id = material.Id.ToString();
                    _UniqueId = material.UniqueId;
                    _strNome = material.Name;

                    // The tag is looked up by parameter name; a parameter that is present but has
                    // no value gives an empty tag.
                    string strParName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.TAG);
                    if (material.ParametersMap.Contains(strParName))
                    {
                        Autodesk.Revit.DB.Parameter p = material.ParametersMap[strParName];
                        if (p != null && p.HasValue)
                        {
                            _strMosaicoTAG = p.AsString();
                        }
                        else
                        {
                            _strMosaicoTAG = "";
                        }
                    }
                }
                else
                {
                    _Id = "";
                    _UniqueId = "";
                    _strNome = "";
                    _strMosaicoTAG = "";
                }
            }
        }

        private Document _Document;

        /// <summary>
        /// Keyed by material UniqueId, so each material is stored once and its first record is
        /// kept.
        /// </summary>
        public Dictionary<string, CSMosMaterialInfo> _ListaMaterial = new Dictionary<string, CSMosMaterialInfo>();

        //--------------------------------------------------------------------------------------------------------
        //               CONSTRUCTOR
        //--------------------------------------------------------------------------------------------------------
        public CSMosDocMaterialInfos(Autodesk.Revit.DB.Document doc)
        {
            _Document = doc;
        }

        //--------------------------------------------------------------------------------------------------------
        //               Get Material da id
        //--------------------------------------------------------------------------------------------------------
        public bool AddMaterial(ElementId materialId)
        {
            // Returns true once a resolved material has been processed, even if it was already
            // stored or was skipped for an empty name. Returns false when there is no document,
            // when the id does not resolve to a Material, or when an exception occurs.
            if (_Document == null)
                return false;

            Autodesk.Revit.DB.Material material = _Document.GetElement(materialId) as Autodesk.Revit.DB.Material;
            bool bRetVal = false;

            if (_ListaMaterial != null)
            {
                if (material != null)
                {
                    try
                    {
                        CSMosMaterialInfo NewMaterial = new CSMosMaterialInfo(material);
                        NewMaterial._Id = material.Id.ToString();
                        NewMaterial._UniqueId = material.UniqueId;
                        NewMaterial._strNome = material.Name;

                        string strParName = CSGlobals.GetParametroMosaicoName(ParametriMosaicoBit.TAG);
                        if (material.ParametersMap.Contains(strParName))
                        {
                            Autodesk.Revit.DB.Parameter p = material.ParametersMap[strParName];
                            if (p != null && p.HasValue)
                            {
                                NewMaterial._strMosaicoTAG = p.AsString();
                            }
                            else
                            {
                                NewMaterial._strMosaicoTAG = "";
                            }
                        }

                        // A UniqueId that is already present is ignored, and materials with an
                        // empty name are not stored.
                        if (!_ListaMaterial.ContainsKey(NewMaterial._UniqueId))
                        {
                            if (!String.IsNullOrEmpty(material.Name))
                            {
                                _ListaMaterial.Add(NewMaterial._UniqueId, NewMaterial);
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
        /// Results are combined with &amp;=, which evaluates every call, so every id is tried and a
        /// single failure makes the result false. An empty collection gives true.
        /// </summary>
        public bool AddMaterials(ICollection<ElementId> materialIds)
        {
            bool bRetVal = true;
            foreach (ElementId item in materialIds)
            {
                bRetVal &= AddMaterial(item);
            }
            return bRetVal;
        }

        /// <summary>
        /// GetMaterialIds(false) returns the materials of the element's geometry and
        /// GetMaterialIds(true) the painted ones. A material found in both is stored once through
        /// the UniqueId key, and a null elem throws at the first call.
        /// </summary>
        public bool AddMaterials(Autodesk.Revit.DB.Element elem)
        {
            bool bRetVal = true;
            ICollection<ElementId> matIds = elem.GetMaterialIds(false);
            bRetVal &= AddMaterials(matIds);
            ICollection<ElementId> paintedMatIds = elem.GetMaterialIds(true);
            bRetVal &= AddMaterials(paintedMatIds);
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
                // OrderBy sorts by name and keeps equal names in their dictionary order. Each
                // material with a UniqueId becomes "1", id, UniqueId, name and tag, and a final
                // "0" closes the list.
                foreach (CSMosMaterialInfo matInfo in _ListaMaterial.Values.ToList().OrderBy(item => item._strNome))
                {
                    if (!String.IsNullOrEmpty(matInfo._UniqueId))
                    {
                        sw.WriteLine("1");
                        sw.WriteLine(matInfo._Id);
                        sw.WriteLine(matInfo._UniqueId);
                        sw.WriteLine(matInfo._strNome);
                        sw.WriteLine(matInfo._strMosaicoTAG);
                    }
                }

                sw.WriteLine("0");
                bRetVal = true;
            }
            return bRetVal;
        }

        public string MaterialIdsToString()
        {
            // Ids are joined with ";" in dictionary order, not by name. For example, materials
            // with ids 311 and 4521 give "311;4521", and an empty dictionary gives an empty
            // string.
            var elementIds = _ListaMaterial.Select(item => item.Value._Id);
            return string.Join(";", elementIds);
        }
    }
}
