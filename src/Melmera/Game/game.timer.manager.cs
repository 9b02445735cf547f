/*
 * Owns the game timers as components on its own GameObject and drives them from one coroutine.
 * CreateTimer adds and initializes a timer, then rebuilds the array snapshot that the update loop
 * walks. Each pass calls OnUpdate on enabled timers with the server clock and its sync state, then
 * raises onTimerUpdate with the timer's id.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Melmera;
using Melmera.Game;
using Melmera.Internal;

namespace Melmera.Game
{
	[MelmeraClass(GeneralClassType.InstantiatedManager)]
	[AddComponentMenu("Melmera/Managers/Game Timer Manager (God Class)", 500)]
	public class GameTimerManager : Singleton<GameTimerManager>
	{
		public Action<string> onTimerUpdate;

		[SerializeField]
		private float m_timersUpdateInterval = 0.9f;
		
		private Dictionary<string, GameTimer> m_timers;

		private byte m_timerLen;
		private GameTimer[] m_timerArray;

		private float m_interval;

		public float timersUpdateInterval
		{
			get { return m_timersUpdateInterval; }
			set { m_timersUpdateInterval = value; }
		}

		public GameTimer this[string index] { 
			get { return GetTimer(index); }
		}

		protected override void Awake()
		{
			if(!hasInstance) {
				InitSinglenton(true);

				m_timers = new Dictionary<string,GameTimer>();

				// The coroutine runs to its first yield before m_interval is primed, so the first
				// timer pass comes on the next frame instead of after a full interval.
				StartCoroutine(UpdateRoutine());
				m_interval = m_timersUpdateInterval;
			}
			else {
				Destroy(gameObject);
			}
		}
		
		private IEnumerator UpdateRoutine()
		{
			while(true) {
				// Unscaled time keeps timers running while Time.timeScale is 0; subtracting the
				// interval instead of resetting it carries leftover time into the next pass.
				m_interval += Time.unscaledDeltaTime;

				if(m_interval >= m_timersUpdateInterval) {
					m_interval -= m_timersUpdateInterval;
					
					// m_timerLen stays 0 until the first CreateTimer, so the still-null array is
					// never read.
					for(byte i = 0; i < m_timerLen; i++) {
						GameTimer t = m_timerArray[i];

						if(t.enabled) {
							((GameTimerInterface)t).OnUpdate(DateTimeServerU.UtcNow, DateTimeServerU.synced);
							onTimerUpdate.Fire(t.id);
						}
					}
				}

				yield return null;
			}
		}
		
		public GameTimer GetTimer(string id)
		{
			if(m_timers.ContainsKey(id))
			{
				GameTimer gt = m_timers[id];

				// Fetching a timer re-enables it if DisableTimer had switched it off.
				if(!gt.enabled) gt.enabled = true;
				
				return gt;
			}
			else {
				if(DebugU.enabled) { Debug.LogError(this.GetObjectClassLogPrefix(EnclosingType.Brackets)+" timer["+id+"] don't exists;"); }
				return null;
			}
		}

		public void EnableTimer(string id)
		{
			SetTimerEnabled(id, true);
		}

		public void DisableTimer(string id)
		{
			SetTimerEnabled(id, false);
		}

		private void SetTimerEnabled(string id, bool value)
		{
			if(m_timers.ContainsKey(id)) m_timers[id].enabled = value;
			else
			if(DebugU.enabled) { Debug.LogError(this.GetObjectClassLogPrefix(EnclosingType.Brackets)+" timer["+id+"] don't exists;"); }
		}

		public void CreateTimer(string id, TimeSpan interval, int maxValue, GameTimerOptions options = GameTimerOptions.NONE)
		{
			if(m_timers.ContainsKey(id))
			{
				if(DebugU.enabled) { Debug.LogError(this.GetObjectClassLogPrefix(EnclosingType.Brackets)+" timer["+id+"] already exists;"); }
				return;
			}

			// Timers created here use the local save location.
			m_timers.Add(id, gameObject.AddComponent<GameTimer>().Init(id, interval, maxValue, options));

			m_timerArray = m_timers.Values.ToArray();
			m_timerLen = (byte)m_timerArray.Length;
		}
		
		public void SaveDataAll()
		{
			for(byte i = 0; i < m_timerLen; i++) m_timerArray[i].SaveData();
		}

		public interface GameTimerInterface
		{
			void OnUpdate(DateTime now, bool onlineSynced);
		}
	}
}
