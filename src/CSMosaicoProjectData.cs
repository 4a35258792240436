/*
 * Persists project-level settings as one JSON string in Revit extensible storage, attached to the
 * active document's ProjectInformation element. The serializer finds a fixed schema with a Version
 * field and a Data field. Reading returns a fresh default object when the schema or entity is
 * absent or anything throws. Writing stamps the current version, serializes, and creates the
 * schema on first use inside a transaction. CSMosaicoProjectData holds both the older
 * ParametriMosaico list and the newer MosaicoParameters, and CreateMosaicoParameters picks between
 * them by the stored Version string.
 */
using Autodesk.Revit.DB.ExtensibleStorage;
using Newtonsoft.Json;
using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace ReviLink2k25n
{
    public static class CSMosaicoProjectDataSerializer
    {
        /// <summary>
        /// Reads and writes both look the schema up by this Guid, so changing it leaves previously
        /// stored entities unreadable here.
        /// </summary>
        static Guid SchemaId = new Guid("720080CB-DA99-40DC-9415-E53F280AA1F0");
        /// <summary>
        /// Stamped on every save; CreateMosaicoParameters treats "2" as the format that carries
        /// MosaicoParameters directly.
        /// </summary>
        static string LastVersion = "2";
        //-------------------------------------------------------------------------------------
        public static CSMosaicoProjectData GetMosaicoProjectData(ref string message)
        {
            // Errors go into the ref message and the caller gets a default object instead of an
            // exception.
            try
            {
                var schema = Schema.Lookup(SchemaId);
                if (schema == null)
                {
                    return new CSMosaicoProjectData();
                }
                var entity = CSGlobals.ActiveDocument.ProjectInformation.GetEntity(schema);
                // The element may carry no entity for this schema; an invalid entity is handled
                // like absent data.
                if (!entity.IsValid())
                {
                    return new CSMosaicoProjectData();
                }

                var version = entity.Get<String>(schema.GetField("Version"));
                var str = entity.Get<String>(schema.GetField("Data"));
                // Version is restored from the JSON itself, and CreateMosaicoParameters later uses
                // it to choose how to build parameters.
                return JsonConvert.DeserializeObject<CSMosaicoProjectData>(str);
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return new CSMosaicoProjectData();
        }

        //--------------------------------------------------------------------------------------
        public static void SetMosaicoProjectData(CSMosaicoProjectData data)
        {
            // Saving always writes the latest format, so an object loaded as version 1 is stored
            // as version 2 with whatever MosaicoParameters it holds at this point.
            data.Version = LastVersion;
            string str = JsonConvert.SerializeObject(data);
            // Replaces any entity of this schema already on ProjectInformation, inside a
            // transaction opened by StoreDataInElement.
            StoreDataInElement(CSGlobals.ActiveDocument.ProjectInformation, data.Version, str);
        }

        //------------------------------------------------------------------------------------
        private static Schema CreateSchema()
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(SchemaId);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            // Any add-in may read the entity, but only the owning application may write it.
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Application);
            schemaBuilder.SetVendorId("DCRL");
            schemaBuilder.SetSchemaName("MosaicoProjectData");
            schemaBuilder.AddSimpleField("Version", typeof(String)).SetDocumentation("Version");
            schemaBuilder.AddSimpleField("Data", typeof(String)).SetDocumentation("Mosaico Project Data");

            // Finish registers the schema, so later Schema.Lookup calls with SchemaId find it.
            return schemaBuilder.Finish();
        }

        //------------------------------------------------------------------------------------
        static private void StoreDataInElement(Autodesk.Revit.DB.Element elem, String version, String dataToStore)
        {
            //Start Transaction
            Transaction trans = new Transaction(CSGlobals.ActiveDocument, "MosaicoProjectData Transaction");
            // SetEntity modifies the document and therefore needs this open transaction.
            trans.Start();

            Schema schema = Schema.Lookup(SchemaId);
            if (schema == null)
            {
                schema = CreateSchema();
            }
            if (schema == null)
            {
                return;
            }
            // Create an entity for field "VERSION"
            var entity = new Entity(schema);
            Field field = schema.GetField("Version");
            // Both fields go on a brand-new entity, so stored content is replaced as a whole
            // rather than merged.
            entity.Set<String>(field, version);

            // Create an entity of field "DATA"
            field = schema.GetField("Data");
            entity.Set<String>(field, dataToStore);

            // Save the entity to extensible storage
            elem.SetEntity(entity);

            trans.Commit();
        }

    }

    /// <summary>
    /// OptIn serializes only members marked JsonProperty, including the private ones below.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CSMosaicoProjectData
    {
        [JsonProperty(PropertyName = "Version")]
        public String Version { get; set; }

        /// <summary>
        /// Version-1 payload, read only by CreateMosaicoParameters when Version is "1".
        /// </summary>
        [JsonProperty(PropertyName = "ParametriMosaico")]
        private ParametriMosaico ParametriMosaico { get; set; }

        [JsonProperty(PropertyName = "MosaicoParameters")]
        private MosaicoParameters MosaicoParameters { get; set; }

        //--------------------------------------------------------------------
        public CSMosaicoProjectData()
        {
            // A default object starts with both members non-null; Json.NET replaces them with the
            // values present in the JSON.
            ParametriMosaico = new ParametriMosaico();
            MosaicoParameters = new MosaicoParameters();
        }
        //--------------------------------------------------------------------
        public MosaicoParameters CreateMosaicoParameters()
        {
            // Version "1" rebuilds parameters from the ParametriMosaico names against the
            // document, "2" returns a deep copy that callers can edit without touching this
            // object, and a null or unknown Version yields an empty set.
            if (Version == "1")
            {
                var mp = new MosaicoParameters();
                mp.LoadFromVersion1(ParametriMosaico);
                return mp;
            }
            else if (Version == "2")
            {
                return MosaicoParameters.Copy();
            }
            return new MosaicoParameters();
        }

        //--------------------------------------------------------------------
        public void SetMosaicoParameters(MosaicoParameters mpar)
        {
            // Stores the reference itself, so later changes to mpar still reach what
            // SetMosaicoProjectData saves.
            MosaicoParameters = mpar;
        }
    }
}
