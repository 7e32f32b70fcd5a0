/*
 * Holds the shared hearing tuning values and the list of wardens that can hear, as one object that
 * survives level loads. Instance finds that object by name or instantiates it from a Resources
 * prefab, and Awake destroys any later duplicate. Emitters scale a base range with
 * ApplyFloorModifier and ApplyPlayerMovementModifier, then EmitSoundToWardens or
 * EmitDoorSoundToWardens send OnHearSounds to each registered warden within that range. Wardens
 * add themselves to the list, so they reach this object through Instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalAIHearingParams : MonoBehaviour
{
	public enum FloorType
	{
		wood,
		stone,
		carpet,
	}

	private static GlobalAIHearingParams instance;

	public float baseHearingRange = 8.0f;
	public float modiferRun = 4.2f;
	public float modiferSneak = 0.1f;
	public float modiferCarpet = 0.6f;
	public float modiferStone = 1.4f;
	public float modiferWood = 1.0f;
	public float doorSoundRange = 8.0f;

	public List<WardenHearing> wardens = new List<WardenHearing>();

	public static GlobalAIHearingParams Instance
	{
		get
		{
			// Lookup and creation happen only during play; outside it the getter returns whatever
			// is stored, which may be null.
			if (Application.isPlaying && !instance)
			{
				GameObject globalAIHearingParamsObject = GameObject.Find("Global AI Hearing Parameters");

				if (globalAIHearingParamsObject)
				{
					instance = globalAIHearingParamsObject.GetComponent<GlobalAIHearingParams>();
				}

				if (!instance)
				{
					instance = ((GameObject)Instantiate(Resources.Load("_Prefabs/AI/Global AI Hearing Parameters", typeof(GameObject)))).GetComponent<GlobalAIHearingParams>();
					instance.gameObject.name = "Global AI Hearing Parameters";
				}
			}

			return instance;
		}
	}

	private void Awake()
	{
		if (!Application.isPlaying)
			return;

		// make sure there can only be one instance of GlobalAIHearingParams....
		if (instance != null && instance != this)
		{
			// The first instance to register wins; a later copy, such as one in a newly loaded
			// level, removes its whole GameObject.
			DestroyObject(gameObject);
			return;
		}

		instance = this;

		// and let the data survive a level change
		DontDestroyOnLoad(gameObject);
	}

	public float ApplyFloorModifier(float to, FloorType floorType)
	{
		// apply modifiers
		switch (floorType)
		{
			case FloorType.carpet:
				to *= modiferCarpet;
				break;

			case FloorType.stone:
				to *= modiferStone;
				break;

			case FloorType.wood:
				to *= modiferWood;
				break;
		}

		return to;
	}

	/// <summary>
	/// Idle forces zero, so an idle range reaches no warden because Distance &lt; 0 is never true;
	/// walk has no case and keeps the value. Example: base 8 on stone is 8 × 1.4 = 11.2, and
	/// running makes it 11.2 × 4.2 = 47.04.
	/// </summary>
	public float ApplyPlayerMovementModifier(float to, PlayerState.MovementState state)
	{
		// apply modifiers
		switch (state)
		{
			case PlayerState.MovementState.idle:
				to = 0.0f;
				break;
			case PlayerState.MovementState.run:
				to *= modiferRun;
				break;
			case PlayerState.MovementState.sneak:
				to *= modiferSneak;
				break;
		}

		return to;
	}

	public void EmitDoorSoundToWardens(DoorHandle door, float range)
	{
		Vector3 origin = door.transform.position;
		// Both heights are pinned to 1.0, so range checks measure horizontal distance only.
		origin.y = 1.0f;

		Vector3 forward = door.transform.forward.normalized;
		Vector3 posPosition = origin + 1.5f * forward;
		Vector3 negPosition = origin - 1.5f * forward;

		foreach (WardenHearing warden in wardens)
		{
			// Destroyed wardens can stay in the list; they are skipped here.
			if (!warden)
				continue;

			Vector3 position = warden.transform.position;
			position.y = 1.0f;

			if (Vector3.Distance(position, origin) < range)
			{
				// The warden hears a point 1.5 units off the door rather than the door itself: the
				// forward side when RoomOnOtherSideOfDoor returns roomNegativeZ for its position,
				// otherwise the point behind.
				warden.SendMessage("OnHearSounds", door.RoomOnOtherSideOfDoor(position) == door.roomNegativeZ ? posPosition : negPosition);
			}
		}
	}

	public void EmitSoundToWardens(Vector3 origin, float range)
	{
		origin.y = 1.0f;

		foreach (WardenHearing warden in wardens)
		{
			if (!warden)
				continue;

			Vector3 position = warden.transform.position;
			position.y = 1.0f;

			if (Vector3.Distance(position, origin) < range)
				warden.SendMessage("OnHearSounds", origin);
		}
	}
}
