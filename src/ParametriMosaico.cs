/*
 * Defines the version-1 data shape: a list of entries, each with an integer Id and a name,
 * serialized under the exact property names found in stored JSON.
 * MosaicoParameters.LoadFromVersion1 reads only the names and matches them against the document's
 * parameters.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ReviLink2k25n
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ParametroMosaico
    {
        [JsonProperty(PropertyName = "Id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "Nome")]
        public string Nome { get; set; }

        //--------------------------------------------------------------------------------------------------------
        public ParametroMosaico()
        {
            // A new entry starts with an empty name and Id 0, and JSON values replace these when
            // present.
            Nome = "";
            Id = 0;
        }
    }
    //---------------------------------------------------------------------------------------------------
    [JsonObject(MemberSerialization.OptIn)]
    public class ParametriMosaico
    {
        [JsonProperty(PropertyName = "Parametri")]
        public List<ParametroMosaico> Parametri { get; set; }

        //--------------------------------------------------------------------------------------------------------
        public ParametriMosaico()
        {
            // Starts empty so migration can enumerate it even when the JSON omits this list.
            Parametri = new List<ParametroMosaico>();
        }
    }
}
