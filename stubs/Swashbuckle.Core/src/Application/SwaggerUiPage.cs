// Stand-in for Swashbuckle.Core (not served by NuGet here): a plain HTML page that loads the Swagger
// document from swagger/docs/{apiVersion}, lists its operations and can send a request to each,
// with the API keys that EnableApiKeySupport names as headers or query values.
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace Swashbuckle.Application
{
    internal static class SwaggerUiPage
    {
        /// <summary>
        /// This builds a small hand-written page in place of the swagger-ui application that
        /// Swashbuckle embeds. The page loads only the document of the version given to
        /// SingleApiVersion. It lists the operations with a Send button for each, and shows no
        /// model definitions or authorization flows.
        /// </summary>
        public static string Render(SwaggerDocsConfig docsConfig, SwaggerUiConfig uiConfig)
        {
            string docsUrl = "../docs/" + WebUtility.UrlEncode(docsConfig.Info.Version ?? "v1");
            string apiKeys = JsonConvert.SerializeObject(uiConfig.ApiKeys.Select(k => new { name = k.Key, @in = k.Value }));
            return Template
                .Replace("{{title}}", WebUtility.HtmlEncode(docsConfig.Info.Title ?? "API"))
                .Replace("{{docsUrl}}", JsonConvert.SerializeObject(docsUrl))
                .Replace("{{apiKeys}}", apiKeys);
        }

        private const string Template = @"<!DOCTYPE html>
<html>
<head>
<meta charset=""utf-8"">
<title>{{title}} - Swagger</title>
<style>
body { font-family: sans-serif; margin: 1em 2em; }
.op { border: 1px solid #ccc; margin: .5em 0; padding: .3em .6em; }
.m { display: inline-block; width: 5em; font-weight: bold; text-transform: uppercase; }
.d { color: #555; }
table { border-collapse: collapse; margin: .3em 0; }
td, th { border: 1px solid #ddd; padding: .2em .4em; text-align: left; vertical-align: top; }
pre { background: #f6f6f6; padding: .4em; overflow: auto; max-height: 20em; }
</style>
</head>
<body>
<h1 id=""title"">{{title}}</h1>
<p><a id=""docs"" href=""#"">Swagger document</a></p>
<div id=""keys""></div>
<div id=""ops"">Loading...</div>
<script>
var docsUrl = {{docsUrl}};
var apiKeys = {{apiKeys}};
var doc;
function el(tag, text, cls) { var e = document.createElement(tag); if (text != null) e.textContent = text; if (cls) e.className = cls; return e; }
function keyValues() { return apiKeys.map(function (k, i) { return { name: k.name, in: k.in, value: document.getElementById('key' + i).value }; }); }
function send(path, method, op, inputs, out) {
  var url = path, query = [], headers = { 'Accept': 'application/json' }, body;
  (op.parameters || []).forEach(function (p, i) {
    var v = inputs[i].value;
    if (p.in === 'path') url = url.replace('{' + p.name + '}', encodeURIComponent(v));
    else if (p.in === 'query' && v !== '') query.push(encodeURIComponent(p.name) + '=' + encodeURIComponent(v));
    else if (p.in === 'header' && v !== '') headers[p.name] = v;
    else if (p.in === 'body' && v !== '') { body = v; headers['Content-Type'] = 'application/json'; }
  });
  keyValues().forEach(function (k) {
    if (k.value === '') return;
    if (k.in === 'query') query.push(encodeURIComponent(k.name) + '=' + encodeURIComponent(k.value)); else headers[k.name] = k.value;
  });
  var base = (doc.basePath || '').replace(/\/$/, '');
  fetch(base + url + (query.length ? '?' + query.join('&') : ''), { method: method.toUpperCase(), headers: headers, body: body })
    .then(function (r) { return r.text().then(function (t) { out.textContent = r.status + ' ' + r.statusText + '\n' + t; }); })
    .catch(function (e) { out.textContent = e; });
}
function render() {
  var keys = document.getElementById('keys');
  apiKeys.forEach(function (k, i) {
    var l = el('label', k.name + ' (' + k.in + '): '); var inp = el('input'); inp.id = 'key' + i; inp.size = 50;
    l.appendChild(inp); keys.appendChild(l); keys.appendChild(el('br'));
  });
  var ops = document.getElementById('ops'); ops.textContent = '';
  if (doc.info && doc.info.title) document.getElementById('title').textContent = doc.info.title + ' ' + (doc.info.version || '');
  Object.keys(doc.paths || {}).forEach(function (path) {
    ['get', 'put', 'post', 'delete', 'options', 'head', 'patch'].forEach(function (method) {
      var op = doc.paths[path][method]; if (!op) return;
      var div = el('div', null, 'op'), head = el('div');
      head.appendChild(el('span', method, 'm')); head.appendChild(el('code', path)); head.appendChild(el('span', ' ' + (op.summary || ''), 'd'));
      div.appendChild(head);
      if (op.description) div.appendChild(el('p', op.description, 'd'));
      var inputs = [];
      if (op.parameters && op.parameters.length) {
        var t = el('table'), hr = el('tr');
        ['name', 'in', 'type', 'required', 'description', 'value'].forEach(function (h) { hr.appendChild(el('th', h)); });
        t.appendChild(hr);
        op.parameters.forEach(function (p) {
          var tr = el('tr');
          tr.appendChild(el('td', p.name)); tr.appendChild(el('td', p.in));
          tr.appendChild(el('td', p.type || (p.schema ? (p.schema.$ref || p.schema.type) : '')));
          tr.appendChild(el('td', p.required ? 'yes' : 'no')); tr.appendChild(el('td', p.description || ''));
          var inp = el(p.in === 'body' ? 'textarea' : 'input'); if (p.default != null) inp.value = p.default;
          var td = el('td'); td.appendChild(inp); tr.appendChild(td); t.appendChild(tr); inputs.push(inp);
        });
        div.appendChild(t);
      }
      var out = el('pre'), b = el('button', 'Send');
      b.onclick = function () { send(path, method, op, inputs, out); };
      div.appendChild(b); div.appendChild(out); ops.appendChild(div);
    });
  });
}
document.getElementById('docs').href = docsUrl;
fetch(docsUrl).then(function (r) { return r.json(); }).then(function (d) { doc = d; render(); })
  .catch(function (e) { document.getElementById('ops').textContent = 'Could not load ' + docsUrl + ': ' + e; });
</script>
</body>
</html>";
    }
}
