using UnityEngine;

/// <summary>
/// Holds the chosen language that CSV_Parser reads when it reloads.
/// </summary>
public class LanguageManager : MonoBehaviour {

	public enum Language {English , Danish, None};
	public Language gameLanguage;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Case-insensitive match on "/en/" or "/da/"; anything else gives None.
	/// </summary>
	public static Language GetLanguageFromPath(string path)
	{
		path = path.ToLower();
		if(path.Contains("/en/"))
			return Language.English;
		else if(path.Contains("/da/"))
			return Language.Danish;
		else 
			return Language.None;
	}
	
}
