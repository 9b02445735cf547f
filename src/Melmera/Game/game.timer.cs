/*
 * Tracks a number that refills by one step, times a multiplier, for each whole interval since it
 * last dropped below its maximum. The refill is worked out from a stored timestamp rather than
 * from a running count. Init reads the option flags and loads the saved state. The manager then
 * calls OnUpdate periodically to recompute the pending refill, while Add, Set and Fill change the
 * stored part. The visible value is the stored part plus the pending refill, and each change
 * raises onValueChange, which also saves when auto-save is on.
 */
using System;
using UnityEngine;

using Melmera.Internal;
using Melmera.Game;

namespace Melmera.Game
{
	[MelmeraClass(GeneralClassType.InstantiatedController)]
	public class GameTimer : MonoBehaviour, ILoadAndSaveable, GameTimerManager.GameTimerInterface
	{
		private const string PP_VALUE = "_value";
		private const string PP_LOSTSTAMP = "_lostValueStamp";

		public event Action<int> onValueChange;

		private DataSaveLocation m_save;
		private string m_id;
		
		private bool m_initialized;

		private bool m_forceMax;
		private bool m_onlyOnline;
		private bool m_autoSave;
		private int m_maxValue;

		private int m_value;
		private int m_passedInterval;

		private int m_intervalSeconds;
		private int m_intervalMultiplier = 1;

		private TimeSpan m_remainingSpan;
		private DateTime m_lostValueTimeStamp;

		public string id
		{
			get { return m_id; }
		}

		public int value
		{
			get { return m_value + m_passedInterval; }
		}

		public int maxValue
		{
			get { return m_maxValue; }
		}

		public int intervalMultiplier
		{
			get { return m_intervalMultiplier; }
			set { m_intervalMultiplier = value; }
		}

		public TimeSpan remainingSpan
		{
			get { return m_remainingSpan; }
		}

		public DateTime lostValueTimeStamp
		{
			get { return m_lostValueTimeStamp; }
		}

		public float normalizedRemainingSpan
		{
			// Fraction of the current interval still to wait, or 0 when full; 49 s left of a 60 s
			// interval gives about 0.82.
			get { return value >= m_maxValue ? 0f : (float)m_remainingSpan.TotalSeconds / m_intervalSeconds; }
		}

		public GameTimer Init(string id, TimeSpan interval, int maxValue, GameTimerOptions options)
		{
			return Init(id, interval, maxValue, options, DataSaveLocation.LOCAL);
		}
		
		public GameTimer Init(string id, TimeSpan interval, int maxValue, GameTimerOptions options, DataSaveLocation saveLocation)
		{
			if(m_initialized) {
				if(DebugU.enabled) { Debug.LogWarning("["+this.GetObjectClassLogPrefix(EnclosingType.None)+"<"+m_id+">] is already initialized;"); }
				return this;
			}

			m_id = id;
			m_intervalSeconds = (int)interval.TotalSeconds;
			m_maxValue = maxValue;

			m_forceMax = ((int)options).BitwiseComparisson((int)GameTimerOptions.FORCE_MAX);
			m_onlyOnline = ((int)options).BitwiseComparisson((int)GameTimerOptions.ONLY_ONLINE);
			m_autoSave = ((int)options).BitwiseComparisson((int)GameTimerOptions.AUTO_SAVE);

			m_save = saveLocation;

			// Subscribed before loading; m_maxValue and m_save must already be set because
			// LoadData defaults the value to the maximum and switches on the save location.
			onValueChange += OnValueChanged;
			((ILoadAndSaveable)this).LoadData();

			m_initialized = true;
			if(DebugU.enabled) { Debug.Log("["+this.GetObjectClassLogPrefix(EnclosingType.None)+"<"+m_id+">] initialized;"); }

			return this;
		}
		
