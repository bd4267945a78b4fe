// Stand-in for the JSONObject library (a JSON tree class without a namespace). Text is read and
// written by Newtonsoft.Json; this class keeps the tree the game walks: type, keys, list, str,
// n/f/i and b, the string and index lookups, Add and AddField.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public double number;
    public bool b;

    public float n { get { return (float)number; } }
    public float f { get { return (float)number; } }
    public long i { get { return (long)number; } }
    public int Count { get { return list == null ? -1 : list.Count; } }

    public JSONObject() { }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.OBJECT || t == Type.ARRAY) list = new List<JSONObject>();
        if (t == Type.OBJECT) keys = new List<string>();
    }

    public JSONObject(string json)
    {
        JToken token;
        try { token = JToken.Parse(json); }
        catch (JsonException) { return; }
        Load(token);
    }

    JSONObject(JToken token) { Load(token); }

    void Load(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                type = Type.OBJECT;
                list = new List<JSONObject>();
                keys = new List<string>();
                foreach (JProperty p in ((JObject)token).Properties()) { keys.Add(p.Name); list.Add(new JSONObject(p.Value)); }
                break;
            case JTokenType.Array:
                type = Type.ARRAY;
                list = new List<JSONObject>();
                foreach (JToken item in (JArray)token) list.Add(new JSONObject(item));
                break;
            case JTokenType.Integer:
            case JTokenType.Float:
                type = Type.NUMBER;
                number = token.Value<double>();
                break;
            case JTokenType.Boolean:
                type = Type.BOOL;
                b = token.Value<bool>();
                break;
            case JTokenType.Null:
            case JTokenType.Undefined:
                break;
            default:
                type = Type.STRING;
                str = token.ToString();
                break;
        }
    }

    public JSONObject this[string key] { get { return GetField(key); } }
    public JSONObject this[int index] { get { return list[index]; } }

    public JSONObject GetField(string key)
    {
        int index = keys == null ? -1 : keys.IndexOf(key);
        return index < 0 ? null : list[index];
    }

    public static JSONObject Create(double value) { return new JSONObject { type = Type.NUMBER, number = value }; }
    public static JSONObject Create(bool value) { return new JSONObject { type = Type.BOOL, b = value }; }
    public static JSONObject Create(string value) { return new JSONObject { type = Type.STRING, str = value }; }

    public void Add(JSONObject obj)
    {
        if (type != Type.ARRAY && type != Type.OBJECT) { type = Type.ARRAY; list = new List<JSONObject>(); }
        // A null argument is stored here as a NULL entry, while the library's Add skips null.
        list.Add(obj ?? new JSONObject());
        keys?.Add(list.Count - 1 + "");
    }
    public void Add(double value) { Add(Create(value)); }
    public void Add(bool value) { Add(Create(value)); }
    public void Add(string value) { Add(Create(value)); }

    public void AddField(string name, JSONObject obj)
    {
        // Turning an ARRAY into an OBJECT keeps its items but starts an empty key list, whereas
        // the library first gives each existing item its index as key; a null value is stored as
        // NULL here but skipped by the library.
        if (type != Type.OBJECT) { type = Type.OBJECT; keys = new List<string>(); list = list ?? new List<JSONObject>(); }
        keys.Add(name);
        list.Add(obj ?? new JSONObject());
    }
    public void AddField(string name, double value) { AddField(name, Create(value)); }
    public void AddField(string name, bool value) { AddField(name, Create(value)); }
    public void AddField(string name, string value) { AddField(name, Create(value)); }

    JToken ToToken()
    {
        switch (type)
        {
            case Type.OBJECT:
                JObject o = new JObject();
                for (int k = 0; k < list.Count; k++) o[keys[k]] = list[k].ToToken();
                return o;
            case Type.ARRAY:
                JArray a = new JArray();
                foreach (JSONObject item in list) a.Add(item.ToToken());
                return a;
            case Type.NUMBER: return number == Math.Floor(number) && Math.Abs(number) < 1e15 ? new JValue((long)number) : new JValue(number);
            case Type.STRING: return new JValue(str);
            case Type.BOOL: return new JValue(b);
            // A BAKED value, which the library writes out as its str unchanged, is written here as
            // null.
            default: return JValue.CreateNull();
        }
    }

    public override string ToString() { return ToToken().ToString(Formatting.None); }
    public string ToString(bool pretty) { return ToToken().ToString(pretty ? Formatting.Indented : Formatting.None); }
}
