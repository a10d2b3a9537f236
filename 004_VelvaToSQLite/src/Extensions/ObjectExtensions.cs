/*
 * Reflection and Json.NET helpers. CopyIfDifferent walks the source's read/write properties and
 * writes into the destination only values that are non-null, different, not excluded by a
 * PropertiesToIgnore entry and not empty. A nested object is assigned whole when the destination
 * slot is null, or merged recursively otherwise. A flag chooses whether a property counts by
 * checking the serialized source with HasProperties or the destination with HasProperty.
 */
using Newtonsoft.Json.Linq;
using VelvaTo.SQLite.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace VelvaTo.SQLite.Extensions
{
    /// <summary>
    /// An entry matches a source property only when both Name and Type equal the property's name
    /// and declared type.
    /// </summary>
    public class PropertiesToIgnore
    {
        public Type Type { get; set; }
        public string Name { get; set; }
        public Object ValueToIgnore { get; set; }
    }

    public static class ObjectExtensions
    {
        /// <summary>
        /// Expects a non-null value. Enums report their underlying type code, so a zero enum counts
        /// as zero, while bool, char, DateTime and other types return false.
        /// </summary>
        private static bool IsZeroValue(object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Byte: return (byte)value == 0;
                case TypeCode.SByte: return (sbyte)value == 0;
                case TypeCode.Int16: return (short)value == 0;
                case TypeCode.Int32: return (int)value == 0;
                case TypeCode.Int64: return (long)value == 0;
                case TypeCode.UInt16: return (ushort)value == 0;
                case TypeCode.UInt32: return (uint)value == 0;
                case TypeCode.UInt64: return (ulong)value == 0;
                case TypeCode.Single: return (float)value == 0f;
                case TypeCode.Double: return (double)value == 0d;
                case TypeCode.Decimal: return (decimal)value == decimal.Zero;
                default: return false;
            }
        }

        public static void CopyIfDifferent<T1, T2>(T1 source, T2 destination, List<PropertiesToIgnore> propertiesToIgnore = null, Newtonsoft.Json.JsonSerializer jsonSerializer = null, bool useReflectionMethodToSearchForProperties = false)
        {
            var sourceProperties = source.GetType().GetProperties();
            foreach (PropertyInfo property in sourceProperties)
            {
                if (property.CanRead && property.CanWrite)
                {
                    Boolean objectHasProperties = false;

                    //Validar se T2 (property) foi deserializado e se tem nesse atributo dentro: 'Inputs' como exemplo
                    if (!useReflectionMethodToSearchForProperties && source.HasProperties(property.Name, jsonSerializer)) { objectHasProperties = true; }
                    else
                    {
                        //Validar se T1 (source) tem as mesmas properties de T2 que foi passado no GlobalInits 
                        if (useReflectionMethodToSearchForProperties && destination.HasProperty(property.Name)) { objectHasProperties = true; }
                    }

                    if (objectHasProperties)
                    {
                        var destinationProperty = destination.GetType().GetProperty(property.Name);
                        var sourceValue = property.GetValue(source);
                        var destinationValue = destinationProperty.GetValue(destination);

                        // Null source values never overwrite, and equal values, judged by the
                        // source value's Equals, are left alone.
                        if (sourceValue != null && !sourceValue.Equals(destinationValue))
                        {
                            PropertiesToIgnore propertyToIgnore = null;

                            if (propertiesToIgnore != null)
                                propertyToIgnore = propertiesToIgnore.FirstOrDefault(p => p.Name == property.Name && p.Type == property.PropertyType);

                            // Copying goes ahead when no entry matches, or when the entry's
                            // ValueToIgnore is non-null and the source differs from it after
                            // Convert.ChangeType. An entry with a null ValueToIgnore blocks the
                            // property entirely. For example, ValueToIgnore 0 on an int Count
                            // skips Count only while the source holds 0.
                            if (propertyToIgnore == null || (propertyToIgnore.ValueToIgnore != null && (propertyToIgnore.ValueToIgnore == null || !sourceValue.Equals(Convert.ChangeType(propertyToIgnore.ValueToIgnore, propertyToIgnore.Type)))))
                            {
                                //Se as classes forem outros objectos, que tbm tem classes dentro, fazer a recurssividade
                                if (property.PropertyType.IsValueType && !IsZeroValue(sourceValue)
                                   || property.PropertyType == typeof(string)
                                   || typeof(System.Collections.IEnumerable).IsAssignableFrom(property.PropertyType))
                                {
                                    var sourceEnumerable = sourceValue as IEnumerable;
                                    // Strings and collections are written only when non-empty, so
                                    // "" or an empty list leaves the destination untouched.
                                    if (sourceEnumerable == null || sourceEnumerable.Cast<object>().Any())
                                    {
                                        destinationProperty.SetValue(destination, sourceValue);
                                    }
                                }
                                else if (destinationValue == null && !property.PropertyType.IsValueType)
                                {
                                    // The destination receives the same source reference, so both
                                    // objects share the nested instance afterwards.
                                    destinationProperty.SetValue(destination, sourceValue);
                                }
                                else
                                {
                                    // Both nested objects exist, so their properties are merged
                                    // with the same options rather than replacing the destination
                                    // instance.
                                    CopyIfDifferent<object, object>(sourceValue, destinationValue, propertiesToIgnore, jsonSerializer, useReflectionMethodToSearchForProperties);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// propertyName goes to SelectToken, so it is read as a JSON path and a dotted name reaches
        /// into nested objects.
        /// </summary>
        public static bool HasProperties(this object obj, string propertyName, Newtonsoft.Json.JsonSerializer jsonSerializer = null) { return jsonSerializer != null ? JToken.FromObject(obj, jsonSerializer).SelectToken(propertyName) != null : JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(obj)).SelectToken(propertyName) != null; }

        public static bool HasProperty(this object obj, string propertyName)
        {
            if (obj == null) return false;
            return obj.GetType().GetProperty(propertyName) != null;
        }

        /// <summary>
        /// Converts the JObject into T. NullValueHandling.Ignore makes JSON nulls leave the
        /// matching members at their defaults.
        /// </summary>
        public static T SerializeObject<T>(this JObject Obj, ISmartApp smartApp) 
        {
            var serializer = new Newtonsoft.Json.JsonSerializer()
            {
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
            };
            return Obj.ToObject<T>(serializer);
        }

        //Extension method to set properties values.
        public static void SetPropertyIgnoreCase<T>(this T obj, string propertyName, object value)
        {
            // When nothing matches, prop is null and the call does nothing. Two properties that
            // differ only by case make GetProperty throw AmbiguousMatchException.
            var prop = obj.GetType().GetProperty(propertyName,
                BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);

            prop?.SetValue(obj, value, null);
        }

        public static object GetPropertyIgnoreCase<T>(this T obj, string propertyName)
        {
            var prop = obj.GetType().GetProperty(propertyName,
                BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);

            return prop?.GetValue(obj, null);
        }

        /// <summary>
        /// Uses the static type T, not obj's runtime type, so an instance passed as object yields
        /// an empty list.
        /// </summary>
        public static List<PropertyInfo> GetAllProperties<T>(this T obj) { return typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public).ToList(); }

        /// <summary>
        /// Lazily yields matches depth-first, each control before its own children, and still
        /// searches containers that do not match.
        /// </summary>
        public static IEnumerable<T> GetAllControls<T>(this Control control) where T : Control
        {
            IEnumerable<Control> controls = control.Controls.Cast<Control>();

            foreach (var ctrl in controls)
            {
                if (ctrl is T)
                    yield return (T)ctrl;

                if (ctrl.Controls.Count > 0)
                    foreach (var innerCtrl in ctrl.GetAllControls<T>())
                        yield return innerCtrl;
            }
        }
    }
}
