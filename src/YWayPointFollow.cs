/*
 * Moves this object along a YWayPointDefiner path. Awake takes the path enumerator, places the
 * object on the first point and creates a follow strategy. Each Update, or each FixedUpdate when
 * m_fixedUpdate is set, the strategy steps toward the current point, and the enumerator advances
 * once the object is within m_minGoalDistance of it.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Melmera/Tools/Way Point Follower")]
public class YWayPointFollow : MonoBehaviour
{
    #region variables
    public enum FollowType
    {
        MoveTowards,
        Lerp,
        SimpleRigid,
        SimpleNavMesh
    }

    [SerializeField] private FollowType m_type;
    [SerializeField] private bool m_fixedUpdate;
    [SerializeField] private YWayPointDefiner m_wayPointDefiner;

    [SerializeField] private float m_speed = 1;
    [SerializeField] private float m_minGoalDistance = 0.1f;
    #endregion

    #region local variables
    /// <summary>
    /// Current is the point being approached; only UpdateFunction advances it.
    /// </summary>
    IEnumerator<Transform> m_currentPosition;
    AbsWayFollowType m_followType;
    #endregion

    public void Awake()
    {
        // With no definer, or with a path of fewer than two points, no strategy is created and
        // UpdateFunction does nothing.
        if (m_wayPointDefiner == null)
        {
            return;
        }

        m_currentPosition = m_wayPointDefiner.GetPathEnumerator();
        if (!m_currentPosition.MoveNext())
        {
            return;
        }

        transform.position = m_currentPosition.Current.position;

        ChangeFollowType(m_type);
    }

    void FixedUpdate()
    {
        if (m_fixedUpdate)
            UpdateFunction();
    }

    void Update()
    {
        if (!m_fixedUpdate)
            UpdateFunction();
    }

    /// <summary>
    /// Distance is checked after the strategy moves, and at most one point is passed per call.
    /// </summary>
    void UpdateFunction()
    {
        if (m_currentPosition == null || m_currentPosition.Current == null || m_followType == null)
            return;

        m_followType.UpdateFunction(m_currentPosition.Current.position, m_speed);

        if (Vector3.Magnitude(transform.position - m_currentPosition.Current.position) < m_minGoalDistance)
        {
            m_currentPosition.MoveNext();
        }
    }

    /// <summary>
    /// Disposes the previous strategy, then creates the new one and initializes it with this
    /// GameObject; it can be called at runtime to switch the follow style.
    /// </summary>
    public void ChangeFollowType(FollowType type)
    {
        if (m_followType != null)
            m_followType.Dispose();

        switch (type)
        {
            case FollowType.MoveTowards:
                m_followType = new WayFollowMoveTowards();
                break;
            case FollowType.Lerp:
                m_followType = new WayFollowLerp();
                break;
            case FollowType.SimpleRigid:
                m_followType = new WayFollowSimpleRigid();
                break;
            case FollowType.SimpleNavMesh:
                m_followType = new WayFollowSimpleNavMesh();
                break;
        }

        m_followType.Init(gameObject);
    }
}
