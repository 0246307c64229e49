/*
 * A ScriptableObject asset that holds a character type string and an array of named sets, each
 * giving the clip to play for idle, running, jumping up, falling, landing and shooting.
 */
using System;
using UnityEngine;

namespace steal.character
{
    /// <summary>
    /// Animation clip names of a character, one set per carried weapon.
    /// </summary>
    public class CharacterAnimSet : ScriptableObject
    {
        public const string TYPE_HUMAN = "human";
        public const string TYPE_ROBOT = "robot";

        [Serializable]
        public class AnimSet
        {
            public string name;
            public string idle;
            public string run;
            public string jumpUp;
            public string falling;
            public string jumpLand;
            public string shoot;
        }

        /// <summary>
        /// Human unless set otherwise; the guard's robot asset sets TYPE_ROBOT.
        /// </summary>
        public string characterType = TYPE_HUMAN;
        public AnimSet[] setData;
    }
}
