/*
 * Logs Photon player numbers while waiting for them to be assigned, on an object kept across scene
 * loads. Start polls this view owner's number, and each room join starts a second poll for the
 * local player's number; both stop once the number is no longer negative.
 */
using System.Collections;
using Photon.Pun;
using Photon.Pun.UtilityScripts;
using Photon.Realtime;
using UnityEngine;

public class GetPlayerID : Photon.Pun.MonoBehaviourPunCallbacks, IPunObservable
{
    private void Start()
    {
        DontDestroyOnLoad(gameObject);
        StartCoroutine(WaitForPhotonID());
       
    }
    public override void OnJoinedRoom()
    {
        Debug.Log("OnJoinedRoom " + PhotonNetwork.LocalPlayer.NickName + " " + PhotonNetwork.LocalPlayer.GetPlayerNumber());
        StartCoroutine(WaitForID());
    }
    IEnumerator WaitForID()
    {
        Debug.Log("ACTOR ID " + PhotonNetwork.LocalPlayer.ActorNumber);
        // The actor number is logged before and during the wait, for comparison with the player
        // number.
        while (PhotonNetwork.LocalPlayer.GetPlayerNumber() < 0)
        {
            yield return new WaitForEndOfFrame();
            Debug.Log("ACTOR ID " + PhotonNetwork.LocalPlayer.ActorNumber);
            Debug.Log("GetPlayer ID " + PhotonNetwork.LocalPlayer.NickName + " " + PhotonNetwork.LocalPlayer.GetPlayerNumber());
        }       
    }
   
    IEnumerator WaitForPhotonID()
    {
        // Logs once per frame until the owner's number is assigned.
        while (photonView.Owner.GetPlayerNumber() < 0)
        {
            Debug.Log("photon ID " + photonView.Owner.GetPlayerNumber());
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Sends and reads nothing.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {

    }
}
