// Stand-in for the JSONObject parser (Unity Asset Store): parses JSON text into a tree with HasField,
// a string indexer, list, n and str. str keeps a string exactly as written between its quotes,
// escapes included; the caller unescapes it itself. Tokenizing is done by System.Text.Json, which
// throws a JsonException on malformed text.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

public class JSONObject
{
    /// <summary>The elements of an array, or the values of an object; null for anything else.</summary>
    public List<JSONObject> list;
    /// <summary>The number, also read from a string holding one; 0 otherwise.</summary>
    public float n;
    /// <summary>A string value's raw text between the quotes, escapes kept; null for other kinds.</summary>
    public string str;
    List<string> keys;

    static readonly JsonDocumentOptions Options = new JsonDocumentOptions
    {
        AllowTrailingCommas = true,
        CommentHandling = JsonCommentHandling.Skip,
    };

    public JSONObject(string text)
    {
        using (JsonDocument doc = JsonDocument.Parse(text, Options))
            Fill(doc.RootElement);
    }

    JSONObject(JsonElement e)
    {
        Fill(e);
    }

    void Fill(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                keys = new List<string>();
                list = new List<JSONObject>();
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    keys.Add(p.Name);
                    list.Add(new JSONObject(p.Value));
                }
                break;
            case JsonValueKind.Array:
                list = new List<JSONObject>();
                foreach (JsonElement item in e.EnumerateArray())
                    list.Add(new JSONObject(item));
                break;
            case JsonValueKind.String:
                string raw = e.GetRawText();
                str = raw.Substring(1, raw.Length - 2);
                float parsed;
                if (float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
                    n = parsed;
                break;
            case JsonValueKind.Number:
                n = (float)e.GetDouble();
                break;
        }
    }

    public bool HasField(string name)
    {
        return keys != null && keys.Contains(name);
    }

    /// <summary>The value of the first field with this name, or null if there is none.</summary>
    public JSONObject this[string name]
    {
        get
        {
            int i = keys == null ? -1 : keys.IndexOf(name);
            return i < 0 ? null : list[i];
        }
    }
}
