// Stand-in for MonsterLove StateMachine. A small stand-in, not the real library: a state machine over an
// enum that calls the component's "<State>_Enter" method by name and raises Changed on each change.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace MonsterLove.StateMachine
{
    public class StateMachine<T>
    {
        readonly MonoBehaviour component;
        bool hasState;

        StateMachine(MonoBehaviour component)
        {
            this.component = component;
        }

        public event Action<T> Changed;

        public T State { get; private set; }

        public T LastState { get; private set; }

        public static StateMachine<T> Initialize(MonoBehaviour component)
        {
            return new StateMachine<T>(component);
        }

        public void ChangeState(T newState)
        {
            if (hasState && EqualityComparer<T>.Default.Equals(State, newState))
            {
                return;
            }
            hasState = true;
            LastState = State;
            State = newState;
            var enter = FindMethod(newState + "_Enter");
            if (enter != null)
            {
                // A delegate, so an exception from the Enter method comes out as itself.
                ((Action)Delegate.CreateDelegate(typeof(Action), component, enter))();
            }
            Changed?.Invoke(newState);
        }

        MethodInfo FindMethod(string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = component.GetType(); type != null; type = type.BaseType)
            {
                var method = type.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }
    }
}
