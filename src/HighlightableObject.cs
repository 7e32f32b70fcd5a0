/*
 * Fades the target material's _RimColor and _RimPower between a default and a highlight value as
 * IsHightlighted changes. lerpTime is shared: only one DoColorTransition runs at a time, and it
 * follows isHighlighted each frame until lerpTime reaches 0 or 1. At lerpSpeed 1.3 a full fade
 * takes about 0.77 s. Setting the isHighlighted field directly starts no fade.
 */
using UnityEngine;
using System.Collections;

public class HighlightableObject : MonoBehaviour
{
	public Renderer targetRenderer;
	private float lerpTime = 0;
	public bool isHighlighted=false;
	private bool animating = false;
	float  lerpSpeed = 1.3f;
	
	private static Color highlightRimColor = new Color(0,0.5294118f,0.12941177f);
	private static Color defaultRimColor = new Color(0.1f,0.3f,0.1f);
	private static float highlightRimPower = 2.0f;
	private static float defaultRimPower = 4.0f;
	
	/// <summary>
	/// A call made while a fade runs ends at once, and the running loop picks up the new direction.
	/// </summary>
	IEnumerator DoColorTransition(){
		if(animating)
			yield break;
		animating = true;
		while(animating){
			if(isHighlighted){
				lerpTime += Time.deltaTime * lerpSpeed;
				if(lerpTime >1.0f){
					lerpTime = 1.0f;
					animating = false;
				}			
			}else{
				lerpTime -= Time.deltaTime * lerpSpeed;
				if(lerpTime <0.0f){
					lerpTime = 0.0f;
					animating = false;
				}
			}
			Color currentColor = Color.Lerp(defaultRimColor,highlightRimColor,lerpTime);
			targetRenderer.material.SetFloat("_RimPower",Mathf.Lerp(defaultRimPower,highlightRimPower,lerpTime));
			targetRenderer.material.SetColor("_RimColor",currentColor);
			yield return null;
		}
	}

	public bool IsHightlighted{
		get {return isHighlighted;}
		set{
			isHighlighted = value;
			if(isHighlighted){
				StartCoroutine(DoColorTransition());			
			}else{
				StartCoroutine(DoColorTransition());
			}
		}
	}
	
	/// <summary>
	/// Falls back to this object's own renderer; without one the component disables itself.
	/// </summary>
	void Start(){
		if(!targetRenderer){
			if(renderer){
				targetRenderer = renderer;
			}else{
				Debug.LogWarning("No target renderer set for highlightable object, disabling");
				enabled = false;
				return;
			}
		}
		
		targetRenderer.material.SetFloat("_RimPower",defaultRimPower);
		targetRenderer.material.SetColor("_RimColor",defaultRimColor);
	}
}
