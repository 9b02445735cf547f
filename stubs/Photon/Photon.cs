// Stand-in for Photon PUN (the network library and its game server, not rebuilt): one client
// whose RPCs reach the [RPC] methods of the view's own object, and a real PhotonStream queue.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Marks the methods an RPC may call.</summary>
    [AttributeUsage(AttributeTargets.Method)] public sealed class RPC : Attribute { }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }

public class PhotonPlayer
{
    public PhotonPlayer(bool isLocal, int actorID) { this.isLocal = isLocal; ID = actorID; }
    public int ID { get; private set; }
    public bool isLocal { get; private set; }
    public override string ToString() { return "#" + ID; }
}

public static class PhotonNetwork
{
    public static bool isMasterClient { get; set; } = true;
    public static PhotonPlayer player { get; set; } = new PhotonPlayer(true, 1);
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    PhotonPlayer m_owner;
    public PhotonPlayer owner { get { return m_owner ?? PhotonNetwork.player; } set { m_owner = value; } }
    public bool isMine { get { return owner == PhotonNetwork.player; } }

    /// <summary>Calls the [RPC] method of that name on every script of this view's object.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered) return;
        bool found = false;
        foreach (UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo m = mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == methodName && x.GetCustomAttributes(typeof(UnityEngine.RPC), true).Length > 0 && x.GetParameters().Length == parameters.Length);
            if (m == null) continue;
            found = true;
            m.Invoke(mb, parameters);
        }
        if (!found) UnityEngine.Debug.LogError("PhotonView with ID " + GetInstanceID() + " has no method \"" + methodName + "\" marked with the [RPC] attribute");
    }
}

/// <summary>A real queue: what is sent while writing is what is received while reading.</summary>
public class PhotonStream
{
    readonly Queue<object> m_data = new Queue<object>();
    public PhotonStream(bool write, object[] incomingData)
    {
        isWriting = write;
        if (incomingData != null) foreach (object o in incomingData) m_data.Enqueue(o);
    }
    public bool isWriting { get; private set; }
    public bool isReading { get { return !isWriting; } }
    public int Count { get { return m_data.Count; } }
    public void SendNext(object obj) { if (isWriting) m_data.Enqueue(obj); }
    public object ReceiveNext() { return isReading && m_data.Count > 0 ? m_data.Dequeue() : null; }
    public object[] ToArray() { return m_data.ToArray(); }
}

public struct PhotonMessageInfo
{
    public PhotonPlayer sender;
}
