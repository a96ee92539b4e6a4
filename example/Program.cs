// The start: plays the host's part for every script, as the Unity engine and PUN would, with the
// stand-ins of stubs/.
using System;
using System.Collections.Generic;
using System.IO;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Pun.UtilityScripts;
using Photon.Realtime;
using UnityEngine;

// Connecting sets the local player.
var local = new Player { NickName = "Captain", ActorNumber = 1 };
// Scripts read PhotonNetwork.LocalPlayer, which stays null until set, so it is set before any
// frame runs; the tests show ScoreHelper writes nothing while it is null.
PhotonNetwork.LocalPlayer = local;

// AddComponent sends Awake at once, while Start waits for the first Engine.Frame, so all three
// objects are fully built before the first frame.
var boat = new GameObject("Boat");
var body = boat.AddComponent<Rigidbody>();
boat.AddComponent<BateauManager>();

var player = new GameObject("Player");
var view = player.AddComponent<PhotonView>();
view.ViewID = 1001;
view.Owner = local;
var id = player.AddComponent<GetPlayerID>();
var score = player.AddComponent<ScoreHelper>();

var timers = new GameObject("Timers");
var turnTimer = timers.AddComponent<PlayerTurnTimer>();
var ackTimer = timers.AddComponent<RoomAckTimer>();
timers.AddComponent<OnEscapeQuit>();

PlayerTurnTimer.OnUpdatePlayerTimer = (remain, countdown) => Console.WriteLine($"turn timer: {remain:F2} of {countdown} s left");
PlayerTurnTimer.OnTimeOut += () => Console.WriteLine("turn timer: time out");
RoomAckTimer.OnUpdateAckTimer = (remain, countdown) => Console.WriteLine($"ack timer: {remain:F2} of {countdown} s left");
RoomAckTimer.OnTimeOut += () => Console.WriteLine("ack timer: time out");
RoomAckTimer.OnTimerStopped = () => Console.WriteLine("ack timer: stopped");

// Each call to Frames runs count frames over the three objects: Start for behaviours not yet
// started, then Update, then the coroutines waiting for the frame's end.
void Frames(int count)
{
    for (var i = 0; i < count; i++) Engine.Frame(boat, player, timers);
}

// PUN delivers room property changes to every callback script, so the same table goes to both
// timers, and each acts only on the keys it knows.
void RoomPropertiesChanged(Hashtable propertiesThatChanged)
{
    Console.WriteLine("room properties: " + string.Join(", ", propertiesThatChanged.Keys));
    turnTimer.OnRoomPropertiesUpdate(propertiesThatChanged);
    ackTimer.OnRoomPropertiesUpdate(propertiesThatChanged);
}

Console.WriteLine("-- the boat, A held, then released");
Input.KeysHeld.Add(KeyCode.A);
// The tests expect the velocity to rise on each frame with A held and stay unchanged once A is
// released, since nothing here slows the body.
for (var i = 0; i < 3; i++) { Frames(1); Console.WriteLine("boat velocity " + body.velocity); }
Input.KeysHeld.Remove(KeyCode.A);
for (var i = 0; i < 2; i++) { Frames(1); Console.WriteLine("boat velocity " + body.velocity); }

Console.WriteLine("-- the score");
foreach (var newScore in new[] { 10, 25 })
{
    // A new score reaches the local player's CustomProperties under ScoreKey only after a frame
    // has run, so the value is printed after Frames(1).
    score.Score = newScore;
    Frames(1);
    Console.WriteLine("local player's score " + local.CustomProperties[PlayerPropertyExtensions.ScoreKey]);
}

Console.WriteLine("-- joining the room, then the player's number");
// The local player has no number yet, so GetPlayerID logs -1 on each frame; after number 1 is set,
// the tests expect one more log with the number and then silence.
id.OnJoinedRoom();
Frames(2);
local.CustomProperties[PlayerPropertyExtensions.PlayerNumberKey] = 1;
Frames(2);

Console.WriteLine("-- the timers");
RoomPropertiesChanged(new Hashtable { { PlayerTurnTimer.CountdownStartTime, PhotonNetwork.Time }, { RoomAckTimer.CountdownStartTime, PhotonNetwork.Time } });
Frames(2);
// The tests show isPlayerMovingOnBoard = 1 stops the turn timer, and isRoomAckTimerOn = 0 stops
// the ack timer and calls OnTimerStopped.
RoomPropertiesChanged(new Hashtable { { "isPlayerMovingOnBoard", 1 }, { "isRoomAckTimerOn", 0 } });
Frames(1);
// 121 seconds ago is past both countdowns the tests use, 120 s for turns and 10 s for acks.
var longAgo = PhotonNetwork.Time - 121;
RoomPropertiesChanged(new Hashtable { { PlayerTurnTimer.CountdownStartTime, longAgo }, { RoomAckTimer.CountdownStartTime, longAgo } });
Frames(2);

Console.WriteLine("-- the trackers");
// Reports are dropped while TrackData is false, so the flags are set before reporting;
// StartTracking opens the first segment at the current time.
PhotonRPCDataTracker.TrackData = true;
PhotonViewDataTracker.Reset();
PhotonViewDataTracker.TrackData = true;
GameObjectTypeDataTracker.StartTracking(PhotonNetwork.Time);
// The tests show "RPC:Fire" is summed under "Fire", so rpcCalls ends with Fire at 2 calls and 48
// bytes, and Hail at 1 call and 40 bytes; view 1001 gets 88 RPC bytes.
foreach (var (rpcName, bytes) in new[] { ("RPC:Fire", 24), ("Fire", 24), ("Hail", 40) })
{
    PhotonRPCDataTracker.ReportRPCCall(rpcName, view, bytes);
    PhotonViewDataTracker.ReportRPC(view, bytes);
    GameObjectTypeDataTracker.ReportRPC(view, bytes);
}
var stream = new List<object> { 1.5f, 2.5f, "Captain" };
PhotonViewDataTracker.ReportSerialization(view, stream);
// This tracker takes a byte count, so the stream is encoded first: list header 3, each float 5,
// "Captain" 1+2+7 = 10, giving 23 bytes.
GameObjectTypeDataTracker.ReportSerialization(view, new Protocol16().Serialize(stream).Length);

foreach (var entry in PhotonRPCDataTracker.rpcCalls)
{
    Console.WriteLine($"RPC {entry.Key}: {entry.Value.TotalCalls} calls, {entry.Value.TotalBytesSent} bytes");
}
foreach (var entry in PhotonViewDataTracker.ViewData)
{
    Console.WriteLine($"view {entry.Key}: RPC {entry.Value.BytesSentRPCAll} bytes, serialization {entry.Value.BytesSentSerializationAll} bytes, {entry.Value.BytesSentSumAll} in all");
}
// The path is resolved against the working directory, and the segments are written there as a JSON
// list.
var path = Path.GetFullPath("traffic.json");
GameObjectTypeDataTracker.WriteToFile(path);
Console.WriteLine("segments written to " + path);
