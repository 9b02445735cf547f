/*
 * Watches device orientation and raises onOrientationChange for the categories that are switched
 * on: portrait, landscape, and face up or down. Turning the static enabled flag on creates a
 * persistent manager object or reactivates it. Activation starts the polling coroutine through
 * OnEnable, and deactivation stops it through OnDisable. The coroutine first reports the screen's
 * current orientation once. It then polls the device orientation every frequency seconds and fires
 * only when the reading differs from the last reported one.
 */
using System;
using System.Collections;

using UnityEngine;

using Melmera.Internal;

namespace Melmera
{
	[AddComponentMenu("Melmera/Managers/Orientation Manager (God Class)", 500)]
	[MelmeraClass(GeneralClassType.InstantiatedManager)]
	public sealed class OrientationManager : Singleton<OrientationManager>
	{
		public event Action<DeviceOrientation> onOrientationChange;

		private bool m_detectPortrait;
		private bool m_detectLandscape;
		private bool m_detectFace;
		private DeviceOrientation m_lastOrientation;
		
		private float m_frequency = 0.42f;

		public static bool enabled {
			get { 
				if(!hasInstance) return false;
				else return m_instance.gameObject.activeSelf;
			}
			set { 
				if(value) {
					if(!hasInstance) {
						GameObject go = new GameObject("_OrientationManager");
						m_instance = go.AddComponent<OrientationManager>();

						// DontDestroyOnLoad keeps the manager and its polling across scene loads.
						DontDestroyOnLoad(m_instance.gameObject);
					}
					else {
						m_instance.gameObject.SetActive(true);
					}
				}
				else {
					if(hasInstance) m_instance.gameObject.SetActive(value);
				}
			}
		}
		
		public float frequency {
			get { return m_frequency; }
			set { m_frequency = value; }
		}
		
		public bool detectPortrait { 
			get { return m_detectPortrait; }
			set { m_detectPortrait = value; }
		}

		public bool detectLandscape { 
			get { return m_detectLandscape; }
			set { m_detectLandscape = value; }
		}

		public bool detectFace { 
			get { return m_detectFace; }
			set { m_detectFace = value; }
		}
		
		protected override void Awake()
		{
			InitSinglenton(true);
		
			// Detection defaults follow the screen's autorotate settings; face detection stays off
			// until Setup or detectFace turns it on.
			m_detectLandscape = Screen.autorotateToLandscapeLeft || Screen.autorotateToLandscapeRight;
			m_detectPortrait = Screen.autorotateToPortrait || Screen.autorotateToPortraitUpsideDown;
		}

		private void OnEnable()
		{
			// Started by name so that OnDisable can stop it by the same name.
			StartCoroutine("CheckOrientationRoutine");
		}

		private void OnDisable()
		{
			StopCoroutine("CheckOrientationRoutine");
		}
		
		private void OnOrientationChange(DeviceOrientation orientation)
		{
			if(DebugU.enabled) { Debug.Log(this.GetObjectClassLogPrefix()+" Orientation changed to "+orientation+";"); }
			onOrientationChange.Fire(orientation);
		}
		
		private IEnumerator CheckOrientationRoutine()
		{
			yield return new WaitForEndOfFrame();
			
			// The initial report uses the screen orientation, which has no face-up or face-down
			// values.
			switch(Screen.orientation) {
			case ScreenOrientation.LandscapeLeft :
				if(m_detectLandscape) {
					OnOrientationChange(DeviceOrientation.LandscapeLeft);
					m_lastOrientation = DeviceOrientation.LandscapeLeft;
				}
				break;
			case ScreenOrientation.LandscapeRight :
				if(m_detectLandscape) {
					OnOrientationChange(DeviceOrientation.LandscapeRight);
					m_lastOrientation = DeviceOrientation.LandscapeRight;
				}
				break;
			case ScreenOrientation.Portrait :
				if(detectPortrait) {
					OnOrientationChange(DeviceOrientation.Portrait);
					m_lastOrientation = DeviceOrientation.Portrait;
				}
				break;
			case ScreenOrientation.PortraitUpsideDown :
				if(detectPortrait) {
					OnOrientationChange(DeviceOrientation.PortraitUpsideDown);
					m_lastOrientation = DeviceOrientation.PortraitUpsideDown;
				}
				break;
			}
			
			// frequency is read at each wait, so a change applies from the next poll.
			yield return new WaitForSeconds(frequency);
			
			while(true) {
				DeviceOrientation orientation = Input.deviceOrientation;
				
				// m_lastOrientation only moves when an event fires: from Portrait, going FaceUp
				// with face detection off and then back to Portrait raises nothing. Values with no
				// case, such as Unknown, are ignored.
				if(m_lastOrientation != orientation) {
					switch(orientation) {
					case DeviceOrientation.FaceDown :
					case DeviceOrientation.FaceUp :
						if(detectFace) {
							m_lastOrientation = orientation;
							OnOrientationChange(orientation);
						}
						break;
					case DeviceOrientation.Portrait :
					case DeviceOrientation.PortraitUpsideDown :
						if(detectPortrait) {
							m_lastOrientation = orientation;
							OnOrientationChange(orientation);
						}
						break;
					case DeviceOrientation.LandscapeLeft :
					case DeviceOrientation.LandscapeRight :
						if(m_detectLandscape) {
							m_lastOrientation = orientation;
							OnOrientationChange(orientation);
						}
						break;
					}
				}
				
				yield return new WaitForSeconds(frequency);
			}
		}
		
		public void Setup(bool detectPortrait, bool detectLandscape, bool detectFace)
		{
			m_detectPortrait = detectPortrait;
			m_detectLandscape = detectLandscape;
			m_detectFace = detectFace;
		}
	}
}
