// Stand-in for Qarth's finite state machine (Qarth is not available here): states keyed by enum ids.
using System;
using System.Collections.Generic;

namespace Qarth
{
    public class FSMState<T>
    {
        public virtual void Enter(T entity)
        {
        }

        public virtual void Execute(T entity, float dt)
        {
        }

        public virtual void Exit(T entity)
        {
        }
    }

    public class FSMStateFactory<T>
    {
        private readonly Dictionary<int, FSMState<T>> m_States = new Dictionary<int, FSMState<T>>();
        private readonly bool m_AlwaysCreate;

        public FSMStateFactory(bool alwaysCreate)
        {
            m_AlwaysCreate = alwaysCreate;
        }

        public void RegisterState<K>(K key, FSMState<T> state) where K : IConvertible
        {
            m_States[Convert.ToInt32(key)] = state;
        }

        public FSMState<T> GetState<K>(K key) where K : IConvertible
        {
            FSMState<T> state;
            m_States.TryGetValue(Convert.ToInt32(key), out state);
            return state;
        }
    }

    public class FSMStateMachine<T>
    {
        private readonly T m_Entity;
        private FSMState<T> m_CurrentState;
        private FSMStateFactory<T> m_StateFactory;

        public FSMStateMachine(T entity)
        {
            m_Entity = entity;
        }

        public FSMState<T> currentState
        {
            get { return m_CurrentState; }
        }

        public FSMStateFactory<T> stateFactory
        {
            get { return m_StateFactory; }
            set { m_StateFactory = value; }
        }

        public void SetCurrentStateByID<K>(K id) where K : IConvertible
        {
            FSMState<T> state = m_StateFactory != null ? m_StateFactory.GetState(id) : null;
            if (state == null)
            {
                Log.w("FSM: no state registered for " + id);
                return;
            }
            SetCurrentState(state);
        }

        public void SetCurrentState(FSMState<T> state)
        {
            if (state == m_CurrentState)
            {
                return;
            }
            FSMState<T> old = m_CurrentState;
            if (old != null)
            {
                old.Exit(m_Entity);
            }
            m_CurrentState = state;
            if (state != null)
            {
                state.Enter(m_Entity);
            }
        }

        public void UpdateState(float dt)
        {
            if (m_CurrentState != null)
            {
                m_CurrentState.Execute(m_Entity, dt);
            }
        }
    }
}
