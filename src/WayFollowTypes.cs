using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// How YWayPointFollow moves its object towards the current way point.
/// </summary>
public abstract class AbsWayFollowType
{
    protected GameObject m_gameObject;
    protected Transform m_transform;

    public virtual void Init(GameObject gameObject)
    {
        m_gameObject = gameObject;
        m_transform = gameObject.transform;
    }

    public abstract void UpdateFunction(Vector3 target, float speed);

    public virtual void Dispose()
    {
    }
}

/// <summary>
/// Moves at speed units a second in a straight line.
/// </summary>
public class WayFollowMoveTowards : AbsWayFollowType
{
    public override void UpdateFunction(Vector3 target, float speed)
    {
        m_transform.position = Vector3.MoveTowards(m_transform.position, target, speed * Time.deltaTime);
    }
}

/// <summary>
/// Closes speed times the frame time of the remaining distance each frame, slowing near the point.
/// </summary>
public class WayFollowLerp : AbsWayFollowType
{
    public override void UpdateFunction(Vector3 target, float speed)
    {
        m_transform.position = Vector3.Lerp(m_transform.position, target, speed * Time.deltaTime);
    }
}

/// <summary>
/// Moves the object's Rigidbody, adding one when there is none.
/// </summary>
public class WayFollowSimpleRigid : AbsWayFollowType
{
    private Rigidbody m_rigidbody;

    public override void Init(GameObject gameObject)
    {
        base.Init(gameObject);
        m_rigidbody = gameObject.GetComponent<Rigidbody>() ?? gameObject.AddComponent<Rigidbody>();
    }

    public override void UpdateFunction(Vector3 target, float speed)
    {
        m_rigidbody.MovePosition(Vector3.MoveTowards(m_rigidbody.position, target, speed * Time.deltaTime));
    }
}

/// <summary>
/// Gives the way point to the object's NavMeshAgent, adding one when there is none.
/// </summary>
public class WayFollowSimpleNavMesh : AbsWayFollowType
{
    private NavMeshAgent m_agent;

    public override void Init(GameObject gameObject)
    {
        base.Init(gameObject);
        m_agent = gameObject.GetComponent<NavMeshAgent>() ?? gameObject.AddComponent<NavMeshAgent>();
    }

    public override void UpdateFunction(Vector3 target, float speed)
    {
        m_agent.speed = speed;
        m_agent.SetDestination(target);
    }

    public override void Dispose()
    {
        m_agent.enabled = false;
    }
}
