// Stand-in for the engine's UnityEvent family (UnityEngine.Events): runtime delegate listeners plus
// persistent (scene-wired) listeners that are called by reflection and survive Instantiate.
// Not engine API: AddPersistentListener(target, methodName[, argument]) lets the player wire events as a scene would.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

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
        [NonSerialized] List<Delegate> runtimeCalls;

        List<PersistentCall> Persistent { get { return persistentCalls ?? (persistentCalls = new List<PersistentCall>()); } }
        internal List<Delegate> Runtime { get { return runtimeCalls ?? (runtimeCalls = new List<Delegate>()); } }

        public void AddPersistentListener(Object target, string methodName)
        {
            Persistent.Add(new PersistentCall { target = target, methodName = methodName });
        }

        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            Persistent.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = true });
        }

        protected void AddDelegate(Delegate d) { if (d != null) Runtime.Add(d); }
        protected void RemoveDelegate(Delegate d) { Runtime.Remove(d); }

        // Calls the persistent listeners (by reflection), then a snapshot of the runtime ones.
        protected void InvokeAll(bool hasEventArg, object eventArg, Action<Delegate> callRuntime)
        {
            foreach (PersistentCall call in Persistent.ToArray())
            {
                if (call == null || call.target == null || string.IsNullOrEmpty(call.methodName)) continue;
                CallPersistent(call, hasEventArg, eventArg);
            }
            foreach (Delegate d in Runtime.ToArray()) callRuntime(d);
        }

        static void CallPersistent(PersistentCall call, bool hasEventArg, object eventArg)
        {
            List<MethodInfo> methods = new List<MethodInfo>();
            for (Type t = call.target.GetType(); t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == call.methodName) methods.Add(m);

            MethodInfo chosen = null;
            object[] args = null;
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
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
        public void Invoke() { InvokeAll(false, null, d => ((UnityAction)d)()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0) { InvokeAll(true, arg0, d => ((UnityAction<T0>)d)(arg0)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokeAll(false, null, d => ((UnityAction<T0, T1>)d)(arg0, arg1)); }
    }
}
