// Part of the stand-in for the project-tracking server: the entities, in memory, seeded from
// data.json at start; references are stored as {"id": n} and resolved when a query walks them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TrackerServer
{
    public class Store
    {
        public const string ResourceKey = "__resource";

        private static readonly Dictionary<string, string> References = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "project", "projects" }, { "process", "processes" }, { "owner", "people" }, { "requesters", "people" },
            { "general", "requests" }, { "entityState", "entityStates" }, { "priority", "priorities" },
            { "requestType", "requestTypes" }, { "company", "companies" }, { "workflow", "workflows" }
        };

        private static readonly string[] Hidden = { ResourceKey, "password", "content", "avatar", "tempAvatar" };

        public Store(string dataFile)
        {
            Data = JObject.Parse(File.ReadAllText(dataFile));
            foreach (var collection in Data.Properties().Where(p => p.Value is JArray))
            {
                foreach (var entity in collection.Value.Children<JObject>())
                {
                    entity[ResourceKey] = collection.Name;
                }
            }
        }

        public JObject Data { get; }

        public object Lock { get; } = new object();

        public JArray Collection(string name)
        {
            var property = Data.Properties().FirstOrDefault(p => p.Value is JArray && p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            return (JArray)property?.Value;
        }

        public JObject Find(string resource, int id)
        {
            var names = resource == "people" ? new[] { "users", "requesters" } : new[] { resource };
            return names.Select(Collection).Where(c => c != null).SelectMany(c => c.Children<JObject>())
                .FirstOrDefault(entity => (int?)entity["id"] == id);
        }

        public int NextId()
        {
            return Data.Properties().Where(p => p.Value is JArray).SelectMany(p => p.Value.Children<JObject>())
                .Select(entity => (int?)entity["id"] ?? 0).DefaultIfEmpty(0).Max() + 1;
        }

        public JObject Add(string resource, JObject entity)
        {
            var collection = Collection(resource);
            entity["id"] = NextId();
            entity[ResourceKey] = ((JProperty)collection.Parent).Name;
            collection.Add(entity);
            return entity;
        }

        /// <summary>
        /// A field of an entity, with references resolved and the computed relations filled.
        /// </summary>
        public JToken Navigate(JToken item, string name)
        {
            if (!(item is JObject entity)) return JValue.CreateNull();
            var property = entity.Properties().FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (property != null)
            {
                return References.TryGetValue(name, out var resource) ? Resolve(property.Value, resource) : property.Value;
            }

            var id = (int?)entity["id"];
            switch (((string)entity[ResourceKey] + "." + name).ToLowerInvariant())
            {
                case "requests.comments":
                    return Related("comments", "general", id);
                case "requests.attachments":
                    return Related("attachments", "general", id);
                case "requests.votescount":
                    return Navigate(entity, "requesters").Count();
                case "requests.commentscount":
                    return Related("comments", "general", id).Count;
                case "processes.projects":
                    return Related("projects", "process", id);
                default:
                    return JValue.CreateNull();
            }
        }

        private JArray Related(string resource, string reference, int? id)
        {
            return new JArray(Collection(resource).Children<JObject>().Where(e => (int?)(e[reference] as JObject)?["id"] == id));
        }

        private JToken Resolve(JToken value, string resource)
        {
            if (value is JArray array) return new JArray(array.Select(member => Resolve(member, resource)));
            var id = (int?)(value as JObject)?["id"];
            return id == null ? value : (JToken)Find(resource, id.Value) ?? value;
        }

        /// <summary>
        /// A selected field: another stored entity is given as its id and name.
        /// </summary>
        public JToken Field(JToken value)
        {
            if (value is JArray array) return new JArray(array.Select(Field));
            if (value is JObject entity && entity[ResourceKey] != null)
                return new JObject { ["id"] = entity["id"], ["name"] = entity["name"] };
            return Output(value);
        }

        /// <summary>
        /// What a reply carries of a value: stored entities without their hidden fields; an
        /// entity's references stay {"id": n}.
        /// </summary>
        public JToken Output(JToken value)
        {
            var copy = value?.DeepClone() ?? JValue.CreateNull();
            if (!(copy is JContainer container)) return copy;
            foreach (var property in container.DescendantsAndSelf().OfType<JObject>().SelectMany(o => o.Properties()).ToList())
            {
                if (Hidden.Contains(property.Name, StringComparer.OrdinalIgnoreCase)) property.Remove();
            }
            return copy;
        }
    }
}
