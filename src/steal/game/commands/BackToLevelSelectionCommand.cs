/*
 * Loads the level-select scene. It uses the default name unless a LevelPackController in the scene
 * supplies a non-empty levelSelectScene, which then takes its place.
 */
using UnityEngine;
using strange.extensions.command.impl;
using strange.extensions.context.api;

namespace steal.game.commands
{
    public class BackToLevelSelectionCommand : EventCommand
    {
        [Inject(ContextKeys.CONTEXT)]
        public IContext context { get; set; }

        [Inject(ContextKeys.CONTEXT_VIEW)]
        public GameObject contextView { get; set; }

        public override void Execute()
        {
            Debug.Log("BackToLevelSelectionCommand executed");
            string levelSelectScene = "levelSelect_1";
            // With no controller found, or with an empty name, the default scene loads.
            LevelPackController pack = GameObject.FindObjectOfType<LevelPackController>();
            if (pack != null && !string.IsNullOrEmpty(pack.levelSelectScene))
            {
                levelSelectScene = pack.levelSelectScene;
            }

            Application.LoadLevel(levelSelectScene);
        }
    }
}
