/*
 * Each frame casts a ray from the eyes toward a visibility target. If it hits that target in front
 * of the warden, the horizontal angle picks zone A (up to sightAngleA), B (up to sightAngleB) or C
 * (beyond), and a zone flag is raised only once timeSeen reaches timeRequiredToBeSeen.
 * CanSeePlayer uses A or B and CanPeriphicallySeePlayer uses C, both false while hiding. A
 * sighting stores its position and room match until ConsumePercept clears it.
 */
using UnityEngine;

public class WardenVision : MonoBehaviour
{
	public Transform player;
	public Transform eyes;
	public Transform raycastTarget;
	public float sightAngleA = 10.0f;
	public float sightAngleB = 70.0f;
	public float timeRequiredToBeSeen = 0.2f;
	public float timeSeen;

	private bool isInsideSightRangeA = false;
	public bool IsInsideSightRangeA { get { return isInsideSightRangeA; } }
	private bool isInsideSightRangeB = false;
	public bool IsInsideSightRangeB { get { return isInsideSightRangeB; } }
	private bool isInsideSightRangeC = false;
	public bool IsInsideSightRangeC { get { return isInsideSightRangeC; } }
	private bool sameRoomAsWarden = false;
	public bool SameRoomAsWarden { get { return sameRoomAsWarden; } }
	private bool playerSighted = false;
	private Vector3 lastSightedPosition;
	public Vector3 LastSightedPosition { get { return lastSightedPosition; } }
	public bool PlayerSighted{ get { return playerSighted; } }


	private int layerMask;
	
	/// <summary>
	/// Found by tag on first use and cached in the public field.
	/// </summary>
	private Transform Player
	{
		get
		{
			if (!player)
			{
				GameObject go = GameObject.FindWithTag("Player");

				if (go)
				{
					player = go.transform;
				}
				else
				{
					Debug.LogWarning("No player present in scene! " + gameObject.name + " does not like that!", this);
				}
			}

			return player;
		}
	}

	private Transform RaycastTarget
	{
		get
		{
			if (!raycastTarget)
			{
				GameObject go = GameObject.Find("Visibility Target");
				
				if (go)
				{
					raycastTarget = go.transform;
				}
				else
				{
					Debug.LogWarning("No visibilty target in scene! " + gameObject.name + " does not like that!", this);
				}
			}
			
			return raycastTarget;
		}
	}

	private void Awake()
	{
		// NameToLayer returns -1 for an unknown name; masking with 31 keeps the shift in range, so
		// -1 becomes bit 31.
		layerMask |= (1 << (LayerMask.NameToLayer("Ground") & 31));
		layerMask |= (1 << (LayerMask.NameToLayer("Obstacles") & 31));
		layerMask |= (1 << (LayerMask.NameToLayer("Doors") & 31));
		layerMask |= (1 << (LayerMask.NameToLayer("Visibility Target") & 31));
	}

	private void Start()
	{
		// Disabling here keeps Update from running without a player or target.
		if (!Player || !RaycastTarget)
		{
			enabled = false;
		}
	}

	private void OnDrawGizmos()
	{
		if (playerSighted)
		{
			Gizmos.color = Color.Lerp(Color.yellow, Color.clear, 0.2f);
			Gizmos.DrawLine(eyes.position, lastSightedPosition);
		}
	}

	private void Update()
	{
		// check for player within view range
		Vector3 target = RaycastTarget.position;
		Vector3 toTarget = target - eyes.position;
		float distanceToTarget = toTarget.magnitude;		
		toTarget /= distanceToTarget;
		
		Ray ray = new Ray(eyes.position, toTarget);
		RaycastHit hitInfo;
		// The ray reaches 2 units past the target so it is still hit at the exact distance.
		bool hasHit = Physics.Raycast(ray, out hitInfo, distanceToTarget + 2.0f, layerMask);
		
		isInsideSightRangeA = false;
		isInsideSightRangeB = false;
		isInsideSightRangeC = false;

		Vector3 directionToPlayerPlanar = toTarget;
		directionToPlayerPlanar.y = 0;
		directionToPlayerPlanar.Normalize();
		
		// A dot of zero or more means the target is within 90 degrees of the warden's horizontal
		// facing.
		float dotForward = Vector3.Dot(directionToPlayerPlanar, transform.forward);
		
		if (dotForward >= 0.0f
		    && hasHit
		    && hitInfo.collider.gameObject.name == "Visibility Target")
		{
			// Example: dot 0.5 gives 60 degrees, which with the defaults of 10 and 70 lands in
			// zone B.
			float angleToTarget = Mathf.Acos(dotForward) * Mathf.Rad2Deg;
			
			if (angleToTarget > sightAngleB)
			{
				// timeSeen keeps growing across zones and resets only when the view is lost; 0.2
				// seconds is about 12 frames at 60 fps.
				timeSeen += Time.deltaTime;
				isInsideSightRangeC = timeSeen >= timeRequiredToBeSeen;

				if (isInsideSightRangeC)
				{
					Debug.DrawLine(eyes.position, target, Color.green);
				}
			}
			else if (angleToTarget > sightAngleA )
			{
				timeSeen += Time.deltaTime;
				isInsideSightRangeB = timeSeen >= timeRequiredToBeSeen;

				if (isInsideSightRangeB)
				{	
					Debug.DrawLine(eyes.position, target, Color.yellow);
				}
			}
			else
			{
				timeSeen += Time.deltaTime;
				isInsideSightRangeA = timeSeen >= timeRequiredToBeSeen;

				if (isInsideSightRangeA)
				{
					Debug.DrawLine(eyes.position, target, Color.red);
				}
			}
		}
		else
		{
			timeSeen = 0.0f;
		}

		// Uses the zone flags just computed, so a sighting is recorded in the same frame it
		// qualifies.
		if (CanSeePlayer())
		{
			PlayerSightedAt(RaycastTarget.position);
		}
	}

	public void PlayerSightedAt(Vector3 position)
	{
		playerSighted = true;
		lastSightedPosition = position;
		// Room match compares the room found at the sighted point with the warden's own room.
		sameRoomAsWarden = Room.FindCurrentRoom(position) == Room.FindCurrentRoom(transform.position);
	}

	public void ConsumePercept()
	{
		playerSighted = false;
	}

	public bool CanSeePlayer()
	{
		if (PlayerState.Instance.currentState == PlayerState.State.hiding)
			return false;

		return isInsideSightRangeB || isInsideSightRangeA;
	}

	public bool CanPeriphicallySeePlayer()
	{
		if (PlayerState.Instance.currentState == PlayerState.State.hiding)
			return false;

		return isInsideSightRangeC;
	}
}
