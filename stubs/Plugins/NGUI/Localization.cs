// Stand-in for the game's customised NGUI Localization: a CSV of keys by language, the chosen language saved and broadcast.
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string[]> mDictionary;
	static string[] mLanguages;
	static string mLanguage;
	static int mIndex;

	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Hook()
	{
		EngineHost.WorldReset += () =>
		{
			mDictionary = null;
			mLanguages = null;
			mLanguage = null;
		};
	}

	// Where a downloaded localization file is kept; when it exists it is read instead of the built-in one.
	public static string LocalizationPath
	{
		get { return Path.Combine(Application.persistentDataPath, "Localization.csv"); }
	}

	public static string[] knownLanguages
	{
		get
		{
			EnsureLoaded();
			return mLanguages;
		}
	}

	// Setting a known language selects its column, saves it in PlayerPrefs "Language" and sends OnLocalize to every object.
	public static string language
	{
		get
		{
			EnsureLoaded();
			return mLanguage;
		}
		set
		{
			EnsureLoaded();
			int i = System.Array.IndexOf(mLanguages, value);
			if (i < 0)
			{
				return;
			}
			mLanguage = value;
			mIndex = i;
			PlayerPrefs.SetString("Language", value);
			Broadcast();
		}
	}

	public static bool isRTL
	{
		get
		{
			string l = language;
			return l == "Hebrew" || l == "Arabic";
		}
	}

	public static bool LoadCSV(byte[] bytes)
	{
		if (!Load(bytes))
		{
			return false;
		}
		Broadcast();
		return true;
	}

	// The text of the key in the current language (the first language's when empty, the key itself when missing),
	// with {0}, {1}... replaced by the arguments.
	public static string Get(string key, params string[] args)
	{
		EnsureLoaded();
		string text = key;
		string[] values;
		if (key != null && mDictionary.TryGetValue(key, out values))
		{
			if (mIndex < values.Length && values[mIndex].Length > 0)
			{
				text = values[mIndex];
			}
			else if (values.Length > 0 && values[0].Length > 0)
			{
				text = values[0];
			}
		}
		return args != null && args.Length > 0 ? string.Format(text, (object[])args) : text;
	}

	static void EnsureLoaded()
	{
		if (mDictionary != null)
		{
			return;
		}
		string path = LocalizationPath;
		if (File.Exists(path) && Load(File.ReadAllBytes(path)))
		{
			return;
		}
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if (asset == null || !Load(asset.bytes))
		{
			mDictionary = new Dictionary<string, string[]>();
			mLanguages = new string[0];
		}
	}

	// Header "KEY,Language1,Language2..." then one row per key. Keeps the current (or saved) language when the file has it.
	static bool Load(byte[] bytes)
	{
		if (bytes == null)
		{
			return false;
		}
		List<List<string>> rows = ParseCsv(Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'));
		if (rows.Count == 0 || rows[0].Count < 2)
		{
			return false;
		}
		string[] languages = new string[rows[0].Count - 1];
		for (int i = 0; i < languages.Length; i++)
		{
			languages[i] = rows[0][i + 1].Trim();
		}
		Dictionary<string, string[]> dict = new Dictionary<string, string[]>();
		for (int r = 1; r < rows.Count; r++)
		{
			List<string> row = rows[r];
			string key = row[0].Trim();
			if (key.Length > 0)
			{
				dict[key] = row.GetRange(1, row.Count - 1).ToArray();
			}
		}
		mDictionary = dict;
		mLanguages = languages;
		string wanted = mLanguage ?? PlayerPrefs.GetString("Language", languages[0]);
		mIndex = System.Array.IndexOf(languages, wanted);
		if (mIndex < 0)
		{
			mIndex = 0;
		}
		mLanguage = languages[mIndex];
		return true;
	}

	// Fields separated by commas; a quoted field may hold commas, line breaks and "" for a quote.
	static List<List<string>> ParseCsv(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; i++)
		{
			char ch = text[i];
			if (quoted)
			{
				if (ch != '"')
				{
					cell.Append(ch);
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
			else if (ch == '"')
			{
				quoted = true;
			}
			else if (ch == ',')
			{
				row.Add(cell.ToString());
				cell.Clear();
			}
			else if (ch == '\n' || ch == '\r')
			{
				if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
				{
					i++;
				}
				row.Add(cell.ToString());
				cell.Clear();
				rows.Add(row);
				row = new List<string>();
			}
			else
			{
				cell.Append(ch);
			}
		}
		if (cell.Length > 0 || row.Count > 0)
		{
			row.Add(cell.ToString());
			rows.Add(row);
		}
		return rows;
	}

	static void Broadcast()
	{
		Engine.SendToAll("OnLocalize", null);
	}
}
