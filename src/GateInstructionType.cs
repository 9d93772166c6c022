/*
 * Serializable enum of four directions plus an Invalid value.
 */
using System;

[Serializable]
public enum GateInstructionType
{
    Left,
    Up,
    Right,
    Down,
    Invalid
}
