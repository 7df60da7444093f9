/*
 * Plays grab feedback when the item is picked up. The host or single-player instance detects each
 * new grab, applies a cooldown, picks a random clip index and alerts enemies, then the effect runs
 * on every client through an RPC. The effect plays the sound, fires the animator trigger and shows
 * a timed screen image, optionally only to the local grabber. The image runs in a coroutine whose
 * handle and spawned UI are kept in fields, so a quick re-grab can replace the display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

namespace Dream_Team_Mod
{
    public class CustomGrabAction : Trap
    {
        [Header("General Grab Settings")]
        [Tooltip("Tiempo mínimo de espera entre activaciones para evitar spam.")]
        public float coolDown = 1.5f;

        [Tooltip("¿Atrae a los enemigos cercanos al activar el ítem?")]
        public bool alertEnemies = true;

        public float enemyAlertRadius = 15.0f;

        [Header("1. Audio Setup")]
        public bool enableAudio = true;
        public Sound grabSound;

        [Tooltip("Opcional: Si agregas varios clips, elegirá uno al azar como el MonkeyBox. Si está vacía, usará los sonidos por defecto del componente Sound.")]
        public List<AudioClip> randomAudioClips = new List<AudioClip>();

        [Header("2. Animation Setup")]
        public bool enableAnimation = false;
        public Animator? modelAnimator;
        public string animationTriggerName = "Play";

        [Header("3. Screen Image / UI Setup")]
        public bool enableScreenImage = false;

        [Tooltip("Si tienes un Canvas/UI ya dentro del prefab o escena, arrástralo aquí.")]
        public GameObject existingScreenImageObject;

        [Tooltip("Opcional: Prefab de un Canvas con la imagen (se instanciará en pantalla y se destruirá solo).")]
        public GameObject screenImagePrefab;

        [Tooltip("Tiempo en segundos que la imagen permanecerá visible en pantalla.")]
        public float imageDuration = 2.0f;

        [Tooltip("Si está marcado, la imagen solo la verá el jugador que agarró el objeto.")]
        public bool showImageOnlyToGrabber = true;

        // Internal variables
        private bool previousGrabState = false;
        private float lastTriggerTime = -9999f;
        private Coroutine imageRoutine;
        private GameObject spawnedUI;

        public override void Start()
        {
            base.Start();

            // Starting at -coolDown makes Time.time - lastTriggerTime exceed coolDown on the very
            // first grab, e.g. 0.2 - (-1.5) = 1.7 > 1.5.
            lastTriggerTime = -coolDown;

            // Auto-assign animator on the prefab model if toggled but missing in inspector
            if (enableAnimation && modelAnimator == null)
            {
                modelAnimator = GetComponentInChildren<Animator>();
            }

            // Ensure the UI is hidden at start if it exists in scene
            if (existingScreenImageObject != null)
            {
                existingScreenImageObject.SetActive(false);
            }
        }

        public override void Update()
        {
            // Only the host or a single-player game detects grabs, so the clip choice, enemy alert
            // and RPC happen once rather than on every client.
            if (SemiFunc.IsMasterClientOrSingleplayer())
            {
                if (physGrabObject.grabbed != previousGrabState)
                {
                    // The state is stored before the cooldown test, so a grab rejected by the
                    // cooldown is dropped, not replayed later; only the false-to-true edge goes
                    // further.
                    previousGrabState = physGrabObject.grabbed;

                    if (physGrabObject.grabbed)
                    {
                        // Check cooldown to prevent audio / UI spam
                        if (Time.time - lastTriggerTime > coolDown)
                        {
                            int selectedClipIndex = -1;

                            if (randomAudioClips != null && randomAudioClips.Count > 0)
                            {
                                // The index is chosen here and sent with the RPC so every client
                                // plays the same clip; -1 means the Sound component's own clips
                                // are kept.
                                selectedClipIndex = Random.Range(0, randomAudioClips.Count);
                            }

                            TriggerGrabEffect(selectedClipIndex);
                            lastTriggerTime = Time.time;
                        }
                    }
                }
            }
        }

        private void TriggerGrabEffect(int clipIndex)
        {
            if (alertEnemies && EnemyDirector.instance != null)
            {
                // Runs only on the side that Update allows, the host or single player, so enemies
                // are alerted once per trigger.
                EnemyDirector.instance.SetInvestigate(transform.position, enemyAlertRadius, false);
            }


            if (SemiFunc.IsMultiplayer())
            {
                // RpcTarget.All includes the sender, so the host runs the effect through the same
                // path as the other clients.
                photonView.RPC(nameof(TriggerGrabEffectRPC), RpcTarget.All, clipIndex);
            }
            else
            {
                TriggerGrabEffectRPC(clipIndex);
            }
        }

        [PunRPC]
        private void TriggerGrabEffectRPC(int clipIndex, PhotonMessageInfo _info = default)
        {
            // Leaves unless SemiFunc.MasterOnlyRPC accepts the message info; the direct
            // single-player call arrives with a default PhotonMessageInfo.
            if (!SemiFunc.MasterOnlyRPC(_info)) return;

            // Run audio
            if (enableAudio && grabSound != null)
            {
                // if the user added multiple clips
                if (clipIndex >= 0 && randomAudioClips != null && clipIndex < randomAudioClips.Count)
                {
                    AudioClip selectedClip = randomAudioClips[clipIndex];
                    // Replaces the Sound's clip array with just the chosen clip, so the following
                    // Play can only use it; the change stays until the next selection.
                    grabSound.Sounds = new AudioClip[] { selectedClip };
                }

                grabSound.Play(physGrabObject.centerPoint);
            }

            // Run animation
            if (enableAnimation && modelAnimator != null)
            {
                modelAnimator.ResetTrigger(animationTriggerName);
                modelAnimator.SetTrigger(animationTriggerName);
            }

            // Run UI / Screen Image
            if (enableScreenImage)
            {
                // Check if we should show it only to the local player grabbing it
                if (showImageOnlyToGrabber)
                {
                    if (!IsLocalPlayerGrabbing())
                    {
                        // Leaves the whole RPC, which is why the UI block comes after audio and
                        // animation: players who are not grabbing still get those.
                        return;
                    }
                }

                // Cancel existing image routine if grabbed again quickly, and remove the image it
                // spawned, since the stopped routine never reaches its cleanup.
                if (imageRoutine != null)
                {
                    StopCoroutine(imageRoutine);
                    if (spawnedUI != null) Destroy(spawnedUI);
                }

                // The handle is stored so the next trigger can stop this routine; the routine
                // clears it itself when it finishes.
                imageRoutine = StartCoroutine(ShowScreenImageRoutine());
            }
        }

        // REPO specific check to find if local player is the one holding the item
        private bool IsLocalPlayerGrabbing()
        {
            if (physGrabObject == null || physGrabObject.playerGrabbing == null) return false;

            foreach (var grabber in physGrabObject.playerGrabbing)
            {
                // True as soon as any grabber in the list is the local player, so with several
                // holders each local holder sees the image.
                if (grabber != null && grabber.isLocal)
                {
                    return true;
                }
            }

            return false;
        }

        private IEnumerator ShowScreenImageRoutine()
        {
            spawnedUI = null;

            // If using a prefab (creates and destroys it)
            if (screenImagePrefab != null)
            {
                // The prefab takes precedence: when it is set, this routine neither shows nor
                // hides existingScreenImageObject.
                spawnedUI = Instantiate(screenImagePrefab);
            }
            // If using an existing object in scene (toggles it)
            else if (existingScreenImageObject != null)
            {
                existingScreenImageObject.SetActive(true);
            }

            // Wait for the duration
            yield return new WaitForSeconds(imageDuration);

            // Cleanup
            if (spawnedUI != null)
            {
                Destroy(spawnedUI);
            }
            else if (existingScreenImageObject != null)
            {
                existingScreenImageObject.SetActive(false);
            }

            // Cleared after cleanup so a later trigger finds no routine to stop and no finished
            // display to destroy.
            imageRoutine = null;
        }
    }
}
