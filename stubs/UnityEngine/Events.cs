// Stand-in for UnityEngine.Events (Unity engine): UnityEvent with runtime listeners and the persistent listeners
// that the inspector sets (a target object and a method name), which Instantiate retargets to the clone.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<in T0>(T0 arg0);

    [Serializable]
    internal class PersistentCall
    {
        public Object Target;
        public string MethodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField]
        private List<PersistentCall> _persistentCalls = new();

        internal void AddPersistentListener(Object target, string methodName) =>
            _persistentCalls.Add(new PersistentCall { Target = target, MethodName = methodName });

        protected void InvokePersistent(params object[] arguments)
        {
            foreach (var call in _persistentCalls.ToList().Where(c => c.Target != null))
            {
                var method = Engine.FindMethod(call.Target.GetType(), call.MethodName, arguments.Length)
                             ?? Engine.FindMethod(call.Target.GetType(), call.MethodName, 0);
                method?.Invoke(call.Target, method.GetParameters().Length == 0 ? null : arguments);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private UnityAction _listeners;

        public void AddListener(UnityAction call) => _listeners += call;

        public void RemoveListener(UnityAction call) => _listeners -= call;

        public void Invoke()
        {
            InvokePersistent();
            _listeners?.Invoke();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private UnityAction<T0> _listeners;

        public void AddListener(UnityAction<T0> call) => _listeners += call;

        public void RemoveListener(UnityAction<T0> call) => _listeners -= call;

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            _listeners?.Invoke(arg0);
        }
    }
}
