// Stand-in for NGUI: Localization reads Resources/Localization.txt (CSV: KEY, then one column per
// language) and answers the text of the current language, or the key when it has none.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string[]> s_Dictionary;
	static string[] s_Languages;
	static string s_Language = "English";
	static int s_Column;

	public static Dictionary<string, string[]> dictionary
	{
		get
		{
			Load();
			return s_Dictionary;
		}
	}

	public static string language
	{
		get { return s_Language; }
		// Unlike NGUI, which saves the chosen language in PlayerPrefs and has localized labels
		// refresh, this setter only switches the column that Get reads, and it ignores a name
		// missing from the file's header row.
		set
		{
			Load();
			int idx = System.Array.IndexOf(s_Languages, value);
			if (idx < 0) return;
			s_Language = value;
			s_Column = idx;
		}
	}

	public static string Get(string key)
	{
		Load();
		string[] texts;
		if (s_Dictionary.TryGetValue(key, out texts) && s_Column < texts.Length) return texts[s_Column];
		return key;
	}

	static void Load()
	{
		if (s_Dictionary != null) return;
		s_Dictionary = new Dictionary<string, string[]>();
		s_Languages = new string[0];
		TextAsset asset = Resources.Load("Localization") as TextAsset;
		if (asset == null) return;
		List<List<string>> rows = ParseCsv(asset.text);
		if (rows.Count == 0) return;
		s_Languages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
		for (int i = 1; i < rows.Count; i++)
		{
			if (rows[i].Count < 2 || rows[i][0].Length == 0) continue;
			s_Dictionary[rows[i][0]] = rows[i].GetRange(1, rows[i].Count - 1).ToArray();
		}
		s_Column = System.Math.Max(0, System.Array.IndexOf(s_Languages, s_Language));
	}

	static List<List<string>> ParseCsv(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
				else if (c == '"') quoted = false;
				else cell.Append(c);
			}
			else if (c == '"') quoted = true;
			else if (c == ',') { row.Add(cell.ToString().Replace("\\n", "\n")); cell.Clear(); }
			else if (c == '\n')
			{
				row.Add(cell.ToString().Replace("\\n", "\n"));
				cell.Clear();
				rows.Add(row);
				row = new List<string>();
			}
			else if (c != '\r') cell.Append(c);
		}
		if (cell.Length > 0 || row.Count > 0)
		{
			row.Add(cell.ToString());
			rows.Add(row);
		}
		return rows;
	}
}
