// Stand-in for I2 Localization's LocalizationManager (not I2): the language source is the CSV that ships with the main code
// (Assets/Resources/I2Languages.csv: a Key column, then one column a language). As I2 does, it remembers the current language
// in PlayerPrefs ("I2 Language"), so that it is the current one again at the next start.
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualBasic.FileIO;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		private static string _loadedFrom;
		private static List<string> _languages = new List<string>();
		private static Dictionary<string, string[]> _terms = new Dictionary<string, string[]>();

		private static string SourcePath { get { return Application.dataPath + "/Resources/I2Languages.csv"; } }

		private static void Load()
		{
			if (_loadedFrom == SourcePath) return;
			_loadedFrom = SourcePath;
			_languages = new List<string>();
			_terms = new Dictionary<string, string[]>();
			if (!File.Exists(SourcePath)) { Debug.LogWarning("Language source not found: " + SourcePath); return; }
			using (TextFieldParser parser = new TextFieldParser(SourcePath))
			{
				parser.SetDelimiters(",");
				parser.HasFieldsEnclosedInQuotes = true;
				string[] header = parser.ReadFields();
				for (int i = 1; i < header.Length; i++) _languages.Add(header[i]);
				while (!parser.EndOfData)
				{
					string[] row = parser.ReadFields();
					_terms[row[0]] = row;
				}
			}
		}

		public static List<string> GetAllLanguages() { Load(); return new List<string>(_languages); }

		/// <summary>Only a language of the source is taken; any other leaves the current one.</summary>
		public static string CurrentLanguage
		{
			get
			{
				Load();
				string saved = PlayerPrefs.GetString("I2 Language", string.Empty);
				return _languages.Contains(saved) ? saved : _languages.Count > 0 ? _languages[0] : null;
			}
			set
			{
				Load();
				if (_languages.Contains(value)) PlayerPrefs.SetString("I2 Language", value);
				else Debug.LogWarning("Language not in the source: " + value);
			}
		}

		/// <summary>The term in the current language, or null where the source has none.</summary>
		public static string GetTermTranslation(string term)
		{
			int column = _languages.IndexOf(CurrentLanguage) + 1;
			string[] row;
			if (column <= 0 || !_terms.TryGetValue(term, out row) || column >= row.Length || row[column] == string.Empty) return null;
			return row[column];
		}
	}
}
