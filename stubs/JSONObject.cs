// Stand-in for the JSONObject library's JSON tree, parsed and written with System.Text.Json (the library is not available here).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    public Type type;
    public string str;
    public float n;
    public bool b;
    public List<JSONObject> list;
    public List<string> keys;

    public JSONObject() : this(Type.OBJECT)
    {
    }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.OBJECT || t == Type.ARRAY)
        {
            list = new List<JSONObject>();
        }
        if (t == Type.OBJECT)
        {
            keys = new List<string>();
        }
    }

    public JSONObject(string text) : this(Type.NULL)
    {
        if (!string.IsNullOrWhiteSpace(text))
        {
            using (var document = JsonDocument.Parse(text))
            {
                Read(document.RootElement);
            }
        }
    }

    private void Read(JsonElement element)
    {
        var kind = element.ValueKind;
        type = kind == JsonValueKind.String ? Type.STRING
            : kind == JsonValueKind.Number ? Type.NUMBER
            : kind == JsonValueKind.True || kind == JsonValueKind.False ? Type.BOOL
            : kind == JsonValueKind.Object ? Type.OBJECT
            : kind == JsonValueKind.Array ? Type.ARRAY
            : Type.NULL;
        if (type == Type.STRING)
        {
            str = element.GetString();
        }
        else if (type == Type.NUMBER)
        {
            n = (float)element.GetDouble();
        }
        else if (type == Type.BOOL)
        {
            b = element.GetBoolean();
        }
        else if (type == Type.OBJECT)
        {
            keys = element.EnumerateObject().Select(p => p.Name).ToList();
            list = element.EnumerateObject().Select(p => Parse(p.Value)).ToList();
        }
        else if (type == Type.ARRAY)
        {
            list = element.EnumerateArray().Select(Parse).ToList();
        }
    }

    private static JSONObject Parse(JsonElement element)
    {
        var parsed = new JSONObject(Type.NULL);
        parsed.Read(element);
        return parsed;
    }

    public JSONObject this[string key] => GetField(key);

    public bool HasField(string key) => keys != null && keys.Contains(key);

    public JSONObject GetField(string key)
    {
        var index = keys == null ? -1 : keys.IndexOf(key);
        return index < 0 ? null : list[index];
    }

    public void AddField(string key, string value) => AddField(key, new JSONObject(Type.STRING) { str = value });
    public void AddField(string key, int value) => AddField(key, new JSONObject(Type.NUMBER) { n = value });
    public void AddField(string key, float value) => AddField(key, new JSONObject(Type.NUMBER) { n = value });

    /// <summary>
    /// Throws on a node that is not an object, because keys and list exist only for OBJECT; the
    /// real library turns such a node into an object first.
    /// </summary>
    public void AddField(string key, JSONObject value)
    {
        keys.Add(key);
        list.Add(value);
    }

    /// <summary>
    /// Appends without a key, so on an object keys and list fall out of step, and on a NULL node it
    /// throws; the real library turns the node into an array first.
    /// </summary>
    public void Add(JSONObject value)
    {
        list.Add(value);
    }

    public override string ToString()
    {
        using (var stream = new MemoryStream())
        {
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                Write(writer);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    private void Write(Utf8JsonWriter writer)
    {
        switch (type)
        {
            case Type.STRING:
                writer.WriteStringValue(str);
                break;
            case Type.NUMBER:
                writer.WriteNumberValue(n);
                break;
            case Type.BOOL:
                writer.WriteBooleanValue(b);
                break;
            case Type.OBJECT:
                writer.WriteStartObject();
                for (var i = 0; i < list.Count; i++)
                {
                    writer.WritePropertyName(keys[i]);
                    list[i].Write(writer);
                }
                writer.WriteEndObject();
                break;
            case Type.ARRAY:
                writer.WriteStartArray();
                foreach (var item in list)
                {
                    item.Write(writer);
                }
                writer.WriteEndArray();
                break;
            default:
                writer.WriteNullValue();
                break;
        }
    }
}
