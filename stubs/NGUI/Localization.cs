// Stand-in for NGUI's Localization: a table read from CSV text whose header is `KEY,<language>,...`
// (a field may be quoted; "" in quotes is one quote). `language` picks the column (the first one
// until set); Get gives the key back when it has no text. With nothing loaded, the first use reads
// Resources/Localization.csv.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	// language -> key -> text; _languages keeps the header order.
	static Dictionary<string, Dictionary<string, string>> _table;
	static List<string> _languages = new List<string>();
	static string _language;

	// A reset engine starts again from the shipped table.
	static Localization()
	{
		Engine.OnReset += () => { _table = null; _languages.Clear(); _language = null; };
	}

	public static string language
	{
		get
		{
			Load();
			if (_language == null && _languages.Count > 0)
			{
				return _languages[0];
			}
			return _language;
		}
		set { _language = value; }
	}

	public static string Get(string key, bool warnIfMissing = true)
	{
		string lang = language;
		Dictionary<string, string> texts;
		string text;
		if (lang != null && _table.TryGetValue(lang, out texts) && texts.TryGetValue(key, out text))
		{
			return text;
		}
		if (warnIfMissing)
		{
			Debug.LogWarning("Localization: no '" + key + "' in " + lang);
		}
		return key;
	}

	// merge keeps the loaded table (the shipped one if none yet) and adds or replaces the rows read.
	public static bool LoadCSV(byte[] bytes, bool merge = false)
	{
		List<List<string>> rows = ReadCSV(Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'));
		if (rows.Count == 0)
		{
			return false;
		}
		if (merge)
		{
			Load();
		}
		else
		{
			_table = new Dictionary<string, Dictionary<string, string>>();
			_languages.Clear();
		}
		List<string> header = rows[0];
		for (int c = 1; c < header.Count; c++)
		{
			if (!_table.ContainsKey(header[c]))
			{
				_table[header[c]] = new Dictionary<string, string>();
				_languages.Add(header[c]);
			}
		}
		for (int r = 1; r < rows.Count; r++)
		{
			for (int c = 1; c < rows[r].Count && c < header.Count; c++)
			{
				_table[header[c]][rows[r][0]] = rows[r][c];
			}
		}
		return true;
	}

	static void Load()
	{
		if (_table != null)
		{
			return;
		}
		_table = new Dictionary<string, Dictionary<string, string>>();
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if (asset != null)
		{
			LoadCSV(asset.bytes, true);
		}
	}

	static List<List<string>> ReadCSV(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i <= text.Length; i++)
		{
			char ch = i < text.Length ? text[i] : '\n';
			if (quoted)
			{
				if (ch != '"')
				{
					field.Append(ch);
				}
				else if (i + 1 < text.Length && text[i + 1] == '"')
				{
					field.Append('"');
					i++;
				}
				else
				{
					quoted = false;
				}
			}
			else if (ch == '"')
			{
				quoted = true;
			}
			else if (ch == ',')
			{
				row.Add(field.ToString());
				field.Clear();
			}
			else if (ch == '\n' || ch == '\r')
			{
				row.Add(field.ToString());
				field.Clear();
				if (row.Count > 1 || row[0].Length > 0)
				{
					rows.Add(row);
				}
				row = new List<string>();
			}
			else
			{
				field.Append(ch);
			}
		}
		return rows;
	}
}
