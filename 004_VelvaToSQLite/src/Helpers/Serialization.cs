/*
 * Converts objects into Json.NET dynamic trees and flattens collections of items into lists of
 * property-name/value dictionaries. Serialize round-trips the main object through JSON, then for
 * each tuple builds such a list from the Item3 collection and stores it under the Item1 name.
 * SingleSerialize does the same for one collection and returns the array as a JToken.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace VelvaTo.SQLite.Helpers
{
    public class Serialization
    {
        public static dynamic Serialize(dynamic item, Tuple<string, Type, dynamic>[] parts = null)
        {
            // Round-tripping through JSON yields a Json.NET token that can be indexed by member
            // name below.
            dynamic result = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(item));
            if (parts != null)
            {
                foreach (Tuple<string, Type, dynamic> parsable in parts)
                {
                    List<IDictionary<string, dynamic>> parsableResult = new List<IDictionary<string, dynamic>>();

                    // Item3 must be enumerable. Null entries are dropped, so the output can be
                    // shorter than the input.
                    foreach (var p in parsable.Item3)
                    {
                        //Add only if it's not null
                        if (p != null)
                        {
                            // Properties come from the first interface the type reports, so only
                            // members declared there are copied. A type with no interface throws
                            // IndexOutOfRangeException.
                            System.Reflection.PropertyInfo[] properties = parsable.Item2.GetInterfaces()[0].GetProperties(BindingFlags.Public | BindingFlags.Instance);
                            IDictionary<string, dynamic> itemProperties = new Dictionary<string, dynamic>();
                            foreach (PropertyInfo prop in properties)
                            {
                                itemProperties.Add(prop.Name, prop.GetValue(p, null));
                            }
                            parsableResult.Add(itemProperties);
                        }
                    }

                    dynamic parsedPart = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(parsableResult));


                    // Adds or replaces the member named Item1, which requires result to be a JSON
                    // object.
                    result[parsable.Item1] = parsedPart;
                }
            }


            return result;
        }

        public static JToken SingleSerialize(Type ObjType, dynamic Obj)
        {
            List<IDictionary<string, dynamic>> parsableResult = new List<IDictionary<string, dynamic>>();
            foreach (var p in Obj)
            {
                //Add only if it's not null
                if (p != null)
                {
                    // Reads the same first-interface property set as Serialize, repeated for every
                    // non-null item.
                    System.Reflection.PropertyInfo[] properties = ObjType.GetInterfaces()[0].GetProperties(BindingFlags.Public | BindingFlags.Instance);
                    IDictionary<string, dynamic> itemProperties = new Dictionary<string, dynamic>();
                    foreach (PropertyInfo prop in properties)
                    {
                        itemProperties.Add(prop.Name, prop.GetValue(p, null));
                    }
                    parsableResult.Add(itemProperties);
                }
            }
    
            // An empty or all-null input yields an empty JSON array.
            return JToken.Parse(JsonConvert.SerializeObject(parsableResult));
        }
    }
}
