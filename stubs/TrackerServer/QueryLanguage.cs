// Part of the stand-in for the project-tracking server: evaluates the query language the portal
// sends (where, orderBy and select) over the entities of the Store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace TrackerServer
{
    public class QueryLanguage
    {
        private readonly Store _store;
        private List<string> _tokens;
        private int _position;

        public QueryLanguage(Store store)
        {
            _store = store;
        }

        public Func<JToken, JToken> Parse(string text)
        {
            _tokens = Tokenize(text);
            _position = 0;
            var expression = ParseOr();
            if (Peek() != null)
            {
                throw new FormatException($"Unexpected '{Peek()}' in '{text}'");
            }
            return expression;
        }

        private static List<string> Tokenize(string text)
        {
            var tokens = new List<string>();
            var i = 0;
            while (i < text.Length)
            {
                var c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    var start = i;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_')) i++;
                    tokens.Add(text.Substring(start, i - start));
                }
                else if (char.IsDigit(c) || (c == '-' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
                {
                    var start = i++;
                    while (i < text.Length && (char.IsDigit(text[i]) || (text[i] == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1])))) i++;
                    tokens.Add("#" + text.Substring(start, i - start));
                }
                else if (c == '\'' || c == '"')
                {
                    var value = new StringBuilder();
                    i++;
                    while (i < text.Length && text[i] != c)
                    {
                        if (text[i] == '\\' && i + 1 < text.Length) i++;
                        value.Append(text[i++]);
                    }
                    i++;
                    tokens.Add("'" + value);
                }
                else
                {
                    var two = i + 1 < text.Length ? text.Substring(i, 2) : null;
                    if (two == "==" || two == "!=" || two == "<=" || two == ">=")
                    {
                        tokens.Add(two);
                        i += 2;
                    }
                    else
                    {
                        tokens.Add(c.ToString());
                        i++;
                    }
                }
            }
            return tokens;
        }

        private string Peek(int ahead = 0) => _position + ahead < _tokens.Count ? _tokens[_position + ahead] : null;

        private string Next() => _tokens[_position++];

        private bool Accept(string token)
        {
            if (string.Equals(Peek(), token, StringComparison.OrdinalIgnoreCase))
            {
                _position++;
                return true;
            }
            return false;
        }

        private void Expect(string token)
        {
            if (!Accept(token)) throw new FormatException($"Expected '{token}' but found '{Peek()}'");
        }

        private Func<JToken, JToken> ParseOr()
        {
            var left = ParseAnd();
            while (Accept("or"))
            {
                var l = left;
                var r = ParseAnd();
                left = item => Truthy(l(item)) || Truthy(r(item));
            }
            return left;
        }

        private Func<JToken, JToken> ParseAnd()
        {
            var left = ParseNot();
            while (Accept("and"))
            {
                var l = left;
                var r = ParseNot();
                left = item => Truthy(l(item)) && Truthy(r(item));
            }
            return left;
        }

        private Func<JToken, JToken> ParseNot()
        {
            if (Accept("not"))
            {
                var operand = ParseNot();
                return item => !Truthy(operand(item));
            }
            return ParseComparison();
        }

        private Func<JToken, JToken> ParseComparison()
        {
            var left = ParsePrimary();
            var op = Peek();
            if (op == "=" || op == "==" || op == "!=" || op == "<" || op == ">" || op == "<=" || op == ">=")
            {
                Next();
                var right = ParsePrimary();
                return item =>
                {
                    var result = Compare(left(item), right(item));
                    switch (op)
                    {
                        case "!=": return result != 0;
                        case "<": return result == -1;
                        case ">": return result == 1;
                        case "<=": return result == -1 || result == 0;
                        case ">=": return result == 1 || result == 0;
                        default: return result == 0;
                    }
                };
            }
            if (Accept("in"))
            {
                var list = ParsePrimary();
                return item =>
                {
                    var value = left(item);
                    return list(item).Children().Any(member => Compare(value, member) == 0);
                };
            }
            return left;
        }

        private Func<JToken, JToken> ParsePrimary()
        {
            var token = Next();
            Func<JToken, JToken> result;
            if (token == "(")
            {
                var inner = ParseOr();
                Expect(")");
                result = inner;
            }
            else if (token == "[")
            {
                var members = new List<Func<JToken, JToken>>();
                while (!Accept("]"))
                {
                    members.Add(ParseOr());
                    Accept(",");
                }
                result = item => new JArray(members.Select(member => member(item)));
            }
            else if (token == "{")
            {
                result = ParseObject();
            }
            else if (token.StartsWith("'"))
            {
                var text = token.Substring(1);
                result = item => text;
            }
            else if (token.StartsWith("#"))
            {
                var number = decimal.Parse(token.Substring(1), CultureInfo.InvariantCulture);
                result = item => number;
            }
            else if (token.Equals("null", StringComparison.OrdinalIgnoreCase))
            {
                result = item => JValue.CreateNull();
            }
            else if (token.Equals("true", StringComparison.OrdinalIgnoreCase) || token.Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                var value = token.Equals("true", StringComparison.OrdinalIgnoreCase);
                result = item => value;
            }
            else
            {
                var name = token;
                result = name.Equals("it", StringComparison.OrdinalIgnoreCase)
                    ? (Func<JToken, JToken>)(item => item)
                    : item => _store.Navigate(item, name);
                if (Peek() == "(")
                {
                    result = ParseMethod(item => item, name);
                }
            }
            return ParseMembers(result);
        }

        /// <summary>
        /// The members after a value: .field, .Method(...) and As&lt;Type&gt;, which passes the value
        /// through.
        /// </summary>
        private Func<JToken, JToken> ParseMembers(Func<JToken, JToken> target)
        {
            while (Accept("."))
            {
                var name = Next();
                if (name.Equals("As", StringComparison.OrdinalIgnoreCase) && Peek() == "<")
                {
                    Next();
                    Next();
                    Expect(">");
                    continue;
                }
                if (Peek() == "(")
                {
                    target = ParseMethod(target, name);
                }
                else
                {
                    var t = target;
                    target = item => _store.Navigate(t(item), name);
                }
            }
            return target;
        }

        private Func<JToken, JToken> ParseMethod(Func<JToken, JToken> target, string name)
        {
            Expect("(");
            Func<JToken, JToken> argument = null;
            if (!Accept(")"))
            {
                argument = ParseOr();
                Expect(")");
            }
            switch (name.ToLowerInvariant())
            {
                case "count":
                    return item => Items(target(item)).Count(member => argument == null || Truthy(argument(member)));
                case "where":
                    return item => new JArray(Items(target(item)).Where(member => Truthy(argument(member))));
                case "select":
                    return item => new JArray(Items(target(item)).Select(member => argument(member)));
                case "orderby":
                    return item => new JArray(Items(target(item)).OrderBy(member => argument(member), Comparer<JToken>.Create(Compare)));
                case "contains":
                    return item =>
                    {
                        var text = target(item);
                        var part = argument(item);
                        return text.Type == JTokenType.String && part.Type == JTokenType.String &&
                               ((string)text).IndexOf((string)part, StringComparison.OrdinalIgnoreCase) >= 0;
                    };
                default:
                    throw new FormatException($"Unknown method '{name}'");
            }
        }

        /// <summary>
        /// {a, b.c, name: expression}: a field named by its last path segment, or by the name given.
        /// </summary>
        private Func<JToken, JToken> ParseObject()
        {
            var fields = new List<KeyValuePair<string, Func<JToken, JToken>>>();
            while (!Accept("}"))
            {
                string name;
                if (Peek(1) == ":")
                {
                    name = Next();
                    Next();
                }
                else
                {
                    var end = _position;
                    while (end + 2 < _tokens.Count && _tokens[end + 1] == "." && !_tokens[end + 2].StartsWith("#")) end += 2;
                    name = _tokens[end];
                }
                fields.Add(new KeyValuePair<string, Func<JToken, JToken>>(CamelCase(name), ParseOr()));
                Accept(",");
            }
            return item =>
            {
                var result = new JObject();
                foreach (var field in fields)
                {
                    result[field.Key] = _store.Field(field.Value(item));
                }
                return result;
            };
        }

        public static string CamelCase(string name) => char.ToLowerInvariant(name[0]) + name.Substring(1);

        private static IEnumerable<JToken> Items(JToken value) => value is JArray array ? array : Enumerable.Empty<JToken>();

        private static bool Truthy(JToken value) => value != null && value.Type == JTokenType.Boolean && (bool)value;

        public static int Compare(JToken left, JToken right)
        {
            var leftNull = left == null || left.Type == JTokenType.Null;
            var rightNull = right == null || right.Type == JTokenType.Null;
            if (leftNull || rightNull) return leftNull && rightNull ? 0 : (leftNull ? -1 : 1);
            if ((left.Type == JTokenType.Integer || left.Type == JTokenType.Float) && (right.Type == JTokenType.Integer || right.Type == JTokenType.Float))
                return Math.Sign(((decimal)left).CompareTo((decimal)right));
            if (left.Type == JTokenType.Boolean && right.Type == JTokenType.Boolean)
                return ((bool)left).CompareTo((bool)right);
            if (left.Type == JTokenType.Date || right.Type == JTokenType.Date)
                return Math.Sign(((DateTime)left).CompareTo((DateTime)right));
            if (left is JValue && right is JValue)
                return Math.Sign(string.Compare(left.ToString(), right.ToString(), StringComparison.OrdinalIgnoreCase));
            return JToken.DeepEquals(left, right) ? 0 : 2;
        }
    }
}
