using System;
using System.Collections.Generic;
using System.Globalization;

// One record of a CSVReader table: its non-empty cells by column name (names are matched ignoring
// case). Numbers use the invariant culture; a missing, empty or unreadable cell gives the default.
public class CSVMap
{
	readonly Dictionary<string, string> cells = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

	public CSVMap(string[] header, List<string> row)
	{
		for (int i = 0; i < header.Length && i < row.Count; i++)
		{
			if (header[i].Length > 0 && row[i].Length > 0)
			{
				cells[header[i]] = row[i];
			}
		}
	}

	public bool ContainsKey(string key)
	{
		return cells.ContainsKey(key);
	}

	public string String(string key, string def)
	{
		string value;
		return cells.TryGetValue(key, out value) ? value : def;
	}

	public int Int(string key, int def)
	{
		int value;
		return int.TryParse(String(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : def;
	}

	public float Float(string key, float def)
	{
		float value;
		return float.TryParse(String(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : def;
	}
}
