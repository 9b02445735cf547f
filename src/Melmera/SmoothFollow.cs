using UnityEngine;

namespace Melmera
{
    [AddComponentMenu("Melmera/Camera/Smooth Follow")]
    public class SmoothFollow : MonoBehaviour
    {

        // The target we are following
        [SerializeField] private Transform m_target;

        // The distance in the x-z plane to the target.
        [SerializeField] private float m_distance = 4.0f;
        // The height we want the camera to be above the target.
        [SerializeField] private float m_height = 8.0f;

        [SerializeField] private float m_hLerpSpeed = 2.0f;
        [SerializeField] private float m_rotLerpSpeed = 3.0f;

        /// <summary>
        /// Working values are kept as fields instead of locals.
        /// </summary>
        float m_wantedRotationAngle;
        float m_wantedHeight;

        float m_curRotationAngle;
        float m_curHeight;

        Quaternion m_curRotation;

        Transform t; // the transform I am attached to

        public Transform target
        {
            get { return m_target; }
            set
            {
                m_target = value;

                // Setting a target re-enables the component, which LateUpdate disables when there
                // is no target.
                if (m_target != null && !enabled)
                {
                    enabled = true;
                }
            }
        }
            
        void Awake()
        {
            t = transform;
        }

        /// <summary>
        /// Runs in LateUpdate so the target has already moved this frame.
        /// </summary>
        void LateUpdate()
        {
            // Early out if we don't have a target
            if (!m_target)
            {
                if (DebugU.enabled)
                    Debug.LogWarning("There is no target to SmoothFollow");

                enabled = false;
                return;
            }

            Vector3 curPos = t.position;

            // Calculate the current & target rotation angles
            m_wantedRotationAngle = m_target.eulerAngles.y;
            m_wantedHeight = m_target.position.y + m_height;

            m_curRotationAngle = t.eulerAngles.y;
            m_curHeight = curPos.y;

            // Damp the rotation around the y-axis
            m_curRotationAngle = Mathf.LerpAngle(m_curRotationAngle, m_wantedRotationAngle, m_rotLerpSpeed * Time.deltaTime);

            // Damp the height
            m_curHeight = Mathf.Lerp(m_curHeight, m_wantedHeight, m_hLerpSpeed * Time.deltaTime);

            // Convert the angle into a rotation
            m_curRotation = Quaternion.Euler(0, m_curRotationAngle, 0);

            // Set the position of the camera on the x-z plane to:
            // distance meters behind the target
            curPos = m_target.position;
            // Offsets from the target along the damped yaw only, so target pitch and roll don't
            // affect the camera.
            curPos -= m_curRotation * Vector3.forward * m_distance;

            // Set the height of the camera
            curPos.y = m_curHeight;

            // Set the transform
            t.position = curPos;

            // Always look at the target
            t.LookAt(m_target);
        }
    }
}
