/*
 * Aggregates RPC traffic by method name. While TrackData is set, each reported call has a leading
 * "RPC:" stripped from its name and gets or creates the RPCData under that key. The call's byte
 * count is then added both to that entry's totals and to its per-view entry. Entries stay in the
 * static rpcCalls dictionary until ClearData empties it.
 */
#region

using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

#endregion
namespace Photon.Pun
{
    public class RPCData
    {
        public int TotalBytesSent;
        public int TotalCalls;
        /// <summary>
        /// Maps a PhotonView ID to the summed bytes of calls made through that view, not to a call
        /// count; it must be set before AppendData runs, as ReportRPCCall does for new entries.
        /// </summary>
        public Dictionary<int, int> PhotonViewCalls;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendData(PhotonView view, int bytes)
        {
            var id = view.ViewID;
            TotalCalls++;
            TotalBytesSent += bytes;
            if (PhotonViewCalls.ContainsKey(id))
            {
                PhotonViewCalls[id] += bytes;
            }
            else
            {
                PhotonViewCalls.Add(id, bytes);
            }
       

        }
    }

    public static class PhotonRPCDataTracker
    {
        public static bool TrackData;

        public static Dictionary<string, RPCData> rpcCalls = new Dictionary<string, RPCData>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReportRPCCall(string rpcName, PhotonView pView, int byteCount)
        {
            if (!TrackData)
            {
                return;
            }
            if (pView == null || rpcName == null)
            {
                return;
            }

            var removeString = "RPC:";
            // The prefix match is ordinal, so "RPC:Jump" and "Jump" both land under "Jump", while
            // "rpc:Jump" is kept whole.
            var key = rpcName.StartsWith(removeString, System.StringComparison.Ordinal) ? rpcName.Remove(0, removeString.Length) : rpcName;
            if (rpcCalls.TryGetValue(key, out RPCData entry))
            {
                entry.AppendData(pView, byteCount);
            }
            else
            {
                var data = new RPCData();
                data.PhotonViewCalls = new Dictionary<int, int>();
                data.AppendData(pView, byteCount);
                rpcCalls.Add(key, data);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearData()
        {
            if(rpcCalls != null)
            {
                rpcCalls.Clear();
            }
        }

    }
}
