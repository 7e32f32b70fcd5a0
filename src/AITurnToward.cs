using UnityEngine;

/// <summary>
/// While enabled, turns the warden on the spot to face target, about the vertical axis only, at
/// the rotation speed of his AISpeed.
/// </summary>
public class AITurnToward : MonoBehaviour {
	public Vector3 target;

	private AISpeed aiSpeed;

	private float rotationSpeed {
		get {
			if (!aiSpeed) {
				aiSpeed = GetComponent<AISpeed>();
			}

			// Without AISpeed it turns at 1, as the other movers do.
			if (aiSpeed) {
				return aiSpeed.RotationSpeed;
			} else {
				return 1f;
			}
		}
	}

	void Update() {
		// Only the horizontal direction counts, so a target above or below does not tilt him.
		Vector3 direction = target - transform.position;
		direction.y = 0;

		// Straight above or below him there is no direction to face.
		if (direction.sqrMagnitude < 0.0001f) {
			return;
		}

		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(direction), rotationSpeed * Time.deltaTime);
		transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
	}
}