		void GameTimerManager.GameTimerInterface.OnUpdate(DateTime now, bool onlineSynced)
		{
			// Nothing accrues while the stored part is at or above the maximum, and ONLY_ONLINE
			// timers also wait for a synced clock.
			if(m_value < m_maxValue) {
				if(m_onlyOnline && !onlineSynced) return;

				TimeSpan dif = now - m_lostValueTimeStamp;
				int totalLostSec = (int)dif.TotalSeconds;

				try {
					// Whole intervals since the timestamp, times the multiplier: with 60 s
					// intervals, 130 s elapsed and a multiplier of 2, 130 / 60 = 2 and the pending
					// refill is 4.
					m_passedInterval = totalLostSec / m_intervalSeconds * m_intervalMultiplier;
				}
				catch(OverflowException) {
					m_value = m_maxValue;
				}

				// Seconds until the next interval completes: 60 - (130 % 60) - 1 = 49 in the
				// example above.
				m_remainingSpan = new TimeSpan(0, 0, m_intervalSeconds - (totalLostSec % m_intervalSeconds) - 1);

				// Once stored plus pending reaches the maximum, Set writes the maximum, clears the
				// pending refill and restarts the timestamp.
				if(value >= m_maxValue) Set(m_maxValue);
				
				if(DebugU.enabled) { Debug.Log("["+this.GetObjectClassLogPrefix(EnclosingType.None)+"<"+m_id+">] : it's been "+dif+" since value dropped from full (now "+m_value+"). "+m_passedInterval+" reloads. Left: "+value+". next reload:"+m_remainingSpan+" s."); }
			}
		}
		
		private void OnValueChanged(int value) {
			if(m_autoSave) SaveData();

			if(DebugU.enabled) { Debug.Log("["+this.GetObjectClassLogPrefix(EnclosingType.None)+"<"+m_id+">] value changed: "+(m_value - value)+" + "+value+" = "+m_value+" passed:"+m_passedInterval+" value:"+this.value+" auto saved:"+m_autoSave.ToString()); }
		}

		public void Add(int value)
		{
			if(value == 0 || !m_initialized) return;

			// The clock starts on a drop from full or above; further drops keep the older
			// timestamp.
			if(value < 0 && m_value >= m_maxValue) m_lostValueTimeStamp = DateTimeServerU.UtcNow;
			
			m_value += value;

			// Reaching the maximum banks the pending refill: with max 5, stored 2 and 2 pending,
			// Add(2) makes 4 + 2 = 6, kept as 6 or clamped to 5 with FORCE_MAX, and the clock
			// resets.
			if(this.value >= m_maxValue) {
				if(m_forceMax) m_value = m_maxValue;
				else m_value += m_passedInterval;

				m_lostValueTimeStamp = DateTimeServerU.UtcNow;
				m_passedInterval = 0;
				m_remainingSpan = new TimeSpan();
			}

			onValueChange.Fire(value);
		}

		public void Set(int value)
		{
			// The event delta is measured against the visible value: from 1 stored plus 2 pending,
			// Set(5) fires 2.
			int last = this.value;
			m_value = value;

			m_lostValueTimeStamp = DateTimeServerU.UtcNow;
			m_passedInterval = 0;
			m_remainingSpan = new TimeSpan();

			onValueChange.Fire(value - last);
		}

		public void Fill()
		{
			if(value >= maxValue) return;
			// Adds exactly the gap to the maximum, so Add's full-value branch banks the pending
			// refill and resets the clock.
			Add(maxValue - value);
		}
		
		void ILoadAndSaveable.LoadData()
		{
			switch(m_save)
			{
			case DataSaveLocation.LOCAL : 
				// A missing key starts the timer full, and a missing or unparsable timestamp falls
				// back to the current server time.
				m_value = PlayerPrefs.GetInt(m_id+PP_VALUE, m_maxValue);
				DateTime now = DateTimeServerU.UtcNow;
				DateTime parsed;
				if(DateTime.TryParse(PlayerPrefs.GetString(m_id+PP_LOSTSTAMP), out parsed)) now = parsed;
				m_lostValueTimeStamp = now;

				break;
			}
		}

		public void SaveData()
		{
			switch(m_save)
			{
			case DataSaveLocation.LOCAL : 
				PlayerPrefs.SetInt(m_id+PP_VALUE, m_value);
				PlayerPrefs.SetString(m_id+PP_LOSTSTAMP, m_lostValueTimeStamp.ToString());

				break;
			}
		}
	}
}
