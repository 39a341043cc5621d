/*
 * Value types carrying a world position with a score or a lives-lost count for spawned popups.
 */
using UnityEngine;

namespace MidaVel.PopupMediator {

    public struct SpawnScoreParameters
    {
        public Vector3 position;
        public int score;
    }

    public struct SpawnLivesLostParameters
    {
        public Vector3 position;
        public int livesLost;
    }
}
