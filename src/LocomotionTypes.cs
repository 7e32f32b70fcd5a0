/*
 * Declares leg cycle phases and motion types as enums with fixed integer values.
 */
using System;

public enum LegCyclePhase {
	Stance = 0,
	Lift = 1,
	Flight = 2,
	Land = 3
}

[Serializable]
public enum MotionType {
	WalkCycle = 0,
	Grounded = 1
}
