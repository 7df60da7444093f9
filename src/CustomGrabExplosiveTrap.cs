/*
 * Turns an object into a one-shot explosive. TriggerTrap, called from the host or in single
 * player, runs the trap logic on each client, which marks the trap as triggered, plays a random
 * sound from the pool and starts a timed sequence. After an optional delay the sequence spawns a
 * charging effect and waits out the cast. It then spawns the explosion effect, applies area force
 * through ParticleScriptExplosion or a physics fallback, stops the sound and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

namespace Dream_Team_Mod
{
    public class CustomGrabExplosiveTrap : Trap
    {
        [Header("Explosion Setup")]
        [Tooltip("Prefab del efecto de carga (dura 16s).")]
        public GameObject castVfxPrefab;

        [Tooltip("Prefab de la explosión final (dura 3s).")]
        public GameObject explosionVfxPrefab;

        [Tooltip("Punto exacto donde aparecerán los VFX y el origen del daño.")]
        public Transform explosionCenter;

        [Tooltip("Tiempo de espera desde que el jugador toca el área hasta iniciar la carga.")]
        public float delayBeforeCast = 1.0f;

        [Tooltip("Duración exacta de la animación de carga antes de explotar.")]
        public float castDuration = 16.0f;

        [Tooltip("Tiempo en segundos que vivirá el VFX de la explosión final.")]
        public float explosionVfxLifetime = 5.0f;

        [Header("Damage Setup")]
        [Tooltip("Radio del área de daño de la explosión en metros.")]
        public float explosionRadius = 5.0f;

        [Tooltip("Fuerza del empuje físico a los objetos cercanos.")]
        public float explosionForce = 300f;

        // References
        private PhysGrabObject physgrabobject;
        private ParticleScriptExplosion particleScriptExplosion;

        //sound
        private AudioSource playingAudioSource = null;
        [Header("Audio Pool Setup")]
        public List<Sound> triggerSoundPool = new List<Sound>();

        public override void Start()
        {
            base.Start();
            physgrabobject = GetComponent<PhysGrabObject>();
            particleScriptExplosion = GetComponent<ParticleScriptExplosion>();

            if (explosionCenter == null)
            {
                // Without a set point, effects and damage center on the object itself.
                explosionCenter = transform;
            }
        }

        public void TriggerTrap()
        {
            // gameMode 0 is handled as single player and runs locally; otherwise only the master
            // sends the RPC, and calls on any other client do nothing.
            if (GameManager.instance.gameMode == 0) // Single Player
            {
                TriggerTrapLogic();
            }
            else if (PhotonNetwork.IsMasterClient)
            {
                photonView.RPC("TriggerTrapRPC", RpcTarget.All);
            }
        }

        [PunRPC]
        private void TriggerTrapRPC(PhotonMessageInfo _info = default)
        {
            if (SemiFunc.MasterOnlyRPC(_info))
            {
                TriggerTrapLogic();
            }
        }

        private void TriggerTrapLogic()
        {
            // Stops a second call or RPC from restarting the sequence; this class never resets
            // trapTriggered, since the object is destroyed at the end.
            if (trapTriggered) return;

            trapTriggered = true;
            trapActive = true;


            PlayRandomSound();
            StartCoroutine(TrapSequence());
        }



        private void PlayRandomSound()
        {
            if (triggerSoundPool != null && triggerSoundPool.Count > 0 && physgrabobject != null)
            {
                int randomIndex = Random.Range(0, triggerSoundPool.Count);
                Sound selectedSound = triggerSoundPool[randomIndex];

                if (selectedSound != null)
                {
                    // Play the chosen sound and retain a reference to its AudioSource
                    this.playingAudioSource = selectedSound.Play(physgrabobject.centerPoint);
                }
            }
        }


        private IEnumerator TrapSequence()
        {
            // Wait for the initial activation delay if specified
            if (delayBeforeCast > 0f)
            {
                yield return new WaitForSeconds(delayBeforeCast);
            }

            // Captured once after the delay, so the cast effect, explosion effect and damage all
            // use this point even if the object moves during the cast.
            Vector3 spawnPosition = explosionCenter != null ? explosionCenter.position : transform.position;

            // Instantiate the casting animation which lasts 16 seconds
            GameObject spawnedCast = null;
            if (castVfxPrefab != null)
            {
                spawnedCast = Instantiate(castVfxPrefab, spawnPosition, Quaternion.identity);
                // Lives one second past the cast, e.g. 16 + 1 = 17 s, so the charging effect
                // overlaps the explosion instead of vanishing just before it.
                Destroy(spawnedCast, castDuration + 1.0f);
            }

            // Enter the charging state for the designated animation duration
            yield return new WaitForSeconds(castDuration);

            // Spawn the explosion VFX animation which lasts 3 seconds
            if (explosionVfxPrefab != null)
            {
                // With the defaults the explosion appears 1 + 16 = 17 s after the trigger, and its
                // effect is removed 5 s later, independent of this object's destruction.
                GameObject spawnedExplosion = Instantiate(explosionVfxPrefab, spawnPosition, Quaternion.identity);
                Destroy(spawnedExplosion, explosionVfxLifetime);
            }

            // Perform instantaneous area damage to the player and nearby physics objects
            ApplyExplosionDamage(spawnPosition);

            // Self-destruct and clean up resources allocation
            Detonate();
        }

        private void ApplyExplosionDamage(Vector3 position)
        {
            // Use the ParticleScriptExplosion component to spawn the damage if available
            if (particleScriptExplosion != null)
            {
                // The force is truncated to an int, e.g. 300.9 becomes 300; the remaining
                // arguments are fixed here.
                particleScriptExplosion.Spawn(
                    position,
                    explosionRadius,
                    (int)explosionForce,
                    300,   
                    1.0f,  
                    false, 
                    false, 
                    1.0f   
                );
            }
            else
            {
                // Used when ParticleScriptExplosion is absent: each rigidbody attached to a
                // collider in the sphere is pushed, once per overlapping collider, with force
                // falling off toward explosionRadius.
                Collider[] hitColliders = Physics.OverlapSphere(position, explosionRadius);
                foreach (var collider in hitColliders)
                {
                    Rigidbody rb = collider.attachedRigidbody;
                    if (rb != null)
                    {
                        rb.AddExplosionForce(explosionForce, position, explosionRadius);
                    }
                }
            }
        }

        private void Detonate()
        {
            trapActive = false;

            // Check if there is a sound currently playing and stop it abruptly
            if (playingAudioSource != null)
            {
                playingAudioSource.Stop();
            }

            if (physgrabobject != null)
            {
                physgrabobject.dead = true;
            }

            // Destroying the object also ends its coroutines; the effect objects are not parented
            // to it, so their own timed Destroy still runs.
            Destroy(gameObject);
        }

        // Visual helper to preview the detection and damage radius inside the Unity editor scene view
        private void OnDrawGizmosSelected()
        {
            // Uses the same center fallback as TrapSequence, so the preview matches the damage
            // sphere.
            Vector3 debugCenter = explosionCenter != null ? explosionCenter.position : transform.position;

            Gizmos.color = new Color(1f, 0f, 0f, 0.25f);
            Gizmos.DrawSphere(debugCenter, explosionRadius);
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(debugCenter, explosionRadius);
        }
    }
}
