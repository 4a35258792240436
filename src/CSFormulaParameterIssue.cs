/*
 * Records one unresolved formula parameter: its element, the article info holding the formulas,
 * and the missing parameter's group and name.
 */
using Autodesk.Revit.DB;

namespace ReviLink2k25n

{
    public class CSFormulaParameterIssue
    {
        public Element Element { get; set; }
        public CSMosElemInfo.CSMosArtInfo ArtInfo { get; set; }

        public string ParameterNotFoundName { get; set; } = string.Empty;
        public string ParameterNotFoundGroup { get; set; } = string.Empty;
    }
}
