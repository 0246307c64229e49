/*
 * Holds the dollar and timer label references and an injected view model; init and Update have
 * empty bodies.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using steal.game;

namespace steal.hud
{
    public class HUDView : EventView
    {
        public dfLabel dollarLabel;
        public dfLabel timerLabel;

        [Inject]
        private HUDViewModel _hudViewModel { get; set; }

        public void init()
        {

        }

        void Update()
        {
        }
    }
}
