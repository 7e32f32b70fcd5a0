/*
 * Plays the lean-left and lean-right clips on the object tagged "Girl" additively, at half weight,
 * with each clip's position set by how far its lean axis is pressed.
 */
using UnityEngine;

public class LeanToTheSide : MonoBehaviour {

	Animation leanAnimation;

	// Use this for initialization
	void Start () {
		leanAnimation = GameObject.FindGameObjectWithTag("Girl").animation;
	
	}
	
	// Update is called once per frame
	void Update () {
	if(!enabled)
		return;

	bool leanLeft = Input.GetAxis("Lean Left")>0;
	// Left wins when both axes are pressed, so only one lean clip is enabled at a time.
	bool leanRight = (!leanLeft && Input.GetAxis("Lean Right")>0);

	if(leanLeft)
	{
		leanAnimation["girl_lean_left"].blendMode = AnimationBlendMode.Additive;
		leanAnimation["girl_lean_left"].enabled = true;
		leanAnimation["girl_lean_left"].weight = .5f;

		// The axis value, from 0 to 1, is used as the clip's normalized time, so a half press
		// holds the pose halfway through the lean.
		leanAnimation["girl_lean_left"].normalizedTime = Input.GetAxis("Lean Left");
	}

	else
	{
		leanAnimation["girl_lean_left"].enabled = false;
	}

	if(leanRight)
	{
		leanAnimation["girl_lean_right"].blendMode = AnimationBlendMode.Additive;
		leanAnimation["girl_lean_right"].enabled = true;
		leanAnimation["girl_lean_right"].weight = .5f;

		leanAnimation["girl_lean_right"].normalizedTime = Input.GetAxis("Lean Right");
	}

	else
	{
		leanAnimation["girl_lean_right"].enabled = false;
	}
	
	}


}
