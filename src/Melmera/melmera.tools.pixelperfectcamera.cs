/*
 * Sets an orthographic camera's size from the screen size, a native resolution and a
 * pixels-per-unit value, and keeps a static reference to the camera for lookups.
 */
using UnityEngine;

namespace Melmera {
	[RequireComponent(typeof(Camera))]
	[AddComponentMenu("Melmera/Camera/2D Pixel Perfect Camera")]
	public class PixelPerfectCamera2D : MonoBehaviour {
		public enum BasedOn {
			height,
			width
		}

		[SerializeField]
		private BasedOn m_basedOn;

		
		[SerializeField]
		private Vector2 m_nativeResolution = new Vector2(240f, 160f);
		[SerializeField]
		private float m_scale = 1f;
		[SerializeField]
		private float m_pixelsToUnits = 1f;


		public BasedOn basedOn {
			get { return m_basedOn; }
			set { m_basedOn = value; }
		}

		public Vector2 nativeResolution {
			get { return m_nativeResolution; }
			set { m_nativeResolution = value; }
		}

		public float basePixelToUnits {
			get { return m_pixelsToUnits; }
			set { m_pixelsToUnits = value; }
		}

		public float pixelsToUnits {
			get { return m_pixelsToUnits * m_scale; }
		}

		public float scale {
			get { return m_scale; }
		}
		
		private static PixelPerfectCamera2D m_main;
		
		public static PixelPerfectCamera2D main {
			get {
				if(m_main == null) m_main = FindObjectOfType<PixelPerfectCamera2D>();
				
				if(m_main == null) Debug.LogWarning("PixelPerfectCamera2D already exist in the scene");
				return m_main; 
			}
		}
		
		void Awake() {
			// The most recently awakened instance becomes main; Resize runs only here, so a change
			// in screen size needs another call.
			m_main = this;

			Resize();
		}

		public void Resize() {
			Camera cam = GetComponent<Camera>();
			if(!cam.orthographic) return;

			int width = Screen.width;
			int height = Screen.height;

			switch(m_basedOn) {
				case BasedOn.height:
					// Scale is not rounded: native 240x160 on a 640-pixel-high screen gives scale
					// 4 and orthographic size 320 / (1 * 4) = 80, half the native height.
					m_scale = height / m_nativeResolution.y;
					cam.orthographicSize = (height/2.0f) / pixelsToUnits;
					break;
				case BasedOn.width:
					m_scale = width / m_nativeResolution.x;
					// Dividing by aspect turns the width span into the height-based size: 960x640
					// gives scale 4 and 480 / 4 / 1.5 = 80.
					cam.orthographicSize = (width/2.0f) / pixelsToUnits / cam.aspect;
					break;
				default:
					break;
			}
		}
		
		void OnDestroy()
		{
			m_main = null;
		}
	}
}
