// Stand-in for Swashbuckle.Core (not served by NuGet here): reads the compiler's XML documentation
// files named by IncludeXmlComments and answers the summaries of actions, parameters, types and
// properties. The files are read when a document is first built, not when they are named.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web.Http.Controllers;
using System.Xml.Linq;

namespace Swashbuckle.Swagger
{
    internal class XmlComments
    {
        private readonly Dictionary<string, XElement> _members = new Dictionary<string, XElement>();

        public XmlComments(IEnumerable<string> filePaths)
        {
            foreach (string filePath in filePaths)
            {
                XDocument document = XDocument.Load(filePath);
                foreach (XElement member in document.Descendants("member"))
                {
                    string name = (string)member.Attribute("name");
                    if (name != null)
                        _members[name] = member;
                }
            }
        }

        public string GetTypeSummary(Type type)
        {
            return Text(Find("T:" + TypeName(type)), "summary");
        }

        public string GetPropertySummary(PropertyInfo property)
        {
            return Text(Find("P:" + TypeName(property.DeclaringType) + "." + property.Name), "summary");
        }

        public XElement GetActionMember(HttpActionDescriptor actionDescriptor)
        {
            var reflected = actionDescriptor as ReflectedHttpActionDescriptor;
            return reflected?.MethodInfo == null ? null : Find(MethodName(reflected.MethodInfo));
        }

        public static string Text(XElement member, string elementName, string nameAttribute = null)
        {
            XElement element = member?.Elements(elementName)
                .FirstOrDefault(e => nameAttribute == null || (string)e.Attribute("name") == nameAttribute);
            if (element == null)
                return null;

            // <see cref="T:X.Y"/> and <paramref name="p"/> are shown by their short names.
            string text = string.Concat(element.Nodes().Select(n =>
            {
                var e = n as XElement;
                if (e == null)
                    return n.ToString();
                string reference = (string)e.Attribute("cref") ?? (string)e.Attribute("name") ?? e.Value;
                return reference.Substring(reference.LastIndexOfAny(new[] { '.', ':' }) + 1);
            }));
            text = Regex.Replace(System.Net.WebUtility.HtmlDecode(text), @"\s+", " ").Trim();
            return text.Length == 0 ? null : text;
        }

        private XElement Find(string memberName)
        {
            _members.TryGetValue(memberName, out XElement member);
            return member;
        }

        private static string MethodName(MethodInfo method)
        {
            string name = "M:" + TypeName(method.DeclaringType) + "." + method.Name;
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length > 0)
                name += "(" + string.Join(",", parameters.Select(p => ParameterTypeName(p.ParameterType))) + ")";
            return name;
        }

        private static string TypeName(Type type)
        {
            return (type.FullName ?? type.Name).Replace('+', '.');
        }

        private static string ParameterTypeName(Type type)
        {
            if (type.IsByRef)
                return ParameterTypeName(type.GetElementType()) + "@";
            if (type.IsArray)
                return ParameterTypeName(type.GetElementType()) + "[]";
            if (type.IsGenericType)
            {
                string definition = type.GetGenericTypeDefinition().FullName;
                definition = definition.Substring(0, definition.IndexOf('`')).Replace('+', '.');
                return definition + "{" + string.Join(",", type.GetGenericArguments().Select(ParameterTypeName)) + "}";
            }
            return TypeName(type);
        }
    }
}
