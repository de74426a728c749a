// Stand-in for the JSONObject plug-in: parses with System.Text.Json; GetField assigns only when the key exists,
// giving a string's text as written between its quotes (\u escapes left for the caller).
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }
    public Type type;
    readonly JsonElement root;
    readonly bool parsed;

    public JSONObject(Type t) { type = t; }
    public JSONObject(string json)
    {
        try { root = JsonDocument.Parse(json).RootElement; parsed = true; type = root.ValueKind == JsonValueKind.Object ? Type.OBJECT : Type.NULL; }
        catch (JsonException) { type = Type.NULL; }
    }

    public bool HasField(string name) => parsed && root.ValueKind == JsonValueKind.Object && root.TryGetProperty(name, out _);

    public bool GetField(ref string field, string name)
    {
        if (!HasField(name)) return false;
        var v = root.GetProperty(name);
        string raw = v.GetRawText();
        field = v.ValueKind == JsonValueKind.String ? raw.Substring(1, raw.Length - 2) : raw;
        return true;
    }
}
