/*
 * Adds the warden to GlobalAIHearingParams on Start so emitted sounds can reach it. OnHearSounds
 * stores the heard position, raises the new-sound flag and records whether sound and warden share
 * a room; a reader clears the flag with ConsumeNewSound.
 */
using UnityEngine;

public class WardenHearing : MonoBehaviour
{
	private bool newSound = false;
	public Vector3 LastHeardPosition { get { return lastHeardPosition; } }
	private Vector3 lastHeardPosition;
	public bool SameRoomAsWarden { get { return sameRoomAsWarden; } }
	private bool sameRoomAsWarden = false;
	public bool NewSound { get { return newSound; } }

	private void Start()
	{
		GlobalAIHearingParams.Instance.wardens.Add(this);
	}

	private void OnDestroy()
	{
		// Removal happens only outside play mode; during play the entry stays and emitters skip it
		// once destroyed.
		if (!Application.isPlaying)
		{
			GlobalAIHearingParams instance = GlobalAIHearingParams.Instance;
			if (instance)
			{
				instance.wardens.Remove(this);
			}
		}
	}

	private void OnDrawGizmos()
	{
		if (newSound)
		{
			Gizmos.color = Color.Lerp(Color.cyan, Color.clear, 0.2f);
			Gizmos.DrawLine(transform.position, lastHeardPosition);
		}
	}

	public void OnHearSounds(Vector3 position)
	{
		newSound = true;
		lastHeardPosition = position;
		sameRoomAsWarden = Room.FindCurrentRoom(position) == Room.FindCurrentRoom(transform.position);
	}

	public void ConsumeNewSound()
	{
		newSound = false;
	}
};
