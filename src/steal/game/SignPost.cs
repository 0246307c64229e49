/*
 * Turns its collider into a trigger. When an object tagged Player enters, it dispatches a tutorial
 * popup event on the level dispatcher, carrying its caption, its text and its hide-controls flag.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using UnityEngine.UI;

namespace steal.game
{
    public class SignPost : EventView
    {
        [Inject]
        public LevelController levelCtrl { get; set; }

        public string captionText = "Tutorial";
        [Multiline]
        public string text = "Hello World!";
        public bool hideControls = true;
        public bool showOnce = true;

        private TutorialPopupEvtData _popupData;

        private bool _done = false;

        private void Awake()
        {
            if (collider == null)
            {
                Debug.LogError(gameObject.name + " SignPost is missing a collider!");
                return;
            }
            collider.isTrigger = true;
        }

        private void Start()
        {
            base.Start();
            // The popup data is built once here, so changes to the text fields after Start are not
            // sent.
            _popupData = new TutorialPopupEvtData(captionText, text, hideControls);
        }

        private void OnTriggerEnter(Collider o)
        {
            if (!_done && o.CompareTag("Player"))
            {
                // With showOnce, the first Player entry sets _done and later entries are ignored.
                // Without it, every entry dispatches.
                if (showOnce)
                {
                    _done = true;
                }

                levelCtrl.levelDispatcher.Dispatch(GameEvents.TutorialPopup, _popupData);
            }
        }
    }
}
