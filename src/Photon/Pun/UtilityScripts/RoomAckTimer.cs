/*
 * Runs a 10-second acknowledgement countdown for the room on each client, driven by room
 * properties. A start-time property resets the countdown and records its network start time.
 * Update reports the remaining time every frame and raises OnTimeOut once at zero. A stop through
 * the "isRoomAckTimerOn" or "isGameOn" properties instead raises OnTimerStopped, so listeners can
 * tell a timeout from an explicit stop.
 */
using UnityEngine;
using ExitGames.Client.Photon;


namespace Photon.Pun.UtilityScripts
{
    public class RoomAckTimer : MonoBehaviourPunCallbacks
    {
        public const string CountdownStartTime = "StartRoomAckTimer";      // the name of our start time for the event

        [Header("Countdown time in seconds")]
        private float Countdown = 10f;

        // this is mostly for convenience: you can consider those values as "in seconds"
        private readonly float countdownValue = 10f;
        /// <summary>
        /// Raised on each explicit stop from room properties, even if the timer was not running.
        /// </summary>
        public static System.Action OnTimerStopped = null;

        private bool isTimerRunning = false;
        private float startTime;
        public static System.Action<float, float> OnUpdateAckTimer = null;

        public delegate void TimeOut();
        public static event TimeOut OnTimeOut;
        public void Awake()
        {

        }

        public void Update()
        {
            if (!isTimerRunning)
            {
                return;
            }

            // Example: with a start of 500.0 and a network time of 503.0, remain is 10 - 3 = 7
            // seconds.
            float elapsed = (float)PhotonNetwork.Time - this.startTime;
            float remain = this.Countdown - elapsed;
            if (remain > 0)
            {
                // update you local representation here
                OnUpdateAckTimer.Invoke(remain, this.Countdown);
            }
            else
            {
                // Clearing the flag first makes OnTimeOut fire once per start rather than on every
                // later frame.
                this.isTimerRunning = false;
                if (OnTimeOut != null)
                {
                    OnTimeOut.Invoke();
                }
            }
        }

        public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
            object startTimeFromProps;
            if (propertiesThatChanged.TryGetValue(CountdownStartTime, out startTimeFromProps))
            {
                this.isTimerRunning = true;
                // Each new start restores the full 10 seconds.
                this.Countdown = this.countdownValue;
                this.startTime = float.Parse(startTimeFromProps.ToString());
            }

            // if there is a prop "isRoomAckTimerOn" and it's false, we stop this timer
            object isTimerOn;
            // This runs after the start check, so a start and a stop in the same update leave the
            // timer stopped.
            if (propertiesThatChanged.TryGetValue("isRoomAckTimerOn", out isTimerOn))
            {
                if (int.Parse(isTimerOn.ToString()) == 0)
                {
                    this.isTimerRunning = false;
                    OnTimerStopped.Invoke();
                }
            }

            object isGameOn;
            if (propertiesThatChanged.TryGetValue("isGameOn", out isGameOn))
            {
                // Only 0 stops the timer; other values change nothing.
                if (int.Parse(isGameOn.ToString()) == 0)
                {
                    this.isTimerRunning = false;
                    OnTimerStopped.Invoke();
                }
            }
        }
    }
}
