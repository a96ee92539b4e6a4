/*
 * Drives the game scripts through Engine.Frame with hand-built GameObjects, held keys and player
 * properties, then checks the boat's velocity, the console lines and the local player's custom
 * properties. Dispose clears the static LocalPlayer, so no test inherits another's player.
 */
using System;
using System.IO;
using System.Linq;
using Photon.Pun;
using Photon.Pun.UtilityScripts;
using Photon.Realtime;
using UnityEngine;
using Xunit;

public class GameScriptsTests : IDisposable
{
    readonly Player local = new Player { NickName = "Ann", ActorNumber = 7 };

    public void Dispose() => PhotonNetwork.LocalPlayer = null;

    /// <summary>
    /// Logged swaps Console.Out for a StringWriter only while run executes and restores it in
    /// finally, even if run throws; an empty prefix keeps every non-empty line.
    /// </summary>
    static string[] Logged(string prefix, Action run)
    {
        var before = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { run(); }
        finally { Console.SetOut(before); }
        return output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Where(line => line.StartsWith(prefix)).ToArray();
    }

    [Fact]
    public void BoatSpeedsUpWhileAIsHeld()
    {
        var boat = new GameObject("Boat");
        var body = boat.AddComponent<Rigidbody>();
        boat.AddComponent<BateauManager>();
        // Input.KeysHeld is static, so the finally clears it even when an assertion fails, or
        // later tests would see A held.
        Input.KeysHeld.Add(KeyCode.A);
        try
        {
            Engine.Frame(boat);
            var first = body.velocity.z;
            Engine.Frame(boat);
            Assert.True(first > 0 && body.velocity.z > first);
        }
        finally { Input.KeysHeld.Clear(); }
        var released = body.velocity.z;
        Engine.Frame(boat);
        Assert.Equal(released, body.velocity.z);
    }

    [Fact]
    public void GetPlayerIDWaitsForTheOwnersNumber()
    {
        var player = new GameObject("Player");
        player.AddComponent<PhotonView>().Owner = local;
        player.AddComponent<GetPlayerID>();
        // This first frame runs Start; the assertion below covers only the second frame's output.
        Engine.Frame(player);

        // Once the owner has a number, the per-frame "photon ID" line must stop.
        Assert.Equal(new[] { "photon ID -1" }, Logged("photon ID", () => Engine.Frame(player)));
        local.CustomProperties[PlayerPropertyExtensions.PlayerNumberKey] = 2;
        Assert.Empty(Logged("photon ID", () => Engine.Frame(player)));
    }

    [Fact]
    public void GetPlayerIDLogsTheLocalPlayerAfterJoiningUntilItHasANumber()
    {
        PhotonNetwork.LocalPlayer = local;
        var player = new GameObject("Player");
        // The owner has number 1, yet the expected lines show the local player's name, actor
        // number and -1, so the script reads the local player, not the view's owner.
        player.AddComponent<PhotonView>().Owner = new Player { CustomProperties = { { PlayerPropertyExtensions.PlayerNumberKey, 1 } } };
        var id = player.AddComponent<GetPlayerID>();

        Assert.Equal(new[] { "OnJoinedRoom Ann -1", "ACTOR ID 7" }, Logged("", id.OnJoinedRoom));
        Assert.Equal(new[] { "ACTOR ID 7", "GetPlayer ID Ann -1" }, Logged("", () => Engine.Frame(player)));
        local.CustomProperties[PlayerPropertyExtensions.PlayerNumberKey] = 0;
        Assert.Equal(new[] { "ACTOR ID 7", "GetPlayer ID Ann 0" }, Logged("", () => Engine.Frame(player)));
        Assert.Empty(Logged("", () => Engine.Frame(player)));
    }

    [Fact]
    public void ScoreHelperSendsTheScoreOnceThePlayerExists()
    {
        var scores = new GameObject("Scores");
        var helper = scores.AddComponent<ScoreHelper>();
        helper.Score = 5;
        // LocalPlayer is still null here; the score must reach the player on the first frame after
        // it is set.
        Engine.Frame(scores);

        PhotonNetwork.LocalPlayer = local;
        Engine.Frame(scores);
        Assert.Equal(5, local.CustomProperties[PlayerPropertyExtensions.ScoreKey]);
        helper.Score = 8;
        Engine.Frame(scores);
        Assert.Equal(8, local.CustomProperties[PlayerPropertyExtensions.ScoreKey]);
    }
}
