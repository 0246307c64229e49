/*
 * Takes a snapshot of a hierarchy of trap objects at Start and rewinds it when the level
 * dispatcher reports a player restart or a level start. Which of the two events trigger a reset is
 * chosen by the flags as Start runs. The snapshot holds, for every object in the hierarchy
 * including this one, its world position and rotation, the instance IDs of its MonoBehaviours and
 * the paused state of each generated tween. A reset first rewinds and pauses the tweens and
 * deactivates and repositions the objects. It then strips components added since the snapshot and
 * replays tweens that were playing, and last reinitializes the state machines and reactivates each
 * object.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.dispatcher.eventdispatcher.api;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

namespace steal.game
{
    public class ResetTrap : EventView
    {
        public bool resetOnPlayerRestart = true;
        public bool resetOnLevelStarted = true;

        [Inject("LevelDispatcher")]
        public IEventDispatcher levelDispatcher { get; set; }

        /// <summary>
        /// One snapshot entry per object, kept in GetComponentsInChildren order.
        /// </summary>
        public class ObjectState
        {
            public GameObject gameObject;
            public Vector3 position;
            public Quaternion rotation;
            public List<ComponentState> componentStates = new List<ComponentState>();
            public List<HotweenerState> hotweenerStates = new List<HotweenerState>();
        }

        public class ComponentState
        {
            public int instanceId;
            public System.Type type;
        }

        public class HotweenerState
        {
            public int index;
            public string id;
            public int intId;
            public bool isPaused;
        }

        private List<ObjectState> _transforms = new List<ObjectState>();

        private void Awake()
        {
            // Keeping the tween components alive after setup leaves their generatedTweeners
            // available for the snapshot and for later resets.
            HOTweenComponent[] hotweens = this.GetComponentsInChildren<HOTweenComponent>(true);
            foreach (HOTweenComponent hotween in hotweens)
            {
                hotween.destroyAfterSetup = false;
            }
        }

        private void Start()
        {
            base.Start();
            // Whatever state the objects have at this point becomes the state that every reset
            // returns to.
            SaveTransforms();

            if (resetOnPlayerRestart)
            {
                levelDispatcher.AddListener(GameEvents.PlayerRestarted, OnRestartLevel);
            }

            if (resetOnLevelStarted)
            {
                levelDispatcher.AddListener(GameEvents.LevelStarted, OnRestartLevel);
            }
        }

        private void SaveTransforms()
        {
            // Passing true includes inactive descendants, and the result also holds this object's
            // own transform.
            Transform[] childTransforms = transform.GetComponentsInChildren<Transform>(true);
            foreach (Transform child in childTransforms)
            {
                var o = new ObjectState();
                o.gameObject = child.gameObject;
                o.position = child.position;
                o.rotation = child.rotation;

                _transforms.Add(o);

                SaveStateOfComponents(child.gameObject, o);
            }
        }

        private void OnRestartLevel()
        {
            ResetTransforms();
        }

        private void ResetTransforms()
        {
            foreach (var o in _transforms)
            {
                GameObject go = o.gameObject;
                HOTweenComponent hotweener = go.GetComponent<HOTweenComponent>();
                if (hotweener != null)
                {
                    foreach (Tweener tweener in hotweener.generatedTweeners)
                    {
                        // Restart followed by Pause rewinds each tween to its start and holds it
                        // there. ResetGameObject later plays again the ones that were running at
                        // snapshot time.
                        tweener.Restart();
                        tweener.Pause();
                    }
                }
                        

                // Every object is deactivated in this pass and stays inactive until the last pass.
                go.SetActive(false);
                go.transform.position = o.position;
                go.transform.rotation = o.rotation;
            }

            foreach (var o in _transforms)
            {
                ResetGameObject(o);
            }

            // Fsm's must be initialize AFTER components restored
            foreach (var o in _transforms)
            {
                GameObject go = o.gameObject;
                PlayMakerFSM fsm = go.GetComponent<PlayMakerFSM>();
                if (fsm != null)
                {
                    fsm.Fsm.Reinitialize();
                }

                go.SetActive(true);
            }

        }

        /// <summary>
        /// Records identity only: the instance ID and type of each MonoBehaviour, and the index,
        /// ids and paused flag of each generated tween, in list order.
        /// </summary>
        private void SaveStateOfComponents(GameObject go, ObjectState obj)
        {
            MonoBehaviour[] components = go.GetComponents<MonoBehaviour>();

            foreach (var component in components)
            {
                var state = new ComponentState();
                state.instanceId = component.GetInstanceID();
                state.type = component.GetType();
                obj.componentStates.Add(state);

            }

            HOTweenComponent hotweener = go.GetComponent<HOTweenComponent>();
            if (hotweener != null && hotweener.generatedTweeners != null)
            {
                for (int i = 0; i < hotweener.generatedTweeners.Count; ++i)
                {
                    var state = new HotweenerState();
                    state.index = i;
                    state.id = hotweener.generatedTweeners[i].id;
                    state.intId = hotweener.generatedTweeners[i].intId;
                    state.isPaused = hotweener.generatedTweeners[i].isPaused;
                    obj.hotweenerStates.Add(state);
                }
            }
        }

        private void ResetGameObject(ObjectState obj)
        {
            MonoBehaviour[] components = obj.gameObject.GetComponents<MonoBehaviour>();
            for (int i = 0; i < components.Length; ++i)
            {
                MonoBehaviour component = components[i];

                // Matching uses the instance ID alone. Any MonoBehaviour that is not in the
                // snapshot was added later and is destroyed.
                ComponentState state = obj.componentStates.Find(x => x.instanceId == component.GetInstanceID());
                if (state == null)
                {
                    // doesn't exist yet, destroy it
                    Destroy(component);
                }
            }

            HOTweenComponent hotweener = obj.gameObject.GetComponent<HOTweenComponent>();
            if (hotweener != null && obj.hotweenerStates.Count == 0)
            {
                Debug.LogError(obj.gameObject.name + " has hotween component but no hotweener states!");
            }

            // The saved index is the list position, so state i replays generatedTweeners[i]. That
            // list must hold at least as many tweeners as were saved.
            for (int i = 0; i < obj.hotweenerStates.Count; ++i)
            {
                if (!obj.hotweenerStates[i].isPaused)
                {
                    hotweener.generatedTweeners[i].Play();
                }
            }
        }
    }
}
