/*
 * Reads key-to-text pairs from a JSON text asset once, in Awake, and answers text lookups from
 * that table.
 */
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public class LocalizationManager : Singleton<LocalizationManager>
{
    [Header("Строки игры (JSON: ключ - текст)")]
    public TextAsset strings;

    Dictionary<string, string> table;

    protected override void Awake()
    {
        base.Awake();
        // Every value must be a JSON string; a number or a nested object makes the deserialiser
        // throw.
        table = JsonSerializer.Deserialize<Dictionary<string, string>>(strings.text);
    }

    /// <summary>
    /// An unknown key comes back as it is.
    /// </summary>
    public string GetString(string key)
    {
        string text;
        return table.TryGetValue(key, out text) ? text : key;
    }
}
