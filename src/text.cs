/*
 * Turns a TextMesh into a menu entry for the Main component on "/Main Camera". A click writes id
 * into Main.number and plays the click sound. Leaving resets number to 0, the font to 40 and any
 * non-Highlight color to white. While Main.running is false, entering plays the hover sound and
 * tints the entry Mouseover, and hovering enlarges the font to 45. An entry already colored
 * Highlight keeps its color and size 40.
 */
using UnityEngine;

public class text : MonoBehaviour {

    public int id;

    GameObject audioHover;
    GameObject audioClick;
	GameObject cam;

	bool running;

	Main menu;

	Color Highlight;
	Color Mouseover;

	// Use this for initialization
	void Start () {
        Highlight = new Color(92.0f/255f, 158.0f/255f, 189.0f/255f);
        Mouseover = new Color(55.0f/255f, 167.0f/255f, 152.0f/255f);
        cam = GameObject.Find("/Main Camera");
        menu = cam.GetComponent<Main>();
        audioHover = GameObject.Find("/AudioMouseHover");
        audioClick = GameObject.Find("/AudioMouseClick");
	}

    void OnMouseOver()
    {
		running = cam.GetComponent<Main>().running;
		if (!running) {
			if(gameObject.renderer.material.color == Highlight){
                GetComponent<TextMesh>().fontSize = 40;
			}
			else{
				GetComponent<TextMesh>().fontSize = 45;
			}
        }
    }

    void OnMouseEnter()
    {
		running = cam.GetComponent<Main>().running;
		if (!running) {
			if(gameObject.renderer.material.color != Highlight){
				gameObject.renderer.material.color = Mouseover;
			}
            audioHover.audio.Play();
		}
    }

    void OnMouseUp()
    {
        menu.number = id;
        audioClick.audio.Play();
        print(id);
    }

    void OnMouseExit()
    {
        menu.number = 0;
        GetComponent<TextMesh>().fontSize = 40;
		if (gameObject.renderer.material.color != Highlight) {
            gameObject.renderer.material.color = Color.white;
		}
    }
}
