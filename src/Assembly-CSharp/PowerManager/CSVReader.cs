using System;
using System.Collections.Generic;
using System.Text;

// Reads the balance sheet (PowerManager.csv): one CSV file holding several named tables.
// A table is a title row (its first cell is the table name), then a header row of column names,
// then one row per record, up to the next empty row. Cells are comma separated; a cell may be
// quoted with "..." (a doubled "" inside is a quote). A UTF-8 byte order mark is skipped.
public class CSVReader
{
	readonly Dictionary<string, List<CSVMap>> tables = new Dictionary<string, List<CSVMap>>(StringComparer.OrdinalIgnoreCase);

	public CSVReader(byte[] data)
	{
		string text = Encoding.UTF8.GetString(data);
		if (text.Length > 0 && text[0] == '\uFEFF')
		{
			text = text.Substring(1);
		}
		List<CSVMap> table = null;
		string[] header = null;
		foreach (List<string> row in Rows(text))
		{
			if (row.TrueForAll(string.IsNullOrEmpty))
			{
				table = null;
				header = null;
			}
			else if (table == null)
			{
				table = new List<CSVMap>();
				tables[row[0]] = table;
			}
			else if (header == null)
			{
				header = row.ToArray();
			}
			else
			{
				table.Add(new CSVMap(header, row));
			}
		}
	}

	public IEnumerable<CSVMap> GetTable(string name)
	{
		List<CSVMap> table;
		return tables.TryGetValue(name, out table) ? table : new List<CSVMap>();
	}

	static IEnumerable<List<string>> Rows(string text)
	{
		List<string> row = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"')
				{
					cell.Append(c);
				}
				else if (i + 1 < text.Length && text[i + 1] == '"')
				{
					cell.Append('"');
					i++;
				}
				else
				{
					quoted = false;
				}
			}
			else if (c == '"')
			{
				quoted = true;
			}
			else if (c == ',')
			{
				row.Add(cell.ToString().Trim());
				cell.Length = 0;
			}
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
				{
					i++;
				}
				row.Add(cell.ToString().Trim());
				cell.Length = 0;
				yield return row;
				row = new List<string>();
			}
			else
			{
				cell.Append(c);
			}
		}
		if (cell.Length > 0 || row.Count > 0)
		{
			row.Add(cell.ToString().Trim());
			yield return row;
		}
	}
}
