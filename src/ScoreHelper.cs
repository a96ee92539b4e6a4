using Photon.Pun;
using Photon.Pun.UtilityScripts;
using UnityEngine;

/// <summary>
/// Sample Score management by Player. Syncs the local Player's score via its CustomProperties whenever Score changes.
/// </summary>
public class ScoreHelper : MonoBehaviour
{
    public int Score;

    private int _currentScore;  // to check if we can skip re-assigning SetScore()

    // Use this for initialization
    void Start()
    {
     }

    // Update is called once per frame
    void Update()
    {
        // Skipped while LocalPlayer is null; the change is sent once it exists.
        if (PhotonNetwork.LocalPlayer != null &&  Score != _currentScore)
        {
            // Recorded first so each change is sent only once.
            this._currentScore = Score;
            PhotonNetwork.LocalPlayer.SetScore(Score); // this will sync the score via server for the local player
        }
    }
}
