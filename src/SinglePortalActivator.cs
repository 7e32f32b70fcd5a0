/*
 * Keeps each portal object active only while the player stands over its matching area. On the
 * first Update after the player is found, every portal is switched on. From then on, EnablePortal
 * casts a ray down from the player and keeps portal i active only when the hit collider's name
 * equals that of portalArea[i] or roomChecks[i].
 */
using UnityEngine;

public class SinglePortalActivator : MonoBehaviour {
    public GameObject[] portals;
    public GameObject[] portalArea;
    public GameObject [] roomChecks;

    public bool isStaircase = false;

    RaycastHit hit;
    Vector3 down;

    private Transform mainPlayerTFM;

    private bool start = false;
    void Start () {
        GameObject playerGO = GameObject.FindGameObjectWithTag("Player");
        if(playerGO)
        {
            mainPlayerTFM = playerGO.transform;
            // Computed once, so every later ray uses the player's down direction as it was at
            // Start.
            down = mainPlayerTFM.TransformDirection(Vector3.down);      
            start = true;
        }
        else
        {
            Debug.LogWarning("No player transform for SinglePortalActivator, shutting down", this);
            enabled = false;
        }
    }
	
	void Update () {

        if(start)
        {
            for (int i = 0; i < portals.Length; i++)
            {
                portals[i].SetActive(true); 
            }
            start = false;

            return;

        }
  
        EnablePortal();
    }

    public void EnablePortal()
    {
        if (!mainPlayerTFM)
            return;

        if (!Physics.Raycast(mainPlayerTFM.position, down, out hit))
            return;

        int layerMask = (1 << LayerMask.NameToLayer("Ground")) | (1 << LayerMask.NameToLayer("Lights")) | (1 << LayerMask.NameToLayer("Rooms"));

        // This cast ignores the Ground, Lights and Rooms layers within 5 units; if it hits
        // nothing, every portal keeps its current state.
        if (!Physics.Raycast(mainPlayerTFM.position, down, out hit, 5.0f, ~layerMask))
            return;

        if (portals.Length > 0)
        {
            for (int i = 0; i < portals.Length; i++)
            {
                // portalArea and roomChecks are read with the same index, so both must be at least
                // as long as portals.
                portals[i].SetActive(hit.collider.name == portalArea[i].name || hit.collider.name == roomChecks[i].name);
            }    
        }
    }
}
