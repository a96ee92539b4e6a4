/*
 * Tests both countdown timers through their static callbacks. The constructor points them at this
 * test's report list and counters, and Dispose detaches them, since the callbacks outlive each
 * instance. Parallel runs are disabled for the whole assembly because the timers' callbacks, the
 * trackers, Input and LocalPlayer are all shared statics.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Pun.UtilityScripts;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class UtilityScriptsTests : IDisposable
{
    readonly GameObject room = new GameObject("Room");
    readonly List<(float remain, float countdown)> reports = new List<(float, float)>();
    int timeOuts, stops;

    public UtilityScriptsTests()
    {
        // Both timers write into one list, which works because each test adds only one timer.
        PlayerTurnTimer.OnUpdatePlayerTimer = (remain, countdown) => reports.Add((remain, countdown));
        // OnTimeOut is an event and is removed with -= in Dispose; the other callbacks are plain
        // fields, reset to null.
        PlayerTurnTimer.OnTimeOut += CountTimeOut;
        RoomAckTimer.OnUpdateAckTimer = (remain, countdown) => reports.Add((remain, countdown));
        RoomAckTimer.OnTimeOut += CountTimeOut;
        RoomAckTimer.OnTimerStopped = () => stops++;
    }

    public void Dispose()
    {
        PlayerTurnTimer.OnUpdatePlayerTimer = null;
        PlayerTurnTimer.OnTimeOut -= CountTimeOut;
        RoomAckTimer.OnUpdateAckTimer = null;
        RoomAckTimer.OnTimeOut -= CountTimeOut;
        RoomAckTimer.OnTimerStopped = null;
    }

    void CountTimeOut() => timeOuts++;

    static Hashtable Props(string key, object value) => new Hashtable { { key, value } };

    [Fact]
    public void PlayerTurnTimerReportsTheTimeLeftThenTimesOutOnce() => ReportsTheTimeLeftThenTimesOutOnce<PlayerTurnTimer>(PlayerTurnTimer.CountdownStartTime, 120f);

    [Fact]
    public void RoomAckTimerReportsTheTimeLeftThenTimesOutOnce() => ReportsTheTimeLeftThenTimesOutOnce<RoomAckTimer>(RoomAckTimer.CountdownStartTime, 10f);

    /// <summary>
    /// With the start set to now, one frame must give exactly one report: the time left, between
    /// float.Epsilon and the countdown (120 s for turns, 10 s for acks), and the countdown itself.
    /// </summary>
    void ReportsTheTimeLeftThenTimesOutOnce<T>(string startKey, float countdown) where T : MonoBehaviourPunCallbacks, new()
    {
        var timer = room.AddComponent<T>();

        timer.OnRoomPropertiesUpdate(Props(startKey, PhotonNetwork.Time));
        Engine.Frame(room);
        var report = Assert.Single(reports);
        Assert.InRange(report.remain, float.Epsilon, countdown);
        Assert.Equal(countdown, report.countdown);

        reports.Clear();
        // A start countdown + 1 seconds ago, 121 s for the turn timer, is already over, so two
        // frames must give exactly one time-out and no reports.
        timer.OnRoomPropertiesUpdate(Props(startKey, PhotonNetwork.Time - countdown - 1));
        Engine.Frame(room);
        Engine.Frame(room);
        Assert.Equal(1, timeOuts);
        Assert.Empty(reports);
    }

    /// <summary>
    /// Only isTimerOn = 0, isPlayerMovingOnBoard = 1 and isGameOn = 0 stop the turn timer; the
    /// other values leave it running, seen as one report on the next frame.
    /// </summary>
    [Theory]
    [InlineData("isTimerOn", 0, false)]
    [InlineData("isPlayerMovingOnBoard", 1, false)]
    [InlineData("isGameOn", 0, false)]
    [InlineData("isTimerOn", 1, true)]
    [InlineData("isPlayerMovingOnBoard", 0, true)]
    public void PlayerTurnTimerStopsOnlyOnItsRoomProperties(string key, int value, bool keepsRunning)
    {
        var timer = room.AddComponent<PlayerTurnTimer>();
        timer.OnRoomPropertiesUpdate(Props(PlayerTurnTimer.CountdownStartTime, PhotonNetwork.Time));
        // This second update holds only the tested key, so the start time from the first update
        // stays in effect.
        timer.OnRoomPropertiesUpdate(Props(key, value));
        Engine.Frame(room);
        Assert.Equal(keepsRunning, reports.Count == 1);
    }

    [Theory]
    [InlineData("isRoomAckTimerOn")]
    [InlineData("isGameOn")]
    public void RoomAckTimerStopsAndSaysSo(string key)
    {
        var timer = room.AddComponent<RoomAckTimer>();
        timer.OnRoomPropertiesUpdate(Props(RoomAckTimer.CountdownStartTime, PhotonNetwork.Time));
        // Either key set to 0 stops the ack timer; it reports nothing and calls OnTimerStopped
        // exactly once.
        timer.OnRoomPropertiesUpdate(Props(key, 0));
        Engine.Frame(room);
        Assert.Empty(reports);
        Assert.Equal(1, stops);
    }
}
