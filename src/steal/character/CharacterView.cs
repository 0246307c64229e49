/*
 * Holds a character's visual and audio parts: the Animation, its named anim sets, the weapon
 * meshes, the health bar and a SoundPlayer for jumps. init must run before the other methods
 * because it finds these children and sets up every listed clip present on the Animation. It also
 * limits the shooting and throwing clips to the Spine1 bone and its descendants.
 */
using UnityEngine;
using steal.character;
using strange.extensions.mediation.impl;
using steal.audio;

namespace steal.character
{
    public class CharacterView : EventView
    {
        public string spine1BoneName = "Spine1";
        public Animation anim;
        public CharacterAnimSet animSet;
        public GameObject deathFx;
        public string OnDeathSoundID;
        public string OnJumpSoundID;
        WeaponMeshView[] _weaponMeshList;
        AudioSource _audioSrc;
        HealthbarView _healthbarView;
        SoundPlayer _soundPlayer;

        [Inject]
        public SoundManager soundMgr { get; set; }

        internal void init()
        {
            _healthbarView = GetComponentInChildren<HealthbarView>();
            _audioSrc = GetComponent<AudioSource>();
            _soundPlayer = gameObject.AddComponent<SoundPlayer>();
            _soundPlayer.playOnStart = false;
            // The check uses the AudioSource found before the SoundPlayer was added. Without one,
            // the SoundPlayer gets no soundID.
            if (_audioSrc != null && !string.IsNullOrEmpty(OnJumpSoundID))
            {
                _soundPlayer.soundID = OnJumpSoundID;
            }
            // The true argument includes inactive children, so meshes that EnableWeaponMeshByName
            // has deactivated are still found.
            _weaponMeshList = GetComponentsInChildren<WeaponMeshView>(true);
            anim.cullingType = AnimationCullingType.BasedOnClipBounds;
            anim.animatePhysics = false;

            // InitAnim skips clip names the Animation lacks, so this one list covers both humans
            // and robots.
            InitAnim("runCarryBazooka", WrapMode.Loop, 0, 1f);
            InitAnim("run", WrapMode.Loop, 0, 1f);
            InitAnim("idleBreathing", WrapMode.Loop, 0, 1f);
            InitAnim("jumpUp", WrapMode.ClampForever, 0, 1);
            InitAnim("falling", WrapMode.ClampForever, 0, 1);
            InitAnim("jumpLand", WrapMode.Once, 0, 0.8f);
            InitAnim("idleBreathingCarryBazooka", WrapMode.Loop, 0, 1f);
            // Layer 3 sits above the base layer 0 used by the other clips.
            InitAnim("shootBazooka", WrapMode.Once, 3, 1f);
            InitAnim("throw", WrapMode.Once, 3, 0.5f);

            InitAnim("missile_robot_idle", WrapMode.Loop, 0, 1f);
            InitAnim("Jumping", WrapMode.ClampForever, 0, 1);
            InitAnim("Falling", WrapMode.ClampForever, 0, 1);
            InitAnim("Taking_shot", WrapMode.Once, 0, 1); 
           

            var spine1Bone = FindChildTransform(spine1BoneName, transform);
            if (spine1Bone != null)
            {
                AddMixingTransform("shootBazooka", spine1Bone, true);
                AddMixingTransform("throw", spine1Bone, true);
            }
            Debug.Log(gameObject.name + " CharacterView initialised");
        }


        /// <summary>
        /// Searches depth first, including tr itself, and returns the first match, or null if none
        /// is found.
        /// </summary>
        private Transform FindChildTransform(string name, Transform tr)
        {
            if (tr.gameObject.name == name)
                return tr;
            for (var i = 0; i < tr.childCount; i++)
            {
                var result = FindChildTransform(name, tr.GetChild(i));
                if (result != null) return result;
            } 
            return null;
        }

        private void InitAnim(string animName, WrapMode wrapMode, int layer, float speed)
        {
            if (anim.GetClip(animName) != null)
            {
                anim[animName].wrapMode = wrapMode;
                anim[animName].layer = layer;
                anim[animName].blendMode = AnimationBlendMode.Blend;
                anim[animName].speed = speed;
            }
        }

        private void AddMixingTransform(string animName, Transform bone, bool recursive)
        {
            if (anim.GetClip(animName) != null)
            {
                anim[animName].AddMixingTransform(bone, recursive);
            }
        }

        public void EnableWeaponMeshByName(string name)
        {
            for (var i = 0; i < _weaponMeshList.Length; i++)
            {
                // Every mesh whose nameTag differs is deactivated, so a name that matches no tag
                // hides them all.
                var isEnabled = _weaponMeshList[i].nameTag == name;
                _weaponMeshList[i].gameObject.SetActive(isEnabled);
            }
        }

        public string GetAnimationSetNameByWeapon(string weaponMeshName)
        {
            for(var i=0; i < _weaponMeshList.Length; i++)
            {
                if (_weaponMeshList[i].nameTag == weaponMeshName)
                {
                    return _weaponMeshList[i].targetAnimationSet;
                }
            }


            return "grenade";     
        }

        public void SpawnDeathFx()
        {
            if (!string.IsNullOrEmpty(OnDeathSoundID))
            {
                // The death sound is spawned at this world position through the manager.
                soundMgr.SpawnSound(OnDeathSoundID, transform.position); 
            }

            if (deathFx != null)
            {
                Instantiate(deathFx, transform.position, Quaternion.identity);
            }
        }

        public void PlayJumpSound()
        {
            if (!string.IsNullOrEmpty(OnJumpSoundID))
            {
                // Plays whatever clip the SoundPlayer set up in its Start.
                _soundPlayer.Play();
            }
        }

        public void SetHealthbarValue(float v)
        {
            if (_healthbarView != null)
            {
                _healthbarView.SetValue(v);
            }
        }
    }
}
