/*
 * Tests the three traffic trackers, whose data is static. Dispose ends tracking, turns both flags
 * off, clears every tracker and deletes the temp file, so each test starts empty. Ship (view 5)
 * and Crate (view 6) are instance fields, so every test gets new views, and Written writes the
 * segments to JSON and reads them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using Photon.Pun;
using UnityEngine;
using Xunit;

public class PunTests : IDisposable
{
    static PhotonView View(string name, int viewID)
    {
        var view = new GameObject(name).AddComponent<PhotonView>();
        view.ViewID = viewID;
        return view;
    }

    readonly PhotonView ship = View("Ship", 5), crate = View("Crate", 6);
    readonly string path = Path.GetTempFileName();

    public void Dispose()
    {
        File.Delete(path);
        GameObjectTypeDataTracker.EndTracking();
        GameObjectTypeDataTracker.ClearData();
        PhotonRPCDataTracker.TrackData = false;
        PhotonRPCDataTracker.ClearData();
        PhotonViewDataTracker.TrackData = false;
        PhotonViewDataTracker.Reset();
    }

    List<GameObjectDataSegment> Written()
    {
        GameObjectTypeDataTracker.WriteToFile(path);
        return JsonConvert.DeserializeObject<List<GameObjectDataSegment>>(File.ReadAllText(path));
    }

    [Fact]
    public void GameObjectTypeDataTrackerWritesItsSegments()
    {
        // StartTracking(0) opens a segment stamped 0, and Tick(1) closes it and opens one stamped
        // 1, so reports land in whichever segment is open.
        GameObjectTypeDataTracker.StartTracking(0);
        GameObjectTypeDataTracker.ReportRPC(ship, 10);
        GameObjectTypeDataTracker.ReportSerialization(ship, 4);
        GameObjectTypeDataTracker.ReportRPC(crate, 3);
        // A null view is ignored: the first segment's RPC total is 10 + 3 = 13, not 112.
        GameObjectTypeDataTracker.ReportRPC(null, 99);
        GameObjectTypeDataTracker.Tick(1);
        GameObjectTypeDataTracker.ReportSerialization(crate, 6);

        var segments = Written();
        Assert.Equal(new[] { 0.0, 1.0 }, segments.Select(s => s.Timestamp));
        Assert.Equal(new[] { ("Ship", 10, 4), ("Crate", 3, 0) }, segments[0].DataObjects.Select(d => (d.Identifier, d.BytesRPC, d.BytesSerialization)));
        Assert.Equal(new[] { ("Crate", 0, 6) }, segments[1].DataObjects.Select(d => (d.Identifier, d.BytesRPC, d.BytesSerialization)));
        Assert.Equal(new[] { (13, 4), (0, 6) }, segments.Select(s => (s.BytesRPC, s.BytesSerialization)));
        // Tick adds a segment even with nothing reported, so three timestamps are written.
        GameObjectTypeDataTracker.Tick(2);
        Assert.Equal(new[] { 0.0, 1.0, 2.0 }, Written().Select(s => s.Timestamp));

        // Reports after EndTracking are dropped, and StartTracking discards the old segments,
        // leaving one empty segment.
        GameObjectTypeDataTracker.EndTracking();
        GameObjectTypeDataTracker.ReportRPC(ship, 50);
        GameObjectTypeDataTracker.StartTracking(2);
        Assert.Empty(Assert.Single(Written()).DataObjects);
    }

    [Fact]
    public void PhotonRPCDataTrackerSumsEachRPCName()
    {
        // Dropped, because TrackData is still false.
        PhotonRPCDataTracker.ReportRPCCall("Fire", ship, 1);
        Assert.Empty(PhotonRPCDataTracker.rpcCalls);

        PhotonRPCDataTracker.TrackData = true;
        // The "RPC:" prefix is matched case-sensitively: "rpc:Fire" keeps its own key, while a
        // null name or view is skipped. This gives Fire 2 calls and 10 + 4 = 14 bytes, split by
        // view ID as 5→10 and 6→4.
        PhotonRPCDataTracker.ReportRPCCall("RPC:Fire", ship, 10);
        PhotonRPCDataTracker.ReportRPCCall("Fire", crate, 4);
        PhotonRPCDataTracker.ReportRPCCall("rpc:Fire", ship, 1);
        PhotonRPCDataTracker.ReportRPCCall(null, ship, 1);
        PhotonRPCDataTracker.ReportRPCCall("Fire", null, 1);

        Assert.Equal(new[] { "Fire", "rpc:Fire" }, PhotonRPCDataTracker.rpcCalls.Keys);
        var fire = PhotonRPCDataTracker.rpcCalls["Fire"];
        Assert.Equal((2, 14), (fire.TotalCalls, fire.TotalBytesSent));
        Assert.Equal(new Dictionary<int, int> { { 5, 10 }, { 6, 4 } }, fire.PhotonViewCalls);
        Assert.Equal(1, PhotonRPCDataTracker.rpcCalls["rpc:Fire"].TotalBytesSent);

        PhotonRPCDataTracker.ClearData();
        Assert.Empty(PhotonRPCDataTracker.rpcCalls);
    }

    [Fact]
    public void PhotonViewDataTrackerSumsEachViewAndObject()
    {
        // This view shares ID 5 with ship, so both objects fall under one ViewData entry.
        var again = View("Ship again", 5);
        var stream = new List<object> { 1, "ab" };
        // Serialization is counted as the Protocol16 length: list header 3, int 1+4 = 5, "ab"
        // 1+2+2 = 5, so 13 bytes.
        var streamBytes = new Protocol16().Serialize(stream).Length;
        PhotonViewDataTracker.Reset();
        PhotonViewDataTracker.ReportRPC(ship, 1);
        Assert.Empty(PhotonViewDataTracker.ViewData);

        PhotonViewDataTracker.TrackData = true;
        PhotonViewDataTracker.ReportRPC(ship, 5);
        PhotonViewDataTracker.ReportSerialization(ship, stream);
        PhotonViewDataTracker.ReportRPC(again, 100);
        PhotonViewDataTracker.ReportRPC(ship, 1);
        // A null stream adds nothing.
        PhotonViewDataTracker.ReportSerialization(ship, null);
        PhotonViewDataTracker.ReportRPC(null, 1);

        var data = Assert.Single(PhotonViewDataTracker.ViewData.Values);
        Assert.Equal(new[] { "Ship again", "Ship" }, data.Objects.Select(o => o.Name));
        // The Active totals count only Ship's own bytes, 5 + 1 = 6 for RPC, while All adds Ship
        // again's 100, giving 106 and a sum of 106 + 13 = 119.
        Assert.Equal((6, streamBytes), (data.BytesSentRPCActive, data.BytesSentSerializationActive));
        Assert.Equal((106, 106 + streamBytes), (data.BytesSentRPCAll, data.BytesSentSumAll));
    }
}
