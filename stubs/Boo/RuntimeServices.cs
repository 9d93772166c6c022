// Stand-in for the Boo runtime (Boo.Lang, Boo.Lang.Runtime): RuntimeServices.Coerce, the value
// conversion that UnityScript-compiled loops call. Declaring Boo.Lang.Runtime also provides the
// Boo.Lang namespace that scripts import.
using System;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		/// <summary>Returns the value converted to the type: unchanged when it already is one,
		/// Convert.ChangeType for primitives (and other IConvertible targets), a plain cast otherwise.</summary>
		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType == null || toType.IsInstanceOfType(value))
				return value;
			if (toType.IsEnum)
				return Enum.ToObject(toType, value);
			if ((toType.IsPrimitive || toType == typeof(decimal) || toType == typeof(string)) && value is IConvertible)
				return Convert.ChangeType(value, toType);
			throw new InvalidCastException("Cannot coerce " + value.GetType() + " to " + toType);
		}
	}
}
