/*
 * Plays an intro of three full-screen textures in turn. Each one starts at alpha -0.3, fades up to
 * 1, fades back below -0.3 at speed per second and is then destroyed, which hands the next else-if
 * branch control. Once all three are gone, Update starts a coroutine that waits for the 3DMenu
 * level to finish streaming. It shows a percentage on an optional child text while waiting, then
 * loads the level.
 */
using UnityEngine;
using System.Collections;

public class StartScene : MonoBehaviour {

    public GUITexture texture1;
    public GUITexture texture2;
    public GUITexture texture3;
    public float speed;
    private Color texture1Color;
    private Color texture2Color;
    private Color texture3Color;
    private bool increase1 = true;
    private bool increase2 = true;
    /// <summary>
    /// Each flag stays true while its texture fades in and turns false once its alpha reaches 1.
    /// </summary>
    private bool increase3 = true;

    private void Start ()
    {
        texture1Color = texture1.color;
        // Starting below zero adds a hidden lead-in. At speed 0.5 the texture stays invisible for
        // 0.6 s, and a full fade in and out takes about 5.2 s.
        texture1Color.a = -0.3f;
        texture1.transform.position = Vector3.zero;
        // Zero position and scale leave placement to pixelInset, which Update sets every frame.
        texture1.transform.localScale = Vector3.zero;


        texture2Color = texture2.color;
        texture2Color.a = -0.3f;
        texture2.color = texture2Color;
        texture2.transform.position = Vector3.zero;
        texture2.transform.localScale = Vector3.zero;


        texture3Color = texture3.color;
        texture3Color.a = -0.3f;
        texture3.color = texture3Color;
        texture3.transform.position = Vector3.zero;
        texture3.transform.localScale = Vector3.zero;
        

	}
	
	void Update ()
    {
        #region Alternating GUITexture sizes to not only work for one specific aspect ratio
        if (texture2 != null)
        {
            texture2.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
        }

        if (texture3 != null)
        {
            // While texture3 is the one fading, its branch below overwrites this with the full
            // screen width in the same frame.
            texture3.pixelInset = new Rect(0, 0, Screen.width - 50, Screen.height);
        }
        #endregion

        #region Fading textures 
        if (texture1 != null)
        {

            texture1.pixelInset = new Rect(0, 0, Screen.width, Screen.height);

            // When alpha reaches 1 the else branch clears the flag, and the block below starts
            // lowering alpha in that same frame.
            if (texture1Color.a < 1 && increase1)
            {
                texture1Color.a += speed * Time.deltaTime;
                texture1.color = texture1Color;
            }
            else
            {
                increase1 = false;
            }

            if (!increase1)
            {
                texture1Color.a -= speed * Time.deltaTime;
                texture1.color = texture1Color;
            }
            
            if (texture1Color.a < -0.3f)
            {
                // After the destroy, the Unity null check above reads false, so texture2 takes
                // over on a later frame.
                Destroy(texture1);
            }

        }
        else if (texture2 != null)
        {
            texture2.pixelInset = new Rect(0, 0, Screen.width, Screen.height);

            if (texture2Color.a < 1 && increase2)
            {
                texture2Color.a += speed * Time.deltaTime;
                texture2.color = texture2Color;
            }
            else
            {
                increase2 = false;
            }

            if (!increase2)
            {
                texture2Color.a -= speed * Time.deltaTime;
                texture2.color = texture2Color;
            }
            
            if (texture2Color.a < -0.3f)
            {
                Destroy(texture2);
            }
        }
        else if (texture3 != null)
        {

            texture3.pixelInset = new Rect(0, 0, Screen.width, Screen.height);

            if (texture3Color.a < 1 && increase3)
            {
                texture3Color.a += speed * Time.deltaTime;
                texture3.color = texture3Color;
            }
            else
            {
                increase3 = false;
            }

            if (!increase3)
            {
                texture3Color.a -= speed * Time.deltaTime;
                texture3.color = texture3Color;
            }

            if (texture3Color.a < -0.3f)
            {
                Destroy(texture3);
            }

        } else if (texture3 == null)
        {
            
            // Reached on every frame once all three textures are gone; each pass starts a new
            // coroutine.
            StartCoroutine(LoadMenuWhenDownloaded());
            
        }

        #endregion
    }

    IEnumerator LoadMenuWhenDownloaded()
    {
        #region Load if not downloaded
        // If the level is already streamed, no loading text appears and the load happens at once.
        if (!Application.CanStreamedLevelBeLoaded("3DMenu"))
        {
            // The label is optional: a missing child or component only skips the label updates.
            Transform loadingGUITextTransform = transform.Find("LoadingGUIText");
            GUIText loadingGUIText = null;
            if (loadingGUITextTransform)
            {
                loadingGUIText = loadingGUITextTransform.GetComponent<GUIText>();
            }
            if (loadingGUIText)
            {
                loadingGUIText.enabled = true;
            }

            // Wait for download to complete
            while (!Application.CanStreamedLevelBeLoaded("3DMenu"))
            {
                if (loadingGUIText)
                {
                    // Progress 0.427 becomes 42.7, is floored to 42 and is shown as Loading: 42%.
                    loadingGUIText.text = string.Format("Loading: {0:0}%", Mathf.FloorToInt(Application.GetStreamProgressForLevel("3DMenu") * 100));
                }

                // Checks again after each frame.
                yield return new WaitForEndOfFrame();
            }

            if (loadingGUIText)
            {
                loadingGUIText.enabled = false;
            }
        }

        #endregion

        Application.LoadLevel("3DMenu");
    }

}
