/*
 * Gives other objects the injected level controller's player position; isReady tells whether
 * injection has happened yet.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using steal.game;

namespace steal.levelmechanics {
	public class RotateTowardsProxy : EventView {
		
		[Inject]
		public LevelController levelCtrl { get; set;}
		
		void Start () {
			base.Start();
		}
		
		public bool isReady {get{return levelCtrl != null;}}
		
		public Vector3 playerPosition {get{return GetPlayerPosition();}}
		
		private Vector3 GetPlayerPosition() {
			return levelCtrl.playerPosition;
		}
	} // End of RotateTowardsProxy
} // End of namespace steal.levelmechanics
