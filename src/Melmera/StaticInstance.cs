/*
 * Lazily creates one T with new() the first time the protected instance property is read. The base
 * constructor logs the creation when DebugU is enabled, then calls OnInstantiated; an override
 * therefore runs before the derived constructor's body.
 */
using UnityEngine;
using Melmera.Internal;

namespace Melmera
{
    [MelmeraClass(GeneralClassType.Abstract)]
    public abstract class StaticInstance<T> where T : new()
    {
        protected StaticInstance()
        {
            if (DebugU.enabled)
                Debug.Log("["+this.GetType().BaseType.GetClassLogPrefix()+"<" + this.GetObjectClassLogPrefix() + ">] Instantiated");

            OnInstantiated();
        }

        static T m_instance;
        protected static T instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new T();

                return m_instance;
            }
        }

        protected virtual void OnInstantiated() { }
    }
}
