/*
 * Gathers the layers of the compound structures of wall, floor, roof, ceiling, slab edge, gutter
 * and fascia types and writes them as line-based records. The static GetLayerInfos reads one
 * element's type and turns each layer into a record. Each record holds a function label, a
 * thickness in the active document's length unit and the layer's material. AddLayers calls
 * GetLayerInfos with the stored document and keeps each type's layers once, tracked in a set of
 * type UniqueIds. SerializeTo then writes the gathered layers in the order they were added.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace ReviLink2k25n
{
    public class CSMosDocCompoundStructureLayerInfos
    {
        /// <summary>
        /// Document that AddLayers passes to GetLayerInfos for type and material lookups.
        /// </summary>
        private readonly Document _document;
        /// <summary>
        /// Layers gathered so far, in the order AddLayers found them; SerializeTo writes them in
        /// this order.
        /// </summary>
        private readonly List<CSMosCompoundStructureLayerInfo> _layers = new List<CSMosCompoundStructureLayerInfo>();
        /// <summary>
        /// UniqueIds of the types whose layers are already in _layers.
        /// </summary>
        private readonly HashSet<string> _typeUniqueIds = new HashSet<string>();

        public CSMosDocCompoundStructureLayerInfos(Document document)
        {
            _document = document;
        }

        /// <summary>
        /// One layer of one type. MaterialId is 0 and MaterialName is empty when the layer has no
        /// material that resolves to a Material element.
        /// </summary>
        public class CSMosCompoundStructureLayerInfo
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public double Thickness { get; set; }
            public string TypeUniqueId { get; set; }
            public string TypeName { get; set; }
            public long MaterialId { get; set; }
            public string MaterialName { get; set; }
            public string HostType { get; set; }
        }

        /// <summary>
        /// Returns an empty list when either argument is null, when the element's type does not
        /// resolve, or when the type is none of the seven handled classes. Otherwise it returns one
        /// record per layer, in the order GetLayers gives them.
        /// </summary>
        public static List<CSMosCompoundStructureLayerInfo> GetLayerInfos(Element elem, Document doc)
        {
            var results = new List<CSMosCompoundStructureLayerInfo>();
            if (elem == null || doc == null) return results;

            var elType = doc.GetElement(elem.GetTypeId());
            if (elType == null) return results;

            // The length unit comes from CSGlobals.ActiveDocument, not from doc, so thicknesses
            // follow the active document's display unit even when doc is another document.
            var units = CSGlobals.ActiveDocument.GetUnits();
            var fmtOptions = units.GetFormatOptions(SpecTypeId.Length);
            var lengthUnitId = fmtOptions.GetUnitTypeId();
            
            CompoundStructure compoundStructure = null;

            if (elType is WallType wallType)
                compoundStructure = wallType.GetCompoundStructure();
            else if (elType is FloorType floorType)
                compoundStructure = floorType.GetCompoundStructure();
            else if (elType is RoofType roofType)
                compoundStructure = roofType.GetCompoundStructure();
            else if (elType is CeilingType ceilingType)
                compoundStructure = ceilingType.GetCompoundStructure();
            else if (elType is SlabEdgeType slabEdgeType)
                compoundStructure = slabEdgeType.GetCompoundStructure();
            else if (elType is GutterType gutterType)
                compoundStructure = gutterType.GetCompoundStructure();
            else if (elType is FasciaType fasciaType)
                compoundStructure = fasciaType.GetCompoundStructure();

            if (compoundStructure == null) return results;

            // HostType is the .NET class name of the type, for example "WallType" or "FloorType".
            string hostTypeName = elType.GetType().Name;
            string typeUniqueId = (elType as ElementType)?.UniqueId ?? "";
            string typeName = elType.Name ?? "";

            foreach (var layer in compoundStructure.GetLayers())
            {
                string materialName = "";
                long materialIdValue = 0;

                // Name and id are filled only when the id is valid and resolves to a Material;
                // otherwise they stay "" and 0.
                if (layer.MaterialId != ElementId.InvalidElementId)
                {
                    var material = doc.GetElement(layer.MaterialId) as Material;
                    if (material != null)
                    {
                        materialName = material.Name;
                        materialIdValue = layer.MaterialId.Value;
                    }
                }

                // layer.Width is in Revit's internal unit, decimal feet, and is converted with the
                // unit id read from the active document above.
                double thicknessInDoc = CSGlobals.ConvertFromInternalUnits(layer.Width, lengthUnitId);

                results.Add(new CSMosCompoundStructureLayerInfo
                {
                    Id = layer.LayerId,
                    Name = GetMaterialFunctionLabel(layer.Function, doc),
                    Thickness = thicknessInDoc,
                    TypeUniqueId = typeUniqueId,
                    TypeName = typeName,
                    MaterialId = materialIdValue,
                    MaterialName = materialName,
                    HostType = hostTypeName
                });
            }

            return results;
        }

        /// <summary>
        /// Gives Italian labels for six functions when the Revit application runs in Italian. Any
        /// other function, or any other language, falls back to the enum name, such as "Structure"
        /// or "StructuralDeck".
        /// </summary>
        private static string GetMaterialFunctionLabel(MaterialFunctionAssignment function, Document doc)
        {
            var lang = doc.Application.Language;

            if (lang == LanguageType.Italian)
            {
                switch (function)
                {
                    case MaterialFunctionAssignment.Structure: return "Struttura";
                    case MaterialFunctionAssignment.Substrate: return "Sottofondo";
                    case MaterialFunctionAssignment.Insulation: return "Isolamento";
                    case MaterialFunctionAssignment.Finish1: return "Finitura 1";
                    case MaterialFunctionAssignment.Finish2: return "Finitura 2";
                    case MaterialFunctionAssignment.Membrane: return "Membrana";
                }
            }

            return function.ToString();
        }

        public void AddLayers(Element elem)
        {
            // A null element adds nothing and marks no type.
            if (elem == null) return;

            var layerInfos = GetLayerInfos(elem, _document);

            foreach (var info in layerInfos)
            {
                // The first element of a type supplies all its layers; the type is marked after
                // them, so later elements of the same type, whose layers share its UniqueId, add
                // nothing.
                if (!_typeUniqueIds.Contains(info.TypeUniqueId))
                {
                    _layers.Add(info);
                }
            }
            // Every record from one call carries the same TypeUniqueId, so the first record stands
            // for the whole type.
            if (layerInfos.Count > 0) _typeUniqueIds.Add(layerInfos[0].TypeUniqueId);
        }

        /// <summary>
        /// Each layer becomes a "1" line followed by eight lines, in the order of the writes below,
        /// and a lone "0" ends the list. The result is false only for a null writer.
        /// </summary>
        public bool SerializeTo(StreamWriter sw)
        {
            if (sw == null) return false;

            foreach (var layer in _layers)
            {
                sw.WriteLine("1");
                sw.WriteLine(layer.Id.ToString());
                sw.WriteLine(layer.Name);
                // Two decimals with the invariant culture keep a dot as the separator whatever the
                // system locale: 152.4 is written as "152.40" and 3 as "3.00".
                sw.WriteLine(layer.Thickness.ToString("F2", CultureInfo.InvariantCulture));
                sw.WriteLine(layer.TypeUniqueId);
                sw.WriteLine(layer.TypeName);
                sw.WriteLine(layer.MaterialId.ToString());
                sw.WriteLine(layer.MaterialName);
                sw.WriteLine(layer.HostType);
            }

            sw.WriteLine("0");
            return true;
        }
    }
}
