/*
 * Holds the English and Danish credits text as strings, filled in when Start runs.
 */
using UnityEngine;

public class CreditsText : MonoBehaviour {

	/// <summary>
	/// Hidden in the Inspector, and any serialized value is overwritten in Start.
	/// </summary>
	[HideInInspector]
	public string englishCredits;
	[HideInInspector]
	public string danishCredits;

	// Use this for initialization
	void Start () {
		// Assigned in Start, so a script that reads these fields before this component starts sees
		// the serialized value instead.
		englishCredits = "Game Director: Nora Vale\n\nGame Designer: Oscar Reed\n\nLevel Designer: Eli Brandt\n\nLead Game Programmer: Tom Ashby\n\nGame Programmer: Ivan Petrov, Eric Lund, Paul Dorne,\n\n Karl Winther, Andrei Voss, Lin Zhao, Nikos Dimas\n\nArt Director: Felix Haber\n\nAnimator: Rasmus Holm\n\nCG Artists: Mikkel Berg, Jonas Falk\n\nAudio Designer: Henrik Moll\n\nProject Manager: Marco Tessari";
		danishCredits = "SpilinstruktÃ¸r: Nora Vale\n\nSpildesigner: Oscar Reed\n\nLevel Designer: Eli Brandt\n\nLead spilprogrammÃ¸r: Tom Ashby\n\nSpilrogrammÃ¸r: Ivan Petrov, Eric Lund, Paul Dorne, \n\nKarl Winther, Andrei Voss, Lin Zhao, Nikos Dimas\n\nArt Director: Felix Haber\n\nAnimator: Rasmus Holm\n\nCG Artists: Mikkel Berg, Jonas Falk\n\nAudio Designer: Henrik Moll\n\nProjektleder: Marco Tessari";
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
