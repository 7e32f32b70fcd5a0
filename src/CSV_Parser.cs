using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loads tag-to-text pairs from a semicolon-separated file, picking the column that matches the
/// language set on the sibling LanguageManager.
/// </summary>
public class CSV_Parser : MonoBehaviour {
	
	public TextAsset file;
	string languagecode;
	Dictionary<string, string> localization = new Dictionary<string, string>();
	
	void Awake()
	{
		LoadLanguage();
	}
	
	void Update()
	{
	
	}
		
		
	public string LookUpWord(string tag)
	{
	if (localization.ContainsKey(tag))
	{
		return localization[tag];
	}
	return ("TAG NOT FOUND IN THE DICTIONARY!");
	}
	
	
	public void	LoadLanguage()
	{
		// Rebuilt from scratch each call, since Add would throw on a tag already present.
		localization = new Dictionary<string, string>();
		
		languagecode = GetComponent<LanguageManager>().gameLanguage.ToString();
		ParseFile();
	}
		
		
		
	void ParseFile()
	{
		string[] lines = file.text.Split('\n');
        // the row position is hardcoded for now.
	    int pos = 0;
		switch(languagecode)
		{
		case "English":
		   pos = 1;
		   break;
		case "Danish":
		   pos = 2;
		   break;
		default:
			pos = 0;
			break;
		}   
		for (int i = 0; i < lines.Length; i++)
		{
				// A '#' in the file stands for a line break in the displayed text.
				lines[i] = lines[i].Replace('#', '\n');
				string[] tokens = lines[i].Split(';');
				// Lines with no ';' (such as a trailing empty line) are skipped; a tag repeated in
				// the file makes Add throw.
				if (tokens.Length > 1)
				{
				//first colum contian the tag , the delimiter is the ; and the position is based on the language that has been picked in the editor
				localization.Add(tokens[0], tokens[pos]);
				}
				
		}
	}

}
