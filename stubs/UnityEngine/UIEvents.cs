// Stand-in for UnityEngine.Events (Unity engine is not available here): actions and events with runtime listeners.
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners live in a delegate field, so an instantiated copy starts without the runtime listeners, as in Unity.
    public class UnityEvent
    {
        private UnityAction m_Calls;

        public void AddListener(UnityAction call)
        {
            m_Calls += call;
        }

        public void RemoveAllListeners()
        {
            m_Calls = null;
        }

        public void Invoke()
        {
            UnityAction calls = m_Calls;
            if (calls != null)
            {
                calls();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private UnityAction<T0> m_Calls;

        public void AddListener(UnityAction<T0> call)
        {
            m_Calls += call;
        }

        public void Invoke(T0 arg0)
        {
            UnityAction<T0> calls = m_Calls;
            if (calls != null)
            {
                calls(arg0);
            }
        }
    }
}
