// Stand-in for the UnityScript runtime's Array (UnityScript.Lang): a growable list of objects
// with Push, length, an indexer and ToBuiltin, which copies it into a typed .NET array.
using System;
using System.Collections;

namespace UnityScript.Lang
{
	public class Array : ArrayList
	{
		public Array() { }

		public Array(IEnumerable items)
		{
			if (items != null)
				foreach (object item in items) Add(item);
		}

		public int length
		{
			get { return Count; }
		}

		public int Push(object value)
		{
			Add(value);
			return Count;
		}

		/// <summary>Copies the elements into a new array of the given element type.</summary>
		public System.Array ToBuiltin(Type type)
		{
			System.Array result = System.Array.CreateInstance(type, Count);
			for (int i = 0; i < Count; i++)
				result.SetValue(Boo.Lang.Runtime.RuntimeServices.Coerce(this[i], type), i);
			return result;
		}

		public static implicit operator Array(System.Array items)
		{
			return items == null ? null : new Array(items);
		}
	}
}
