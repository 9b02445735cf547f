/*
 * Keeps pools of spawned prefab instances that are reused round-robin, creating a new instance
 * whenever the slot being checked is still active.
 */
using System.Collections.Generic;

using UnityEngine;

using Melmera.Internal;

namespace Melmera
{
	[MelmeraClass(GeneralClassType.StaticController)]
	public sealed class GameObjectPool : StaticInstance<GameObjectPool>
	{
		private Dictionary<AbsPoolableGO, SimpleObjectPool> m_pools;
		private Transform m_poolsContainer;

		private sealed class SimpleObjectPool : MonoBehaviour
		{
			private AbsPoolableGO m_prefab;
			private int m_len;
			private int m_index;
			private List<AbsPoolableGO> m_pool = new List<AbsPoolableGO>();

			public AbsPoolableGO prefab
			{
				get { return m_prefab; }
			}

			public SimpleObjectPool Init(AbsPoolableGO prefab)
			{
				m_prefab = prefab;
				return this;
			}

			public AbsPoolableGO NextObject(Vector3 pos, Quaternion rotation)
			{
				AbsPoolableGO obj = null;

				// Only one slot is checked per call: with three instances and slot 1 active, a
				// fourth is created and the index moves to 2.
				if(m_len > 0 && !m_pool[m_index].gameObject.activeSelf) {
					obj = m_pool[m_index];
					obj.transform.position = pos;
					obj.transform.rotation = rotation;
				}

				m_index++;
				// With an empty pool the index goes to 1, exceeds m_len - 1 = -1, and wraps to 0.
				if(m_index > m_len - 1) m_index = 0;

				if(obj == null) obj = CreateInstance(pos, rotation);

				obj.Spawn();
				return obj;
			}

			public void DestroyAll()
			{
				for(int count = m_pool.Count, i = 0; i < count; i++) {
					if(m_pool[i].activeSelf) m_pool[i].Despawn();
				}
			}

			private AbsPoolableGO CreateInstance(Vector3 pos, Quaternion rotation)
			{
				AbsPoolableGO obj = Instantiate(m_prefab, pos, rotation) as AbsPoolableGO;
				// New instances live under the pool's transform and grow m_len, which tracks
				// m_pool.Count.
				obj.transform.parent = transform;

				m_pool.Add(obj);
				m_len++;

				return obj;
			}
		}
	}
}
