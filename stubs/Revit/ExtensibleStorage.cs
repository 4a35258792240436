// Stand-in for the Revit API (RevitAPI.dll): extensible storage (data of an add-in kept in an element under a schema).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>A schema; schemas belong to the session, so Lookup finds one once it is built or read from a model.</summary>
    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> Schemas = new Dictionary<Guid, Schema>();
        internal readonly List<Field> Fields = new List<Field>();

        internal Schema() { }

        public Guid GUID { get; internal set; }
        public string SchemaName { get; internal set; }
        public string VendorId { get; internal set; }
        public AccessLevel ReadAccessLevel { get; internal set; }
        public AccessLevel WriteAccessLevel { get; internal set; }

        public static Schema Lookup(Guid guid)
        {
            Schema schema;
            return Schemas.TryGetValue(guid, out schema) ? schema : null;
        }

        public Field GetField(string name) { return Fields.FirstOrDefault(f => f.FieldName == name); }

        internal static void Add(Schema schema) { Schemas[schema.GUID] = schema; }
    }

    public class Field
    {
        internal Field() { }
        public string FieldName { get; internal set; }
        public Type ValueType { get; internal set; }
        public string Documentation { get; internal set; }
        public Schema Schema { get; internal set; }
    }

    public class FieldBuilder
    {
        internal readonly Field Field;
        internal FieldBuilder(Field field) { Field = field; }

        public FieldBuilder SetDocumentation(string documentation)
        {
            Field.Documentation = documentation;
            return this;
        }
    }

    public class SchemaBuilder
    {
        private readonly Schema _schema;

        public SchemaBuilder(Guid guid) { _schema = new Schema { GUID = guid }; }

        public SchemaBuilder SetReadAccessLevel(AccessLevel readAccessLevel) { _schema.ReadAccessLevel = readAccessLevel; return this; }
        public SchemaBuilder SetWriteAccessLevel(AccessLevel writeAccessLevel) { _schema.WriteAccessLevel = writeAccessLevel; return this; }
        public SchemaBuilder SetVendorId(string vendorId) { _schema.VendorId = vendorId; return this; }
        public SchemaBuilder SetSchemaName(string schemaName) { _schema.SchemaName = schemaName; return this; }

        /// <summary>
        /// Any Type is accepted here. Revit takes only its supported field types and needs a spec
        /// for floating-point fields.
        /// </summary>
        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            Field field = new Field { FieldName = fieldName, ValueType = fieldType, Schema = _schema };
            _schema.Fields.Add(field);
            return new FieldBuilder(field);
        }

        /// <summary>Registers the schema; building one whose GUID is already registered is an error, as in Revit.</summary>
        public Schema Finish()
        {
            if (Schema.Lookup(_schema.GUID) != null)
                throw new InvalidOperationException("A schema with this GUID already exists.");
            Schema.Add(_schema);
            return _schema;
        }
    }

    /// <summary>The values of a schema's fields; an entity made without a schema is not valid.</summary>
    public class Entity
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public Entity() { }
        public Entity(Schema schema) { Schema = schema; }

        public Schema Schema { get; }
        public bool IsValid() { return Schema != null; }

        public FieldType Get<FieldType>(Field field)
        {
            object value;
            if (!IsValid())
                throw new InvalidOperationException("The entity is not valid.");
            return Values.TryGetValue(field.FieldName, out value) ? (FieldType)value : default(FieldType);
        }

        /// <summary>
        /// The stub checks neither that the value's type matches the field's nor that the field
        /// belongs to this entity's schema. Revit rejects both with an exception.
        /// </summary>
        public void Set<FieldType>(Field field, FieldType value)
        {
            if (!IsValid())
                throw new InvalidOperationException("The entity is not valid.");
            Values[field.FieldName] = value;
        }

        internal Entity Copy()
        {
            Entity copy = new Entity(Schema);
            foreach (var kv in Values)
                copy.Values[kv.Key] = kv.Value;
            return copy;
        }
    }
}
