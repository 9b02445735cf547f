/*
 * Moves a camera, or this object if no camera is set, toward a target in x and y on each
 * LateUpdate while keeping its z. With smoothing, an axis moves only when the target is farther
 * than the margin, then lerps by speed times delta time; without smoothing it snaps. When both a
 * camera and a BoxCollider2D limit are set, the position is clamped so the orthographic view stays
 * inside the collider's bounds.
 */
using UnityEngine;

namespace Melmera
{
    [AddComponentMenu("Melmera/Camera/2D SmoothFollow")]
    public class SmoothFollow2D : MonoBehaviour
    {
        [SerializeField] private Transform m_target;

        [SerializeField] private Camera m_camera;
        [SerializeField] private BoxCollider2D m_cameraLimit;
        [SerializeField] private Vector2 m_margin = Vector2.one;
        [SerializeField] private bool m_smooth = true;
        [SerializeField] private Vector2 m_smoothSpeed = Vector2.one * 4.0f ;

        private Bounds m_bounds;
        private Transform m_t;

        private bool m_following = true;

        public bool isFollowing
        {
            get { return m_following && m_target != null; }
            // Cannot be switched on while the target is null, and the getter reports false once
            // the target becomes null.
            set { m_following = m_target == null ? false: value;}
        }

        public bool hasBounds
        {
            get { return m_cameraLimit != null && m_camera != null; }
        }

        public Transform target
        {
            get { return m_target; }
            set { m_target = value; }
        }
        
        /// <summary>
        /// Captured in Awake and written back each frame, so the moved transform keeps its starting
        /// depth.
        /// </summary>
        public float z { get; set; }

        void Awake()
        {
            m_t = m_camera != null ? m_camera.transform : transform;

            z = m_t.position.z;
        }

        void Start()
        {
            if(hasBounds)
            {
                // Bounds are cached here; moving or resizing the collider later has no effect
                // until SetCameraLimit is called again.
                m_bounds = m_cameraLimit.bounds;
            }
        }

        public void LateUpdate()
        {
            float x = m_t.position.x;
            float y = m_t.position.y;
            
            if (isFollowing)
            {
                if (m_smooth)
                {
                    // With margin 1, a target 0.8 away causes no move; at 1.5 away, speed 4 and
                    // delta 0.016, x closes 6.4 percent of the gap.
                    if (Mathf.Abs(x - m_target.position.x) > m_margin.x)
                    {
                        x = Mathf.Lerp(x, m_target.position.x, m_smoothSpeed.x * Time.deltaTime);
                    }

                    if (Mathf.Abs(y - m_target.position.y) > m_margin.y)
                    {
                        y = Mathf.Lerp(y, m_target.position.y, m_smoothSpeed.y * Time.deltaTime);
                    }
                }
                else
                {
                    x = m_target.position.x;
                    y = m_target.position.y;
                }

                if (hasBounds)
                {
                    // Orthographic size is the half-height; times the screen aspect it gives the
                    // half-width, for example 5 × 1920/1080 ≈ 8.89.
                    float cameraHalfWidth = m_camera.orthographicSize * ((float)Screen.width / Screen.height);

                    x = Mathf.Clamp(x, m_bounds.min.x + cameraHalfWidth, m_bounds.max.x - cameraHalfWidth);
                    y = Mathf.Clamp(y, m_bounds.min.y + m_camera.orthographicSize, m_bounds.max.y - m_camera.orthographicSize);
                }

                m_t.position = new Vector3(x, y, z);
            }
        }

        /// <summary>
        /// Passing null keeps the old cached bounds but makes hasBounds false, which turns clamping
        /// off.
        /// </summary>
        public void SetCameraLimit(BoxCollider2D cameraLimit)
        {
            m_cameraLimit = cameraLimit;

            if(hasBounds)
            {
                m_bounds = m_cameraLimit.bounds;
            }
        }
    }
}
