// Stand-in for the engine's SendMessage (UnityEngine): calls, on every component of the object, each
// method of that name whose single parameter takes the value, else a parameterless one; a method
// returning IEnumerator starts as a coroutine; no receiver logs an error unless DontRequireReceiver.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messaging
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static MethodInfo FindMethod(Type type, string name, object value, bool hasValue)
        {
            MethodInfo[] candidates = type.GetMethods(All).Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
            if (hasValue)
            {
                MethodInfo best = null;
                foreach (MethodInfo m in candidates)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != 1) continue;
                    Type pt = ps[0].ParameterType;
                    bool fits = value == null ? !pt.IsValueType : pt.IsInstanceOfType(value);
                    if (!fits) continue;
                    if (best == null || best.GetParameters()[0].ParameterType.IsAssignableFrom(pt)) best = m;
                }
                if (best != null) return best;
            }
            return candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
        }

        internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options, Component only = null)
        {
            if (go == null) return;
            bool received = false;
            foreach (Component c in go.components.ToList())
            {
                if (c.destroyed || (only != null && c != (object)only)) continue;
                MethodInfo m = FindMethod(c.GetType(), name, value, hasValue);
                if (m == null) continue;
                received = true;
                try
                {
                    object result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { value } : null);
                    if (result is IEnumerator e && c is MonoBehaviour mb) Engine.StartCoroutine(mb, e);
                }
                catch (TargetInvocationException ex) { Engine.Report(ex.InnerException); }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
        }
    }
}
