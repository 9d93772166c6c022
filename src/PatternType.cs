/*
 * Serializable enum choosing between a color and a pattern.
 */
using System;

[Serializable]
public enum PatternType
{
    Color,
    Pattern
}
