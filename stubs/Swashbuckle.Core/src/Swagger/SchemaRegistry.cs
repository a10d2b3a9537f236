// Stand-in for Swashbuckle.Core (not served by NuGet here): builds the Swagger schema of a .NET type
// and keeps the named schemas of complex types as the document's definitions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Swashbuckle.Swagger
{
    public class SchemaRegistry
    {
        private readonly bool _useFullTypeNameInSchemaIds;
        private readonly bool _describeAllEnumsAsStrings;
        private readonly bool _camelCaseEnums;
        private readonly XmlComments _xmlComments;

        internal SchemaRegistry(bool useFullTypeNameInSchemaIds, bool describeAllEnumsAsStrings, bool camelCaseEnums, XmlComments xmlComments)
        {
            _useFullTypeNameInSchemaIds = useFullTypeNameInSchemaIds;
            _describeAllEnumsAsStrings = describeAllEnumsAsStrings;
            _camelCaseEnums = camelCaseEnums;
            _xmlComments = xmlComments;
            Definitions = new SortedDictionary<string, Schema>();
        }

        internal IDictionary<string, Schema> Definitions { get; private set; }

        internal Schema GetOrRegister(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;

            Schema primitive = CreatePrimitiveSchema(type);
            if (primitive != null)
                return primitive;

            if (type.IsEnum)
                return CreateEnumSchema(type);

            if (typeof(JToken).IsAssignableFrom(type))
                return new Schema { type = type == typeof(JArray) ? "array" : "object", items = type == typeof(JArray) ? new Schema { type = "object" } : null };

            if (type == typeof(object) || typeof(DataTable).IsAssignableFrom(type) || typeof(DataSet).IsAssignableFrom(type))
                return new Schema { type = "object" };

            Type dictionaryValueType = GetDictionaryValueType(type);
            if (dictionaryValueType != null)
                return new Schema { type = "object", additionalProperties = GetOrRegister(dictionaryValueType) };

            Type itemType = GetEnumerableItemType(type);
            if (itemType != null)
                return new Schema { type = "array", items = GetOrRegister(itemType) };

            string schemaId = GetSchemaId(type);
            if (!Definitions.ContainsKey(schemaId))
            {
                // The schema is never given a required list. Swashbuckle fills that list from the
                // required settings of the Json.NET contract.
                var schema = new Schema { type = "object", properties = new Dictionary<string, Schema>() };
                Definitions[schemaId] = schema;
                schema.description = _xmlComments?.GetTypeSummary(type);

                // Properties are taken from public instance properties by reflection and named by
                // JsonProperty or the CLR name. Swashbuckle reads the members from the Json.NET
                // contract instead, so a camel-casing resolver and public fields are not reflected
                // here.
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.GetIndexParameters().Length > 0 || property.GetCustomAttribute<JsonIgnoreAttribute>() != null)
                        continue;

                    string name = property.GetCustomAttribute<JsonPropertyAttribute>()?.PropertyName ?? property.Name;
                    Schema propertySchema = GetOrRegister(property.PropertyType);
                    string description = _xmlComments?.GetPropertySummary(property);
                    if (description != null)
                    {
                        propertySchema = propertySchema.@ref != null
                            ? new Schema { @ref = propertySchema.@ref, description = description }
                            : Copy(propertySchema, description);
                    }
                    schema.properties[name] = propertySchema;
                }
            }

            return new Schema { @ref = "#/definitions/" + schemaId };
        }

        internal static Schema CreatePrimitiveSchema(Type type)
        {
            if (type == typeof(string) || type == typeof(char)) return new Schema { type = "string" };
            if (type == typeof(bool)) return new Schema { type = "boolean" };
            if (type == typeof(byte) || type == typeof(sbyte) || type == typeof(short) || type == typeof(ushort) || type == typeof(int))
                return new Schema { type = "integer", format = "int32" };
            if (type == typeof(uint) || type == typeof(long) || type == typeof(ulong)) return new Schema { type = "integer", format = "int64" };
            if (type == typeof(float)) return new Schema { type = "number", format = "float" };
            if (type == typeof(double) || type == typeof(decimal)) return new Schema { type = "number", format = "double" };
            if (type == typeof(DateTime) || type == typeof(DateTimeOffset)) return new Schema { type = "string", format = "date-time" };
            if (type == typeof(Guid)) return new Schema { type = "string", format = "uuid" };
            if (type == typeof(TimeSpan) || type == typeof(Uri)) return new Schema { type = "string" };
            if (type == typeof(byte[])) return new Schema { type = "string", format = "byte" };
            return null;
        }

        private Schema CreateEnumSchema(Type type)
        {
            if (_describeAllEnumsAsStrings)
            {
                return new Schema
                {
                    type = "string",
                    @enum = Enum.GetNames(type)
                        .Select(n => (object)(_camelCaseEnums ? char.ToLowerInvariant(n[0]) + n.Substring(1) : n))
                        .ToList()
                };
            }

            return new Schema
            {
                type = "integer",
                format = "int32",
                @enum = Enum.GetValues(type).Cast<object>().Select(v => (object)Convert.ToInt64(v)).ToList()
            };
        }

        private string GetSchemaId(Type type)
        {
            string name = _useFullTypeNameInSchemaIds ? (type.FullName ?? type.Name) : type.Name;
            if (type.IsGenericType)
            {
                string baseName = name.Contains('`') ? name.Substring(0, name.IndexOf('`')) : name;
                name = baseName + "[" + string.Join(",", type.GetGenericArguments().Select(GetSchemaId)) + "]";
            }
            return name.Replace('+', '.');
        }

        private static Type GetDictionaryValueType(Type type)
        {
            Type dictionary = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IDictionary<,>)
                ? type
                : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
            return dictionary?.GetGenericArguments()[1];
        }

        private static Type GetEnumerableItemType(Type type)
        {
            if (type.IsArray)
                return type.GetElementType();

            Type enumerable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? type
                : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            if (enumerable != null)
                return enumerable.GetGenericArguments()[0];

            return typeof(IEnumerable).IsAssignableFrom(type) ? typeof(object) : null;
        }

        private static Schema Copy(Schema schema, string description)
        {
            return new Schema
            {
                type = schema.type,
                format = schema.format,
                items = schema.items,
                additionalProperties = schema.additionalProperties,
                @enum = schema.@enum,
                description = description
            };
        }
    }
}
