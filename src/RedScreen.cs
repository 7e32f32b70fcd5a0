/*
 * Tints the screen red with a full-screen GUITexture as the object tagged Warden comes near this
 * object. The flash coroutine checks the distance on each pass until Z is held. Under 3 units, the
 * tint blinks between 0 and 0.35 alpha every half second. Under 7 units it fades in by distance;
 * otherwise it is cleared.
 */
using UnityEngine;
using System.Collections;

public class RedScreen : MonoBehaviour {
	
	public GUITexture red;
	
	private Color textColor;
	
	public float alphaPatrolling = 0.05f;
	public float alphaInvestigating = 0.1f;
	public float alphaHunting = 0.15f;
	
	GameObject enemy;
	
	private float distance;
	
	void Start () {
		textColor = red.color;
		// set source alpha to half
		textColor.a = 0.5f; 
		// set color value of texture
		red.color = textColor;
		
		red.transform.position = Vector3.zero;
		red.transform.localScale = Vector3.zero;
		red.pixelInset = new Rect(0.0f, 0.0f, Screen.width, Screen.height);
		
		// Find enemy
		enemy = GameObject.FindGameObjectWithTag("Warden");
		
		StartCoroutine(flash());
	}
	
	void Update(){
		
	}
	
	IEnumerator flash(){
		while(!Input.GetKey(KeyCode.Z))
		{
			distance = Vector3.Distance(enemy.transform.position, transform.position);
		
			if(distance < 3.0f)
			{
		        textColor.a = 0.0f;
		        red.color = textColor;
		        yield return new WaitForSeconds(0.5f);
		        textColor.a = 0.35f;
		        red.color = textColor;
		        yield return new WaitForSeconds(0.5f);
			}
			else if(distance < 7.0f)
			{
		        // At distance 5 the alpha is 0.2, and it reaches 0 at exactly 7, so the ramp meets
		        // the clear branch without a jump.
		        textColor.a = 0.7f - distance / 10.0f;
		        red.color = textColor;
		        yield return new WaitForSeconds(0.0f);
			}
			else
			{
				textColor.a = 0.0f;
		        red.color = textColor;
		        yield return new WaitForSeconds(0.0f);
			}
		}
    }
}
