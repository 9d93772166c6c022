// Stand-in for the engine's UnityEvent family (UnityEngine.Events): persistent (scene-wired) listeners
// that are called by reflection and survive Instantiate.
// Not engine API: AddPersistentListener(target, methodName[, argument]) lets the player wire events as a scene would.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
        public bool hasArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> persistentCalls = new List<PersistentCall>();

        List<PersistentCall> Persistent { get { return persistentCalls ?? (persistentCalls = new List<PersistentCall>()); } }

        public void AddPersistentListener(Object target, string methodName)
        {
            Persistent.Add(new PersistentCall { target = target, methodName = methodName });
        }

        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            Persistent.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = true });
        }

        // Calls the persistent listeners (by reflection).
        protected void InvokeAll(bool hasEventArg, object eventArg)
        {
            foreach (PersistentCall call in Persistent.ToArray())
            {
                if (call == null || call.target == null || string.IsNullOrEmpty(call.methodName)) continue;
                CallPersistent(call, hasEventArg, eventArg);
            }
        }

        static void CallPersistent(PersistentCall call, bool hasEventArg, object eventArg)
        {
            List<MethodInfo> methods = new List<MethodInfo>();
            for (Type t = call.target.GetType(); t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == call.methodName) methods.Add(m);

            MethodInfo chosen = null;
            object[] args = null;
            // Here the stored argument is tried first, then the event argument, then a
            // parameterless overload. Unity instead resolves each persistent call by the listener
            // mode saved with it.
            if (call.hasArgument)
            {
                foreach (MethodInfo m in methods)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    object converted;
                    if (ps.Length == 1 && TryConvert(call.argument, ps[0].ParameterType, out converted)) { chosen = m; args = new[] { converted }; break; }
                }
            }
            if (chosen == null && hasEventArg)
            {
                foreach (MethodInfo m in methods)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    object converted;
                    if (ps.Length == 1 && TryConvert(eventArg, ps[0].ParameterType, out converted)) { chosen = m; args = new[] { converted }; break; }
                }
            }
            if (chosen == null)
                foreach (MethodInfo m in methods)
                    if (m.GetParameters().Length == 0) { chosen = m; args = null; break; }
            if (chosen == null)
            {
                Debug.LogWarning("UnityEvent: no method '" + call.methodName + "' fitting the call on " + call.target);
                return;
            }
            try { chosen.Invoke(chosen.IsStatic ? null : call.target, args); }
            catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        static bool TryConvert(object value, Type type, out object result)
        {
            result = value;
            if (value == null) return !type.IsValueType;
            if (type.IsInstanceOfType(value)) return true;
            try
            {
                if (value is IConvertible && (type.IsPrimitive || type == typeof(string) || type.IsEnum))
                {
                    result = type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type);
                    return true;
                }
            }
            catch (Exception) { }
            return false;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void Invoke() { InvokeAll(false, null); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) { InvokeAll(true, arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        /// <summary>
        /// Both event arguments are dropped here, so listeners get only their stored argument or
        /// none. Unity can pass both to a listener bound to the event's dynamic arguments.
        /// </summary>
        public void Invoke(T0 arg0, T1 arg1) { InvokeAll(false, null); }
    }
}
