// Stand-in for Feel's feedback player (MoreMountains.Feedbacks.MMF_Player). Effects are not rebuilt:
// playing only counts, so that a host can see that a feedback was played.
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    public class MMF_Player : MonoBehaviour
    {
        public int timesPlayed;
        public void PlayFeedbacks() => timesPlayed++;
    }
}
