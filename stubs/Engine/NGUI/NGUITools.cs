// Stand-in for NGUI's NGUITools and Localization: a plain replacement with the members the scripts
// call. PlaySound prints the clip's name in place of an audio device.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class NGUITools
{
    /// <summary>A fresh copy of the prefab under the parent, at its origin.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
        if (go != null && parent != null)
        {
            go.transform.parent = parent.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
        }
        return go;
    }

    public static void Destroy(UnityEngine.Object obj)
    {
        UnityEngine.Object.Destroy(obj);
    }

    public static void PlaySound(AudioClip clip, float volume = 1f)
    {
        if (clip != null)
            Debug.Log("[sound] " + clip.name);
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
        {
            T found = t.GetComponent<T>();
            if (found != null)
                return found;
        }
        return null;
    }
}

/// <summary>
/// The string table: a CSV whose first row is KEY and the language names, one column each.
/// </summary>
public static class Localization
{
    static string[] languages = new string[0];
    static Dictionary<string, string[]> table = new Dictionary<string, string[]>();
    static string selected;

    /// <summary>The first language of the table until one is chosen.</summary>
    public static string language
    {
        get { return selected ?? languages.Skip(1).FirstOrDefault(); }
        set { selected = value; }
    }

    public static bool LoadCSV(TextAsset asset, bool merge)
    {
        List<string[]> rows = asset.text.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).Select(ParseRow).ToList();
        if (rows.Count == 0)
            return false;
        languages = rows[0];
        if (!merge)
            table = new Dictionary<string, string[]>();
        foreach (string[] row in rows.Skip(1))
            table[row[0]] = row;
        return true;
    }

    static string[] ParseRow(string line)
    {
        List<string> fields = new List<string>();
        System.Text.StringBuilder field = new System.Text.StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                field.Append(line[++i]);
            else if (c == '"')
                quoted = !quoted;
            else if (c == ',' && !quoted)
            {
                fields.Add(field.ToString());
                field.Clear();
            }
            else
                field.Append(c);
        }
        fields.Add(field.ToString());
        return fields.ToArray();
    }

    /// <summary>The key's text in the current language, or the key itself when there is none.</summary>
    public static string Get(string key)
    {
        string[] row;
        int column = Array.IndexOf(languages, language);
        if (key != null && table.TryGetValue(key, out row) && column > 0 && column < row.Length && row[column].Length > 0)
            return row[column];
        return key;
    }
}
