/*
 * Integer event IDs sent to the animation state machine. The values 1 to 7 are distinct, and
 * PlayAnimAction treats -1 as no event.
 */
using UnityEngine;
using steal.fsm;

namespace steal.character
{
	public class CharacterEvents {
		public static int OnMoveLeft = 1;
		public static int OnMoveRight = 2;
		public static int OnStand = 3;
		public static int OnJump = 4;
        public static int OnFalling = 5;
        public static int OnLanding = 6;
        public static int OnShoot = 7;
	}
}
