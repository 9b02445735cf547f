/*
 * Generic MonoBehaviour singleton. On first access, instance searches the loaded objects for a T,
 * caches it and warns if none exists; it never creates one. Awake registers the first instance and
 * destroys later duplicates, and OnDestroy clears the cache only when the registered object goes.
 */
using UnityEngine;
using Melmera.Internal;

namespace Melmera
{
	[MelmeraClass(GeneralClassType.Abstract)]
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		protected static T m_instance;

		public static bool hasInstance
		{
			get { return m_instance != null; }
		}
		public static T instance
		{
			get
			{
				if(m_instance == null)
				{
					m_instance = FindObjectOfType(typeof(T)) as T;

					if (!hasInstance)
					{
                        if (DebugU.enabled)
						    Debug.LogWarning("["+typeof(T).BaseType.GetClassLogPrefix()+"<"+typeof(T).GetClassLogPrefix()+">] " + 
							    "An instance of " + typeof(T).Name +
							    " is needed in the scene, but there is none.");
					}
				}

				return m_instance;
			}
		}
			
		protected virtual void Awake()
		{
			InitSinglenton();
		}
			
		/// <summary>
		/// Returns true only when this call registered the instance; Awake passes no argument, so
		/// persisting across scenes needs an explicit call with true.
		/// </summary>
		protected bool InitSinglenton(bool dontDestroy = false)
		{
			if (!hasInstance) 
			{
				m_instance = GetComponent (typeof(T)) as T;

				if (dontDestroy)
					DontDestroyOnLoad (gameObject);

				return true;
			} 
			else if(m_instance == this)
			{								
				return false; // OK, nothing to do
			}
			else
			{
                if (DebugU.enabled)
				    Debug.LogWarning("[" + typeof(T).BaseType.GetClassLogPrefix()+"<" + typeof(T).GetClassLogPrefix()+">] " + 
					    "An instance of " + typeof(T).Name + " already exist as "+m_instance.name+";");

				// Destroys the duplicate's whole GameObject, including its other components.
				Destroy (gameObject);
				
				return false;
			}
		}

        protected virtual void OnDestroy()
        {
            if(m_instance == this)
            {
                m_instance = default(T);
            }
        }
	}
}
