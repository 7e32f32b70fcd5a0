using UnityEngine;

public class UnderTable_minigame : MonoBehaviour
{
    public Transform mouse;
    private Vector3 newPosition;
    public float speed = 20;
    private float circleSize = 5;

    // Use this for initialization
    void Start()
    {
        // insideUnitCircle gives a Vector2, so the target gets z = 0 and lies within circleSize
        // (5) of the world origin.
        newPosition = Random.insideUnitCircle * circleSize;
    }

    // Update is called once per frame
    void Update()
    {
        Debug.Log(newPosition);
        // position our follower object to the relative cursor position
        Vector3 cursorPosition =  Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Moves the follower onto this object's depth, so the cursor marker sits on the same plane
        // as the minigame object.
        cursorPosition.z = cursorPosition.z - Camera.main.transform.position.z + transform.position.z;
        mouse.position = cursorPosition;
        if(Vector3.Distance(transform.position, newPosition)>0.1f)
        {
       
        rigidbody.AddForce(Vector3.Normalize(newPosition - transform.position) *Time.deltaTime * speed, ForceMode.Impulse);
    }
        else
        {
            // Picks a new random target once the object comes within 0.1 of the current one.
            newPosition = Random.insideUnitCircle * circleSize;
            transform.LookAt(newPosition);
        }
    }
}
