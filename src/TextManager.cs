using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The game's texts in the current language, read from Resources/texts/&lt;language&gt;.txt (lines
/// "key=value", "\n" for a line break, "#" starts a comment). Keys match without regard to case.
/// </summary>
public class TextManager
{
	Dictionary<string, string> texts;
	Dictionary<string, string> english;
	// The texts before the last Refresh, to translate what is already on screen.
	Dictionary<string, string> previous = new Dictionary<string, string>();

	/// <summary>
	/// Missing in the current language: the English text; missing there too: defaultValue, or the
	/// key when no default is given.
	/// </summary>
	public string GetText(string key, string defaultValue = "")
	{
		if (texts == null)
		{
			Refresh();
		}
		string value;
		if (texts.TryGetValue(key, out value) || english.TryGetValue(key, out value))
		{
			return value;
		}
		return string.IsNullOrEmpty(defaultValue) ? key : defaultValue;
	}

	/// <summary>
	/// Loads the texts of Globals' current language.
	/// </summary>
	public void Refresh()
	{
		previous = new Dictionary<string, string>(english ?? previous, StringComparer.OrdinalIgnoreCase);
		if (texts != null)
		{
			foreach (KeyValuePair<string, string> pair in texts)
			{
				previous[pair.Key] = pair.Value;
			}
		}
		english = Load("english");
		texts = Load(Globals.GetLanguageString());
	}

	/// <summary>
	/// A text of the language before the last Refresh in the current language; any other text
	/// unchanged.
	/// </summary>
	public string Translate(string text)
	{
		foreach (KeyValuePair<string, string> pair in previous)
		{
			if (pair.Value == text)
			{
				return GetText(pair.Key);
			}
		}
		return text;
	}

	/// <summary>
	/// Replaces a word and its plural in every text, keeping its case: "Tap" -> "Click".
	/// </summary>
	public void ReplaceWord(string word, string newWord)
	{
		if (texts == null)
		{
			Refresh();
		}
		MatchEvaluator evaluator = delegate(Match match)
		{
			string found = match.Groups[1].Value;
			string result = found == found.ToUpper() ? newWord.ToUpper() : char.IsUpper(found[0]) ? char.ToUpper(newWord[0]) + newWord.Substring(1) : newWord;
			return result + match.Groups[2].Value;
		};
		foreach (Dictionary<string, string> dictionary in new[] { texts, english })
		{
			foreach (string key in new List<string>(dictionary.Keys))
			{
				dictionary[key] = Regex.Replace(dictionary[key], @"\b(" + word + @")(s?)\b", evaluator, RegexOptions.IgnoreCase);
			}
		}
	}

	static Dictionary<string, string> Load(string language)
	{
		Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		TextAsset asset = Resources.Load("texts/" + language, typeof(TextAsset)) as TextAsset;
		if (asset == null)
		{
			return result;
		}
		foreach (string line in asset.text.Split('\n'))
		{
			int split = line.IndexOf('=');
			if (split > 0 && !line.StartsWith("#"))
			{
				result[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim().Replace("\\n", "\n");
			}
		}
		return result;
	}
}
