/*
 * Names two Android store targets as a serializable enum.
 */
using System;

[Serializable]
public enum AndroidPlatforms
{
    GooglePlay,
    Amazon
}
