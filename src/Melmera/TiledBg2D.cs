/*
 * Scales this object and its material tiling so that a texture of textureSize repeats across the
 * screen on each axis where scaling is on. The PixelPerfectCamera2D scale is taken into account,
 * and the component also runs in edit mode.
 */
using UnityEngine;

namespace Melmera
{
    [ExecuteInEditMode]
    [AddComponentMenu("Melmera/Camera/2D Tiled Background")]
    public class TiledBg2D : MonoBehaviour
    {
        [SerializeField] private bool m_scaleHor = false;
        [SerializeField] private bool m_scaleVer = false;
        [SerializeField] private Vector2 m_texSize = new Vector2(32, 32);

        public Vector2 textureSize
        {
            get{return m_texSize;}
            set{m_texSize = value;}
        }

        public bool scaleHor
        {
            get{return m_scaleHor;}
            set{m_scaleHor = value;}
        }

        public bool scaleVer
        {
            get{return m_scaleVer;}
            set{m_scaleVer = value;}
        }

        void Start()
        {
            Resize(Screen.width, Screen.height);
        }

        /// <summary>
        /// Start calls this once with the current screen size; later size changes need an explicit
        /// call.
        /// </summary>
        public void Resize(int screenWidth, int screenHeight)
        {
            if (PixelPerfectCamera2D.main == null)
            {
                Debug.LogWarning("[TiledBg2D] No PixelPerfectCamera2D instantiated;");
                return;
            }

            // Tile count per axis; for example, width 1920, texture 32 and scale 2 give ceil(1920
            // / 64) = 30. An axis with scaling off uses 1.
            float x = !m_scaleHor ? 1f : Mathf.Ceil((float)screenWidth / (m_texSize.x * PixelPerfectCamera2D.main.scale));
            float y = !m_scaleVer ? 1f : Mathf.Ceil((float)screenHeight / (m_texSize.y * PixelPerfectCamera2D.main.scale));

            transform.localScale = new Vector3(x * m_texSize.x, y * m_texSize.y, 1);
            // Writes sharedMaterial, so the tiling applies to every renderer that shares this
            // material.
            GetComponent<Renderer>().sharedMaterial.mainTextureScale = new Vector3(x, y, 1);
        }
    }
}
