/*
 * Product builds; LocalizationScript forces Japanese for the two SE values.
 */
using System;

[Serializable]
public enum ProductVersion
{
	iOS_Global,
	Google_Global,
	iOS_SE,
	Google_SE
}
