/*
 * Holds an ordered array of waypoint transforms and yields them as an endless path. In PingPong
 * mode the path bounces between the two ends; in ClosedWay mode it wraps from the last point back
 * to the first. YWayPointFollow walks the enumerator, and editor gizmos draw the points and their
 * links.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Melmera/Tools/Way Point Definer")]
public class YWayPointDefiner : MonoBehaviour
{
    #region variables
    public enum Type
    {
        PingPong,
        ClosedWay
    }

    [SerializeField] private Type m_type;
    [SerializeField] private Transform[] m_wayPoints = new Transform[0];
    #endregion

    #region properties
    public Type type
    {
        get { return m_type; }
        set { m_type = value; }
    }
    public Transform[] wayPoints
    {
        get { return m_wayPoints; }
        set { m_wayPoints = value; }
    }
    #endregion

    #region methods
    /// <summary>
    /// The enumerator never ends, but it yields nothing when there are fewer than two points; index
    /// is the starting point and must lie between 0 and Length - 1.
    /// </summary>
    public IEnumerator<Transform> GetPathEnumerator(int index = 0)
    {
        // Because iterator bodies run lazily, this check and the length read happen on the first
        // MoveNext, not when GetPathEnumerator is called.
        if (m_wayPoints == null || m_wayPoints.Length < 2)
        {
            yield break;
        }

        int len = m_wayPoints.Length;

        int dir = 1;

        while (true)
        {
            yield return m_wayPoints[index];

            switch (m_type)
            {
                // With 3 points starting at 0, the path yields 0, 1, 2, 1, 0, 1, and so on; the
                // direction flips at either end.
                case Type.PingPong:
                    if (index <= 0)
                        dir = 1;
                    else if (index >= len - 1)
                        dir = -1;
                    index += dir;
                    break;
                // With 3 points, the path yields 0, 1, 2, 0, 1, 2, and so on; dir stays 1.
                case Type.ClosedWay:
                    if (index >= len - 1)
                        index = 0;
                    else
                        index += dir;
                    break;
            }
        }
    }

    /// <summary>
    /// PingPong draws the two end points yellow and the inner points blue. ClosedWay draws every
    /// point blue and adds a closing line from last to first. All links are green and all spheres
    /// have radius 1.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (m_wayPoints == null || m_wayPoints.Length < 2)
            return;

        int len = m_wayPoints.Length;

        switch (m_type)
        {
            case Type.PingPong:
                for (int i = 0; i < len; i++)
                {
                    if (i == 0 || i == len - 1)
                        Gizmos.color = Color.yellow;
                    else
                        Gizmos.color = Color.blue;

                    Gizmos.DrawSphere(m_wayPoints[i].position, 1);

                    if (i > 0)
                    {
                        Gizmos.color = Color.green;
                        Gizmos.DrawLine(m_wayPoints[i - 1].position, m_wayPoints[i].position);
                    }
                }
                break;
            case Type.ClosedWay:
                for (int i = 0; i < len; i++)
                {
                    Gizmos.color = Color.blue;
                    Gizmos.DrawSphere(m_wayPoints[i].position, 1);

                    if (i > 0)
                    {
                        Gizmos.color = Color.green;
                        Gizmos.DrawLine(m_wayPoints[i - 1].position, m_wayPoints[i].position);

                        if (i == len - 1)
                        {
                            Gizmos.DrawLine(m_wayPoints[i].position, m_wayPoints[0].position);
                        }
                    }
                }
                break;
        }
    }
    #endregion
}
