// Stand-in for Zenject (dependency injection for Unity). A small stand-in, not the real library: installers
// bind instances by type, and the SceneContext fills the [Inject] fields of every MonoBehaviour in the scene.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field)]
    public class InjectAttribute : Attribute
    {
    }

    public class DiContainer
    {
        readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public InstanceBinder BindInstance<T>(T instance)
        {
            instances[typeof(T)] = instance;
            return new InstanceBinder();
        }

        /// <summary>
        /// Only fields are filled here, unlike Zenject, which also injects [Inject] properties,
        /// methods and constructors.
        /// </summary>
        internal void Inject(object target)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(flags))
                {
                    if (!field.IsDefined(typeof(InjectAttribute)))
                    {
                        continue;
                    }
                    if (!instances.TryGetValue(field.FieldType, out var instance))
                    {
                        throw new InvalidOperationException(
                            $"Zenject: nothing bound for {field.FieldType.Name}, needed by {type.Name}.{field.Name}");
                    }
                    field.SetValue(target, instance);
                }
            }
        }
    }

    public class InstanceBinder
    {
        public void AsSingle()
        {
        }
    }

    public class MonoInstaller : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        public virtual void InstallBindings()
        {
        }

        internal void InstallInto(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }
    }

    public class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived>
    {
    }

    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        void Awake()
        {
            var container = new DiContainer();
            foreach (var installer in Installers)
            {
                installer.InstallInto(container);
            }
            foreach (var behaviour in FindObjectsOfType<MonoBehaviour>(true))
            {
                container.Inject(behaviour);
            }
        }
    }
}
