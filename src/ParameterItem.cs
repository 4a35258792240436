/*
 * Describes one parameter mapping that Newtonsoft.Json serializes in opt-in mode, so only the five
 * [JsonProperty] members are written or read. From them it derives a lookup key that joins the
 * optional class property name with either the built-in parameter number or the definition name.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using System.Linq;

namespace ReviLink2k25n
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ParameterItem
    {
        [JsonProperty("DefinitionName")]
        public string DefinitionName { get; set; }
        [JsonProperty("IsTypeParameter")]
        public bool IsTypeParameter { get; set; }

        [JsonProperty("BuiltInParam")]
        public int BuiltInParam { get; set; }
        [JsonProperty("MosaicoParameterId")]
        public int MosaicoParameterId { get; set; }
        [JsonProperty("ClassPropertyName")]
        public string ClassPropertyName { get; set; }
        /// <summary>
        /// Metodo per stabilire se l'elemento è un BuiltInParameter
        /// </summary>
        /// <returns>Il Bool di stato</returns>
        public bool IsBuiltIn()
        {
            // -1 is the value the constructor sets to mean "not built-in"; any other number,
            // including 0, counts as built-in.
            return BuiltInParam != -1;
        }
        /// <summary>
        /// Metodo per righiedere il Parametro BuiltIn come string
        /// </summary>
        public string BuiltInParamAsString
        {
            get
            {
                return BuiltInParam.ToString();
            }
        }
        /// <summary>
        /// Joins the class property name, the delimiter and either the built-in number or the
        /// definition name; e.g. "Geom" with built-in 12 gives "Geom:12", while an empty class
        /// property name with DefinitionName "Area" gives "Area".
        /// </summary>
        public string InternalDefinitionName
        {
            get
            {
                var deltaClass = ClassPropertyNameDelimiter;
                if (IsBuiltIn())
                    if(ClassPropertyName.Any())
                        return ClassPropertyName + deltaClass + BuiltInParam.ToString();
                    else
                        return BuiltInParam.ToString();
                else
                    if(ClassPropertyName.Any())
                        return ClassPropertyName + deltaClass + DefinitionName;
                else
                    return DefinitionName;
            }
        }
        /// <summary>
        /// Static, so one value is shared by all items; every constructor call sets it to ':', and
        /// it is not written to JSON.
        /// </summary>
        public static char ClassPropertyNameDelimiter { get; protected set; }

       
        /// <summary>
        /// Newtonsoft.Json uses this constructor when deserializing, so members missing from the
        /// JSON keep these defaults, with -1 in both numeric ids.
        /// </summary>
        public ParameterItem()
        {
            DefinitionName = "";
            IsTypeParameter = false;
            BuiltInParam = -1;
            MosaicoParameterId = -1;
            ClassPropertyName = "";
            ClassPropertyNameDelimiter = ':';
        }
    }
}
