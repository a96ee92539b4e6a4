using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

public class GameObjectData
{
    public string Identifier;
    public int BytesRPC;
    public int BytesSerialization;
}

public class GameObjectDataSegment
{
    public double Timestamp;

    public int BytesRPC;
    public int BytesSerialization;

    public List<GameObjectData> DataObjects;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private GameObjectData GetDataObject(string identifier)
    {
        foreach(var d in DataObjects)
        {
            if(d.Identifier == identifier)
            {
                return d;
            }
        }
        var o = new GameObjectData();
        o.Identifier = identifier;
        DataObjects.Add(o);
        return o;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddRPCData(string identifier, int bytes)
    {
        if (identifier == null)
        {
            return;
        }

        var o = GetDataObject(identifier);
        o.BytesRPC += bytes;
        BytesRPC += bytes;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddSerializationData(string identifier, int bytes)
    {
        if (identifier == null)
        {
            return;
        }
        var o = GetDataObject(identifier);
        o.BytesSerialization += bytes;
        BytesSerialization += bytes;
    }

}
public static class GameObjectTypeDataTracker
{ 
    private static GameObjectDataSegment currentSegment;
    public static List<GameObjectDataSegment> storedSegments = new List<GameObjectDataSegment>();

    public static bool TrackData;


    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void StartTracking(double timestamp)
    {
        storedSegments.Clear();

        currentSegment = null;

        TrackData = true;
        Tick(timestamp);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Tick(double timestamp)
    {
        if(currentSegment != null)
        {
            storedSegments.Add(currentSegment);
        }
        currentSegment = new GameObjectDataSegment();
        currentSegment.Timestamp = timestamp;
        currentSegment.DataObjects = new List<GameObjectData>();
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void EndTracking()
    {
        TrackData = false;
        
        currentSegment = null;
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ReportSerialization(PhotonView view, int bytes)
    {
        if (currentSegment == null || !TrackData || view == null)
        {
            return;
        }

        currentSegment.AddSerializationData(view.name, bytes);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ReportRPC(PhotonView view, int bytes)
    {
        if(currentSegment == null || !TrackData || view == null)
        {
            return;
        }

        currentSegment.AddRPCData(view.name, bytes);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void WriteToFile(string path)
    {
#if UNITY_EDITOR
        var segments = new List<GameObjectDataSegment>(storedSegments);
        if(currentSegment != null)
        {
            segments.Add(currentSegment);
        }

       
        var data = JsonConvert.SerializeObject(segments, Formatting.Indented);
        System.IO.File.WriteAllText(path, data);
#endif
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ClearData()
    {
        if(storedSegments != null)
        {
            storedSegments.Clear();
        }
    }
}
