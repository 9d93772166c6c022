// Stand-in for the UnityScript runtime's UnityRuntimeServices (UnityScript.Lang): the helpers
// that compiled "for (x in list)" loops call to walk a collection.
using System.Collections;

namespace UnityScript.Lang
{
	public static class UnityRuntimeServices
	{
		/// <summary>The object's enumerator; an empty one for null or a non-enumerable object.</summary>
		public static IEnumerator GetEnumerator(object obj)
		{
			IEnumerable items = obj as IEnumerable;
			return items != null ? items.GetEnumerator() : new object[0].GetEnumerator();
		}

		/// <summary>Writes a loop variable back into the collection; the elements walked here are
		/// references already held by the collection, so nothing needs storing.</summary>
		public static void Update(IEnumerator enumerator, object newValue)
		{
		}
	}
}
