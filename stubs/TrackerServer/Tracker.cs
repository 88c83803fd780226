// Part of the stand-in for the project-tracking server: the calls the portal makes, answered
// from and applied to the Store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace TrackerServer
{
    public class Tracker
    {
        private static readonly byte[] DefaultAvatar = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

        private readonly Store _store;
        private readonly Dictionary<string, Dictionary<string, KeyValuePair<string, byte[]>>> _containers =
            new Dictionary<string, Dictionary<string, KeyValuePair<string, byte[]>>>();
        private string _storageToken;

        public Tracker(Store store)
        {
            _store = store;
        }

        public Dictionary<string, string> ResetTokens { get; } = new Dictionary<string, string>();

        public async Task Handle(HttpContext context)
        {
            var request = context.Request;
            var path = request.Path.Value.TrimEnd('/').ToLowerInvariant();
            var segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            var method = request.Headers["X-HTTP-Method-Override"].FirstOrDefault() ?? request.Method;
            try
            {
                if (path == "/auth/v1.0" || path.StartsWith("/swift/v1"))
                {
                    await HandleStorage(context, path);
                    return;
                }
                if (request.Query["token"] != (string)_store.Data["token"])
                {
                    context.Response.StatusCode = 401;
                    return;
                }
                var body = await ReadBody(context);
                JToken reply;
                lock (_store.Lock)
                {
                    reply = Dispatch(context, path, segments, method, body);
                }
                if (reply != null)
                {
                    await WriteJson(context, reply);
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is ArgumentException)
            {
                context.Response.StatusCode = 400;
                await WriteJson(context, new JObject { ["message"] = e.Message });
            }
        }

        private JToken Dispatch(HttpContext context, string path, string[] segments, string method, JToken body)
        {
            var query = context.Request.Query;
            if (segments.Length == 3 && path.StartsWith("/api/v2/"))
            {
                var parameters = method == "GET" && context.Request.Method == "POST" ? body : null;
                return new JObject
                {
                    ["items"] = Query(segments[2], Parameter(parameters, query, "select"), Parameter(parameters, query, "where"),
                        Parameter(parameters, query, "orderBy"), Parameter(parameters, query, "skip"), Parameter(parameters, query, "take"))
                };
            }
            switch (path)
            {
                case "/api/v1/authentication":
                    return new JObject();
                case "/api/commands/v1/executemany":
                    foreach (var command in body.Children<JObject>())
                    {
                        var resource = (JObject)command["resource"];
                        var entity = _store.Find((string)resource["resourceType"] + "s", (int)resource["id"]) ?? throw new ArgumentException("No such resource");
                        resource.Remove("resourceType");
                        Merge(entity, resource);
                    }
                    return new JObject { ["results"] = body };
                case "/api/login/validate":
                    var user = _store.Collection("users").Children<JObject>().FirstOrDefault(u =>
                        (Same(u["login"], body["login"]) || Same(u["email"], body["login"])) && (string)u["password"] == (string)body["password"]);
                    context.Response.StatusCode = user == null ? 401 : 200;
                    return new JObject { ["isValid"] = user != null };
                case "/api/login/validaterequester":
                    var requester = FindRequester((string)body["email"]);
                    return new JObject { ["isValid"] = requester != null && (string)requester["password"] == (string)body["password"] };
                case "/api/login/requesterforgot":
                    if (FindRequester((string)body["email"]) is JObject forgetful)
                    {
                        var token = Guid.NewGuid().ToString();
                        ResetTokens[token] = (string)forgetful["email"];
                        Console.WriteLine($"Password reset link for {forgetful["email"]}: /Auth/ResetPassword?token={token}");
                    }
                    return new JObject();
                case "/api/login/validateforgottoken":
                    return ResetTokens.ContainsKey((string)body["token"] ?? "") ? new JObject() : Error(context, 400, "The reset token was not found");
                case "/api/login/resetpassword":
                    if (!ResetTokens.TryGetValue((string)body["token"] ?? "", out var email)) return Error(context, 400, "The reset token was not found");
                    ResetTokens.Remove((string)body["token"]);
                    FindRequester(email)["password"] = body["password"];
                    return new JObject { ["email"] = email };
                case "/pageservices/actionsservice.asmx/sendfeedbackfromuser":
                    _store.Collection("feedback").Add(body);
                    return new JObject();
                case "/uploadfile.ashx":
                    return new JObject { ["items"] = new JArray(Upload(context)) };
                case "/attachment.aspx":
                case "/getthumbnail.ashx":
                    var attachment = _store.Find("attachments", int.Parse(context.Request.Query["AttachmentID"]));
                    if (attachment == null) return Error(context, 404, "No such attachment");
                    return WriteFile(context, Convert.FromBase64String((string)attachment["content"]), (string)attachment["mimeType"], (string)attachment["name"]);
                case "/avatar.ashx":
                    return Avatar(context, method);
            }
            if (segments.Length >= 3 && segments[0] == "api" && segments[1] == "v1" && segments[2].EndsWith(".asmx"))
            {
                var parent = segments[2].Substring(0, segments[2].Length - ".asmx".Length);
                var id = int.Parse(segments[3]);
                if (method == "DELETE" && segments.Length == 4)
                {
                    return Delete(context, parent, id);
                }
                var entity = _store.Find(parent, id) ?? throw new ArgumentException("No such entity");
                if (method == "DELETE")
                {
                    var children = (JArray)entity[segments[4]];
                    children?.Where(child => (int?)child["id"] == int.Parse(segments[5])).ToList().ForEach(child => child.Remove());
                    return new JObject();
                }
                foreach (var property in body.Children<JProperty>().Where(p => p.Value is JArray))
                {
                    var children = entity[property.Name] as JArray ?? (JArray)(entity[property.Name] = new JArray());
                    foreach (var child in property.Value.Where(c => children.All(existing => (int?)existing["id"] != (int?)c["id"])))
                    {
                        children.Add(new JObject { ["id"] = child["id"] });
                    }
                }
                return _store.Output(entity);
            }
            if (segments.Length >= 3 && segments[0] == "api" && segments[1] == "v1" && _store.Collection(segments[2]) != null)
            {
                if (segments.Length == 4 && method == "GET")
                {
                    var include = ((string)context.Request.Query["include"] ?? "").Replace('[', '{').Replace(']', '}');
                    var items = Query(segments[2], include, "id = " + int.Parse(segments[3]), null, null, null);
                    return items.FirstOrDefault() ?? Error(context, 404, "No such entity");
                }
                if (segments.Length == 4 && method == "DELETE")
                {
                    return Delete(context, segments[2], int.Parse(segments[3]));
                }
                if (segments.Length == 3 && method == "POST")
                {
                    return Save(context, segments[2], (JObject)body);
                }
            }
            return Error(context, 404, "Unknown call " + path);
        }

        private static string Parameter(JToken parameters, IQueryCollection query, string name)
        {
            return parameters != null ? (string)parameters[name] : query[name].FirstOrDefault();
        }

        public JArray Query(string resource, string select, string where, string orderBy, string skip, string take)
        {
            var collection = _store.Collection(resource) ?? throw new ArgumentException("Unknown resource " + resource);
            var language = new QueryLanguage(_store);
            IEnumerable<JToken> items = collection.Children<JObject>().ToList<JToken>();
            if (!string.IsNullOrWhiteSpace(where))
            {
                var filter = language.Parse(where);
                items = items.Where(item => filter(item) is JValue value && value.Type == JTokenType.Boolean && (bool)value).ToList();
            }
            if (!string.IsNullOrWhiteSpace(orderBy))
            {
                IOrderedEnumerable<JToken> ordered = null;
                foreach (var part in orderBy.Split(','))
                {
                    var words = part.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    var key = language.Parse(words[0]);
                    var descending = words.Length > 1 && words[1].Equals("desc", StringComparison.OrdinalIgnoreCase);
                    var comparer = Comparer<JToken>.Create(QueryLanguage.Compare);
                    ordered = ordered == null
                        ? (descending ? items.OrderByDescending(key, comparer) : items.OrderBy(key, comparer))
                        : (descending ? ordered.ThenByDescending(key, comparer) : ordered.ThenBy(key, comparer));
                }
                items = ordered.ToList();
            }
            items = items.Skip(string.IsNullOrEmpty(skip) ? 0 : int.Parse(skip)).Take(string.IsNullOrEmpty(take) ? 25 : int.Parse(take));
            var projection = string.IsNullOrWhiteSpace(select) ? (Func<JToken, JToken>)_store.Output : language.Parse(select);
            return new JArray(items.Select(item => projection(item)));
        }

        private JToken Save(HttpContext context, string resource, JObject body)
        {
            var id = (int?)body["id"];
            var entity = id == null ? null : _store.Find(resource, id.Value);
            if (id != null && entity == null) return Error(context, 404, "No such entity");
            body.Remove("id");
            if (entity == null)
            {
                entity = _store.Add(resource, new JObject { ["createDate"] = DateTime.UtcNow });
                Created(resource, entity, body);
            }
            Merge(entity, body);
            return _store.Output(entity);
        }

        private void Created(string resource, JObject entity, JObject body)
        {
            switch (resource.ToLowerInvariant())
            {
                case "requests":
                    entity["isPrivate"] = false;
                    entity["slaveRelations"] = new JArray();
                    var process = _store.Navigate(_store.Find("projects", (int?)body["project"]?["id"] ?? 0), "process");
                    var initial = _store.Collection("entityStates").Children<JObject>().FirstOrDefault(state =>
                        (bool?)state["isInitial"] == true && Same(state["entityType"]?["name"], "Request") &&
                        (int?)_store.Navigate(_store.Navigate(state, "workflow"), "process")?["id"] == (int?)process?["id"]);
                    entity["entityState"] = initial == null ? null : new JObject { ["id"] = initial["id"] };
                    break;
                case "requesters":
                    entity["kind"] = "Requester";
                    var token = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{body["email"]}:{Guid.NewGuid()}"));
                    var date = Convert.ToBase64String(Encoding.UTF8.GetBytes(DateTime.UtcNow.AddDays(7).ToString("s", CultureInfo.InvariantCulture)));
                    Console.WriteLine($"Activation link for {body["email"]}: /activateUser?token={Uri.EscapeDataString(token)}&date={Uri.EscapeDataString(date)}&valid={ActivationHash(token, date)}");
                    break;
            }
        }

        private string ActivationHash(string token, string date)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes($"{token}:{date}:{_store.Data["activationSalt"]}"));
            return string.Concat(hash.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// Copies the sent fields onto the stored entity; a request's custom fields are kept in
        /// its customValues.
        /// </summary>
        private static void Merge(JObject entity, JObject changes)
        {
            // A null is a field that was not sent.
            foreach (var property in changes.Properties().Where(p => p.Value.Type != JTokenType.Null).ToList())
            {
                if (property.Name.Equals("customFields", StringComparison.OrdinalIgnoreCase) && (string)entity[Store.ResourceKey] == "requests")
                {
                    var values = (JArray)(entity["customValues"]?["customFields"] ?? (entity["customValues"] = new JObject { ["customFields"] = new JArray() })["customFields"]);
                    foreach (var field in property.Value.Children<JObject>())
                    {
                        values.Children<JObject>().Where(v => Same(v["name"], field["name"])).ToList().ForEach(v => v.Remove());
                        values.Add(new JObject { ["name"] = field["name"], ["type"] = field["type"], ["value"] = field["value"] });
                    }
                    continue;
                }
                var existing = entity.Properties().FirstOrDefault(p => p.Name.Equals(property.Name, StringComparison.OrdinalIgnoreCase));
                entity[existing?.Name ?? property.Name] = Reference(property.Value);
            }
        }

        /// <summary>
        /// A reference to another entity is kept as its id alone.
        /// </summary>
        private static JToken Reference(JToken value)
        {
            if (value is JArray array && array.All(member => member is JObject o && o["id"] != null))
                return new JArray(array.Select(Reference));
            return value is JObject reference && reference["id"] != null ? new JObject { ["id"] = reference["id"] } : value;
        }

        private JToken Delete(HttpContext context, string resource, int id)
        {
            var entity = _store.Find(resource, id);
            if (entity == null) return Error(context, 404, "No such entity");
            entity.Remove();
            return new JObject();
        }

        private JObject FindRequester(string email)
        {
            return _store.Collection("requesters").Children<JObject>().FirstOrDefault(r => Same(r["email"], email));
        }

        private JToken Upload(HttpContext context)
        {
            var file = context.Request.Form.Files["attachment"] ?? throw new ArgumentException("No file was sent");
            var generalId = context.Request.Form["generalId"].FirstOrDefault() ?? context.Request.Query["generalId"].FirstOrDefault();
            var attachment = _store.Add("attachments", new JObject
            {
                ["name"] = file.FileName,
                ["mimeType"] = file.ContentType,
                ["content"] = Convert.ToBase64String(Bytes(file)),
                ["general"] = string.IsNullOrEmpty(generalId) ? null : new JObject { ["id"] = int.Parse(generalId) },
                ["createDate"] = DateTime.UtcNow
            });
            attachment["uri"] = "/Attachment.aspx?AttachmentID=" + attachment["id"];
            attachment["thumbnailUri"] = "/GetThumbnail.ashx?AttachmentID=" + attachment["id"];
            return _store.Output(attachment);
        }

        private JToken Avatar(HttpContext context, string method)
        {
            var query = context.Request.Query;
            var user = _store.Find("people", int.Parse(query["UserId"])) ?? throw new ArgumentException("No such user");
            if (method == "POST")
            {
                user["tempAvatar"] = Convert.ToBase64String(Bytes(context.Request.Form.Files.First()));
                return new JObject { ["success"] = true };
            }
            if (query["source"] == "temp" && query["operation"] == "crop")
            {
                user["avatar"] = user["tempAvatar"] ?? throw new ArgumentException("No image was uploaded");
                return new JObject();
            }
            var avatar = user["avatar"] == null ? DefaultAvatar : Convert.FromBase64String((string)user["avatar"]);
            return WriteFile(context, avatar, "image/png", "avatar.png");
        }

        private async Task HandleStorage(HttpContext context, string path)
        {
            var request = context.Request;
            var storage = _store.Data["objectStorage"];
            if (path == "/auth/v1.0")
            {
                if (request.Headers["X-Auth-User"] != (string)storage["account"] || request.Headers["X-Auth-Key"] != (string)storage["key"])
                {
                    context.Response.StatusCode = 401;
                    return;
                }
                _storageToken = Guid.NewGuid().ToString("N");
                context.Response.Headers["X-Auth-Token"] = _storageToken;
                context.Response.Headers["X-Storage-Url"] = $"{request.Scheme}://{request.Host}/swift/v1";
                // Swift sends in X-Auth-Token-Expires the seconds left on the token, but this stub
                // always sends 3600. Its token never expires and is replaced only by the next
                // authentication.
                context.Response.Headers["X-Auth-Token-Expires"] = "3600";
                context.Response.Headers["Date"] = DateTime.UtcNow.ToString("R");
                return;
            }
            if (_storageToken == null || request.Headers["X-Auth-Token"] != _storageToken)
            {
                context.Response.StatusCode = 401;
                return;
            }
            var parts = request.Path.Value.Substring("/swift/v1".Length).Trim('/').Split('/', 2, StringSplitOptions.RemoveEmptyEntries);
            lock (_containers)
            {
                if (parts.Length == 0)
                {
                    // This account listing is always JSON. Swift itself answers in plain text, one
                    // container name per line, unless format=json or an Accept header asks for
                    // JSON.
                    var list = new JArray(_containers.Select(c => new JObject { ["name"] = c.Key, ["count"] = c.Value.Count, ["bytes"] = c.Value.Sum(o => o.Value.Value.Length) }));
                    WriteJson(context, list).Wait();
                    return;
                }
                if (parts.Length == 1 && request.Method == "PUT")
                {
                    _containers.TryAdd(parts[0], new Dictionary<string, KeyValuePair<string, byte[]>>());
                    // Swift answers 202 instead of 201 when the container already exists, but this
                    // stub answers 201 either way.
                    context.Response.StatusCode = 201;
                    return;
                }
                // A GET on a container gets 404 here, where Swift would list the container's
                // objects.
                if (parts.Length < 2 || !_containers.TryGetValue(parts[0], out var container))
                {
                    context.Response.StatusCode = 404;
                    return;
                }
                if (request.Method == "PUT")
                {
                    var content = new MemoryStream();
                    request.Body.CopyToAsync(content).Wait();
                    container[parts[1]] = new KeyValuePair<string, byte[]>(request.ContentType, content.ToArray());
                    context.Response.StatusCode = 201;
                    return;
                }
                // Only PUT is told apart from other methods, so a DELETE on an object is answered
                // like a GET, with its stored bytes. Swift would instead delete the object and
                // answer 204.
                if (!container.TryGetValue(parts[1], out var stored))
                {
                    context.Response.StatusCode = 404;
                    return;
                }
                context.Response.ContentType = stored.Key ?? "application/octet-stream";
                context.Response.Body.WriteAsync(stored.Value, 0, stored.Value.Length).Wait();
            }
        }

        private static async Task<JToken> ReadBody(HttpContext context)
        {
            if (context.Request.HasFormContentType)
            {
                await context.Request.ReadFormAsync();
                return new JObject();
            }
            var text = await new StreamReader(context.Request.Body).ReadToEndAsync();
            var body = string.IsNullOrWhiteSpace(text) ? new JObject() : JToken.Parse(text);
            // Field names are read without regard to case: they are camelCased, innermost first.
            foreach (var property in ((JContainer)body).DescendantsAndSelf().OfType<JProperty>().Reverse().ToList())
            {
                property.Replace(new JProperty(QueryLanguage.CamelCase(property.Name), property.Value));
            }
            return body;
        }

        private static byte[] Bytes(IFormFile file)
        {
            using (var stream = new MemoryStream())
            {
                file.CopyTo(stream);
                return stream.ToArray();
            }
        }

        private static JToken WriteFile(HttpContext context, byte[] content, string contentType, string fileName)
        {
            context.Response.ContentType = contentType ?? "application/octet-stream";
            context.Response.Headers["Content-Disposition"] = $"attachment; filename=\"{fileName}\"";
            context.Response.Body.WriteAsync(content, 0, content.Length).Wait();
            return null;
        }

        private static JToken Error(HttpContext context, int status, string message)
        {
            context.Response.StatusCode = status;
            return new JObject { ["message"] = message };
        }

        /// <summary>
        /// Writes JSON, with the stored relative attachment addresses made absolute.
        /// </summary>
        private static Task WriteJson(HttpContext context, JToken reply)
        {
            if (reply is JContainer container)
            {
                foreach (var property in container.DescendantsAndSelf().OfType<JProperty>()
                             .Where(p => (p.Name.Equals("uri", StringComparison.OrdinalIgnoreCase) || p.Name.Equals("thumbnailUri", StringComparison.OrdinalIgnoreCase))
                                         && p.Value.Type == JTokenType.String && ((string)p.Value).StartsWith("/")).ToList())
                {
                    property.Value = $"{context.Request.Scheme}://{context.Request.Host}{property.Value}";
                }
            }
            context.Response.ContentType = "application/json; charset=utf-8";
            return context.Response.WriteAsync(reply.ToString());
        }

        private static bool Same(JToken left, JToken right)
        {
            return left != null && right != null && string.Equals((string)left, (string)right, StringComparison.OrdinalIgnoreCase);
        }
    }
}
