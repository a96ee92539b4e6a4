/*
 * Routes PhotonView traffic reports into one PhotonViewData per view ID, which GetDataEntry
 * creates on the first report. RPC reports pass in a given byte count, while serialization reports
 * measure the payload themselves. Nothing is recorded unless TrackData is set.
 */
#region

using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;
using UnityEngine;
using System.Runtime.CompilerServices;

#endregion

public static class PhotonViewDataTracker
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Reset()
    {
        ViewData = new Dictionary<int, PhotonViewData>();
    }

    /// <summary>
    /// Starts null, so Reset must run before any report arrives while TrackData is on, or the
    /// lookup in GetDataEntry fails. ClearData keeps this dictionary and only empties it.
    /// </summary>
    public static Dictionary<int, PhotonViewData> ViewData;

    public static bool TrackData;
    static IProtocol protocol = new Protocol16();

    [MethodImpl(MethodImplOptions.NoInlining)]
        public static PhotonViewData GetDataEntry(int id)
    {
        if(ViewData.TryGetValue(id, out PhotonViewData data))
        {
            return data;
        }
        var entry = new PhotonViewData();
        entry.Objects = new List<PhotonViewInstanceData>();
        entry.ViewID = id;
        ViewData.Add(id, entry);
        return entry;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ReportSerialization(PhotonView pView, List<object> data)
    {
        if (!TrackData)
        {
            return;
        }
        if (pView == null || data == null)
        {
            return;
        }


        var o = GetDataEntry(pView.ViewID);
        // The size is the length of the Protocol16 encoding of the data list, computed again on
        // every report.
        o.AddSerializationBytes(pView, protocol.Serialize(data).Length);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ReportRPC(PhotonView pView, int byteCount)
    {
        if (!TrackData)
        {
            return;
        }
        if (pView == null)
        {
            return;
        }

       
        var o = GetDataEntry(pView.ViewID);
       o.AddRPCBytes(pView, byteCount);
       
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ClearData()
    {
        if (ViewData != null)
        {
            ViewData.Clear();
        }
    }

}
