/*
 * Serializable enum of three reward kinds.
 */
using System;

[Serializable]
public enum Reward
{
	Balloon,
	TrapDoor,
	Balloons
}
