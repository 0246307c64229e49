using System;
using UnityEngine;

namespace steal.character.model
{
    /// <summary>
    /// Level data of an NPC: the waypoints its navigator patrols.
    /// </summary>
    public class NPCModel : MonoBehaviour
    {
        [Serializable]
        public class WaypointList
        {
            public Transform[] waypoints = new Transform[0];
        }

        public WaypointList waypointList = new WaypointList();
    }
}
