// Stand-in for Photon PUN and its client library, written from what this project calls; not
// Photon's code. No server and no network: the host (example, tests) sets the local player, the
// view IDs and owners, and hands on the callbacks as PUN would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Photon.Realtime;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object> { }

    public interface IProtocol
    {
        byte[] Serialize(object obj);
    }

    // A type-coded binary encoding of its own: a code byte, then the value, with 16-bit lengths
    // and counts for strings and lists. It is not Photon's wire format.
    public class Protocol16 : IProtocol
    {
        public byte[] Serialize(object obj)
        {
            var stream = new MemoryStream();
            Write(new BinaryWriter(stream), obj);
            return stream.ToArray();
        }

        static void Write(BinaryWriter writer, object value)
        {
            switch (value)
            {
                case null: writer.Write((byte)0); break;
                case bool b: writer.Write((byte)1); writer.Write(b); break;
                case byte b: writer.Write((byte)2); writer.Write(b); break;
                case short s: writer.Write((byte)3); writer.Write(s); break;
                case int i: writer.Write((byte)4); writer.Write(i); break;
                case long l: writer.Write((byte)5); writer.Write(l); break;
                case float f: writer.Write((byte)6); writer.Write(f); break;
                case double d: writer.Write((byte)7); writer.Write(d); break;
                case string s:
                    var text = Encoding.UTF8.GetBytes(s);
                    writer.Write((byte)8); writer.Write(checked((ushort)text.Length)); writer.Write(text);
                    break;
                case byte[] bytes:
                    writer.Write((byte)9); writer.Write(checked((ushort)bytes.Length)); writer.Write(bytes);
                    break;
                case IList list:
                    writer.Write((byte)10); writer.Write(checked((ushort)list.Count));
                    foreach (var item in list) Write(writer, item);
                    break;
                default: throw new NotSupportedException("Protocol16 can't serialize " + value.GetType());
            }
        }
    }
}

namespace Photon.Realtime
{
    public class Player
    {
        public string NickName;
        public int ActorNumber;
        public ExitGames.Client.Photon.Hashtable CustomProperties = new ExitGames.Client.Photon.Hashtable();
    }
}

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();

        // Null until the host sets it, as before connecting.
        public static Player LocalPlayer { get; set; }

        // Seconds from a clock that runs from start-up.
        public static double Time => clock.Elapsed.TotalSeconds;
    }

    public class PhotonView : MonoBehaviour
    {
        public int ViewID;
        public Player Owner;
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnJoinedRoom() { }
        public virtual void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged) { }
    }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public class PhotonStream { }
    public struct PhotonMessageInfo { }
}

namespace Photon.Pun.UtilityScripts
{
    public static class PlayerPropertyExtensions
    {
        public const string PlayerNumberKey = "playerNumber";
        public const string ScoreKey = "score";

        // -1 while no number is assigned.
        public static int GetPlayerNumber(this Player player) =>
            player.CustomProperties.TryGetValue(PlayerNumberKey, out object number) ? (int)number : -1;

        public static void SetScore(this Player player, int newScore) => player.CustomProperties[ScoreKey] = newScore;
    }
}
