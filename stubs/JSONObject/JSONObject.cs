// Stands in for the JSONObject plug-in: a JSON tree that parses (through System.Text.Json) and prints.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

public class JSONObject
{
    private enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    // Children of an array or object (null for other kinds); m_keys runs beside it for an object.
    public List<JSONObject> list;
    public string str;

    private Type m_type = Type.NULL;
    private List<string> m_keys;
    private float m_n;
    private bool m_b;

    private JSONObject()
    {
    }

    public JSONObject(string str)
    {
        Parse(str);
    }

    public static JSONObject Create()
    {
        return new JSONObject();
    }

    // The depth and strictness settings are accepted as the plug-in takes them; parsing is always
    // full-depth and standard.
    public static JSONObject Create(string val, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        return new JSONObject(val);
    }

    public static JSONObject Create(Dictionary<string, float> dic)
    {
        JSONObject obj = new JSONObject();
        obj.MakeContainer(Type.OBJECT);
        foreach (KeyValuePair<string, float> pair in dic)
        {
            JSONObject n = new JSONObject();
            n.m_type = Type.NUMBER;
            n.m_n = pair.Value;
            obj.m_keys.Add(pair.Key);
            obj.list.Add(n);
        }
        return obj;
    }

    public void Add(string str)
    {
        JSONObject s = new JSONObject();
        s.m_type = Type.STRING;
        s.str = str;
        MakeContainer(Type.ARRAY);
        list.Add(s);
        // Adding a string to an object keeps it an object and gives the new child a null key,
        // which Print writes as an empty name. The JSONObject plug-in's Add turns any non-array
        // into an array instead.
        if (m_type == Type.OBJECT)
        {
            m_keys.Add(null);
        }
    }

    public void AddField(string name, int val)
    {
        JSONObject n = new JSONObject();
        n.m_type = Type.NUMBER;
        n.m_n = val;
        MakeContainer(Type.OBJECT);
        // AddField on an array appends the number without a key and keeps it an array. The plug-in
        // turns the array into an object first, with each existing child keyed by its index.
        if (m_type == Type.ARRAY)
        {
            list.Add(n);
            return;
        }
        m_keys.Add(name);
        list.Add(n);
    }

    public bool HasField(string name)
    {
        return m_type == Type.OBJECT && m_keys.Contains(name);
    }

    public void Clear()
    {
        m_type = Type.NULL;
        list = null;
        m_keys = null;
        str = null;
        m_n = 0f;
        m_b = false;
    }

    // The number fields of an object, by name; fields of other kinds are left out.
    public Dictionary<string, float> ToDictionaryNumeric()
    {
        Dictionary<string, float> dic = new Dictionary<string, float>();
        if (m_type == Type.OBJECT)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].m_type == Type.NUMBER)
                {
                    dic[m_keys[i]] = list[i].m_n;
                }
            }
        }
        return dic;
    }

    public string Print(bool pretty = false)
    {
        JsonWriterOptions options = new JsonWriterOptions();
        options.Indented = pretty;
        options.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
        using (MemoryStream stream = new MemoryStream())
        {
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
            {
                Write(writer);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    public override string ToString()
    {
        return Print();
    }

    // A null-kind value becomes an empty container of the given kind; a container keeps its kind.
    private void MakeContainer(Type type)
    {
        if (m_type != Type.ARRAY && m_type != Type.OBJECT)
        {
            m_type = type;
            str = null;
            list = new List<JSONObject>();
            m_keys = type == Type.OBJECT ? new List<string>() : null;
        }
    }

    private void Parse(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return;
        }
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(text))
            {
                Read(doc.RootElement);
            }
        }
        catch (JsonException e)
        {
            Clear();
            Debug.LogWarning("JSONObject: cannot parse \"" + text + "\": " + e.Message);
        }
    }

    private void Read(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.String:
                m_type = Type.STRING;
                str = e.GetString();
                break;
            case JsonValueKind.Number:
                m_type = Type.NUMBER;
                m_n = e.GetSingle();
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                m_type = Type.BOOL;
                m_b = e.GetBoolean();
                break;
            case JsonValueKind.Array:
                MakeContainer(Type.ARRAY);
                foreach (JsonElement item in e.EnumerateArray())
                {
                    JSONObject child = new JSONObject();
                    child.Read(item);
                    list.Add(child);
                }
                break;
            case JsonValueKind.Object:
                MakeContainer(Type.OBJECT);
                foreach (JsonProperty property in e.EnumerateObject())
                {
                    JSONObject child = new JSONObject();
                    child.Read(property.Value);
                    m_keys.Add(property.Name);
                    list.Add(child);
                }
                break;
        }
    }

    private void Write(Utf8JsonWriter writer)
    {
        switch (m_type)
        {
            case Type.STRING:
                writer.WriteStringValue(str);
                break;
            case Type.NUMBER:
                writer.WriteNumberValue(m_n);
                break;
            case Type.BOOL:
                writer.WriteBooleanValue(m_b);
                break;
            case Type.ARRAY:
                writer.WriteStartArray();
                for (int i = 0; i < list.Count; i++)
                {
                    list[i].Write(writer);
                }
                writer.WriteEndArray();
                break;
            case Type.OBJECT:
                writer.WriteStartObject();
                for (int i = 0; i < list.Count; i++)
                {
                    writer.WritePropertyName(m_keys[i] ?? string.Empty);
                    list[i].Write(writer);
                }
                writer.WriteEndObject();
                break;
            default:
                writer.WriteNullValue();
                break;
        }
    }
}
