/*
 * Keeps byte counts for one view ID, split across the GameObjects that have carried it. Each
 * report goes through VerifyView, which finds or creates the PhotonViewInstanceData for the view's
 * GameObject, makes it ActiveObject, and adds the RPC or stream bytes to it. The All properties
 * sum over every recorded object, and the Active ones read only the current object. All of these
 * are left out of JSON, which keeps just Objects and ViewID.
 */
#region

using System;
using System.Linq;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

#endregion

[Serializable]
public class PhotonViewData
{

    [JsonIgnore]
    public int BytesSentRPCAll
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            if(Objects == null || Objects.Count < 1)
            {
                return 0;
            }
            return Objects.Sum(n => n.RPCBytesSent);
        }
    }

    [JsonIgnore]
    public int BytesSentSerializationAll
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            if(Objects == null || Objects.Count < 1)
            {
                return 0;
            }
            return Objects.Sum(n => n.StreamBytesSent);
        }
    }

    [JsonIgnore]
    public int BytesSentSumAll
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return BytesSentRPCAll + BytesSentSerializationAll;
        }
    }

    [JsonIgnore]
    public PhotonViewInstanceData ActiveObject;
    public List<PhotonViewInstanceData> Objects;
    public int ViewID;


    [JsonIgnore]
    public int BytesSentRPCActive
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return ActiveObject == null ? 0 : ActiveObject.RPCBytesSent;
        }
    }

    [JsonIgnore]
    public int BytesSentSerializationActive
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return ActiveObject == null ? 0 : ActiveObject.StreamBytesSent;
        }
    }

    [JsonIgnore]
    public int BytesSentSumActive
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return ActiveObject == null ? 0 : ActiveObject.StreamBytesSent + ActiveObject.RPCBytesSent;
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddRPCBytes(PhotonView view, int bytes)
    {
        var o = VerifyView(view);
        if(o == null)
        {
            return;
        }

        o.RPCBytesSent += bytes;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddSerializationBytes(PhotonView view, int bytes)
    {
        var o = VerifyView(view);
        if (o == null)
        {
            return;
        }
        o.StreamBytesSent += bytes;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private PhotonViewInstanceData VerifyView(PhotonView view)
    {
        if(view == null)
        {
            return null;
        }
        var go = view.gameObject;
        // The lookup is skipped while reports keep coming from the same live GameObject. A
        // destroyed object compares equal to null under Unity's equality, so its entry stops being
        // reused as active and the list is searched again.
        if(ActiveObject == null || ActiveObject.Object == null || ActiveObject.Object != go)
        {
            var oldIndex = Objects.FindIndex(n => n.Object == go);
            if (oldIndex != -1)
            {
                ActiveObject = Objects[oldIndex];
            }
            else
            {
                var o = new PhotonViewInstanceData();
                o.Object = go;
                o.Name = o.Object.name;
                Objects.Add(o);
                ActiveObject = o;
            }
            // Reorders the list by total bytes, highest first, counting entries whose GameObject
            // is destroyed as 0; for example, totals A=100, B=300 and destroyed C=500 give B, A,
            // C. It runs only when the active object changes, so the order reflects totals at the
            // last switch.
            Objects = Objects.OrderByDescending(n => n.Object == null ? 0 : n.StreamBytesSent + n.RPCBytesSent).ToList();
        }

        return ActiveObject;
    }
}

[Serializable]
public class PhotonViewInstanceData
{
    [JsonIgnore]
    public GameObject Object;
    public string Name;

    public int StreamBytesSent;
    public int RPCBytesSent;
}
