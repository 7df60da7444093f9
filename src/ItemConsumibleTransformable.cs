/*
 * Makes a grabbable consumable that heals the player who toggles it and then swaps its full model
 * for an empty one. On the master client or in single player, Update waits for the item to be
 * toggled on. A player at full health gets a reject effect, and the item is untoggled and bounced
 * away. Anyone else is healed; the item is removed from StatsManager, and UsedRPC turns it into
 * the empty, spent version. Both effects reach all clients by RPC in multiplayer and are called
 * directly otherwise; the used flag set in UsedRPC stops further healing.
 */
using System;
using Photon.Pun;
using UnityEngine;

namespace Dream_Team_Mod
{
    public class ItemConsumibleTransformable : MonoBehaviour
    {
        [Header("Modelos 3D (Asignar en Unity)")]
        [Tooltip("El objeto 3D del paquete de galletas LLENO")]
        public GameObject modeloLleno;
        
        [Tooltip("El objeto 3D del paquete de galletas VACÍO")]
        public GameObject modeloVacio;

        [Header("Ajustes de Curación")]
        [Tooltip("Cantidad de vida que restaurarán las galletas")]
        public int healAmount = 15;

        [Header("Sonidos de las Galletas")]
        [Tooltip("Sonido que sonará al comer (ej. masticar/crujido)")]
        public Sound soundUse;
        
        [Tooltip("Sonido que sonará si se rechaza el consumo")]
        public Sound soundReject;

        [Space]
        public ParticleSystem[] particles = new ParticleSystem[0];
        public ParticleSystem[] rejectParticles = new ParticleSystem[0];

        private ItemToggle itemToggle;
        private ItemEquippable itemEquippable;
        private ItemAttributes itemAttributes;
        private PhotonView photonView;

        private PhysGrabObject physGrabObject;
        private NotValuableObject notValuableObject;

        /// <summary>
        /// Set only in UsedRPC; once it is true, Update never heals or rejects again.
        /// </summary>
        private bool used;

        private void Start()
        {
            // Components are looked up once; Update returns early while itemToggle, physGrabObject
            // or itemAttributes is missing.
            this.itemToggle = base.GetComponent<ItemToggle>();
            this.itemEquippable = base.GetComponent<ItemEquippable>();
            this.itemAttributes = base.GetComponent<ItemAttributes>();
            this.photonView = base.GetComponent<PhotonView>();
            
            this.physGrabObject = base.GetComponent<PhysGrabObject>();
            this.notValuableObject = base.GetComponent<NotValuableObject>();

            if (this.notValuableObject != null)
            {
                // hasHealth starts false here and UsedRPC sets it true, so only the spent item has
                // it on.
                this.notValuableObject.hasHealth = false;
            }

            // Configuración visual inicial: Mostrar lleno, ocultar vacío
            if (modeloLleno != null) modeloLleno.SetActive(true);
            if (modeloVacio != null) modeloVacio.SetActive(false);
        }

        private void Update()
        {
            // Nothing happens while in the shop.
            if (SemiFunc.RunIsShop() || RunManager.instance.levelIsShop) return;

            if (this.itemToggle == null || this.physGrabObject == null || this.itemAttributes == null) return;

            // Proceeds only on the master or in single player, while toggled on and before use;
            // other clients only receive the RPCs.
            if (!(SemiFunc.IsMasterClientOrSingleplayer() && this.itemToggle.toggleState) || used)
            {
                return;
            }

            // The target is whoever toggled the item, found by Photon ID; if none is found, the
            // frame is skipped and the check repeats next frame.
            PlayerAvatar player = SemiFunc.PlayerAvatarGetFromPhotonID(this.itemToggle.playerTogglePhotonID);
            if (!player) return;

            // At or above max health the item is refused: 100 of 100 rejects, while 99 of 100
            // heals by healAmount.
            if (player.playerHealth.health >= player.playerHealth.maxHealth)
            {
                if (SemiFunc.IsMultiplayer() && this.photonView != null)
                {
                    this.photonView.RPC("RejectRPC", RpcTarget.All, Array.Empty<object>());
                }
                else
                {
                    this.RejectRPC(default);
                }

                // Untoggling here stops Update from rejecting again on every following frame; the
                // upward impulse of 2 and a small torque toss the item away.
                this.itemToggle.ToggleItem(false, -1);
                this.physGrabObject.rb.AddForce(Vector3.up * 2f, ForceMode.Impulse);
                this.physGrabObject.rb.AddTorque(-this.physGrabObject.transform.right * 0.05f, ForceMode.Impulse);
            }
            else
            {
                player.playerHealth.HealOther(this.healAmount, true);
                // Removal from StatsManager happens only on the master or in single player, before
                // the visual change is broadcast.
                StatsManager.instance.ItemRemove(this.itemAttributes.instanceName);

                if (SemiFunc.IsMultiplayer() && this.photonView != null)
                {
                    this.photonView.RPC("UsedRPC", RpcTarget.All, Array.Empty<object>());
                }
                else
                {
                    this.UsedRPC(default);
                }

                // Blocks further toggling of the spent item.
                this.itemToggle.ToggleDisable(true);
            }
        }

        [PunRPC]
        private void UsedRPC(PhotonMessageInfo _info = default(PhotonMessageInfo))
        {
            if (!SemiFunc.MasterOnlyRPC(_info)) return;

            if (this.notValuableObject != null)
            {
                this.notValuableObject.hasHealth = true;
            }

            GameDirector.instance.CameraImpact.ShakeDistance(5f, 1f, 6f, base.transform.position, 0.2f);

            if (this.itemAttributes != null)
            {
                this.itemAttributes.DisableUI(true);
            }

            if (this.itemEquippable != null)
            {
                // Removing ItemEquippable drops equip support from the spent item.
                Destroy(this.itemEquippable);
            }

            // TRANSFORMACIÓN VISUAL: Apagar lleno, encender vacío
            if (modeloLleno != null) modeloLleno.SetActive(false);
            if (modeloVacio != null) modeloVacio.SetActive(true);

            foreach (ParticleSystem ps in this.particles)
            {
                if (ps != null)
                {
                    ps.Play();
                }
            }

            if (this.soundUse != null)
            {
                this.soundUse.Play(base.transform.position, 1f, 1f, 1f, 1f);
            }

            // Set on every client that runs this RPC, the master included, which is what stops a
            // second heal in Update.
            this.used = true;
        }

        [PunRPC]
        private void RejectRPC(PhotonMessageInfo _info = default(PhotonMessageInfo))
        {
            if (!SemiFunc.MasterOnlyRPC(_info)) return;
            if (this.itemToggle == null || this.photonView == null) return;

            PlayerAvatar player = SemiFunc.PlayerAvatarGetFromPhotonID(this.itemToggle.playerTogglePhotonID);
            // Only the client controlling the toggling player releases its grab. In multiplayer it
            // asks all clients through ReleaseObjectRPC with false, 1 and this item's view ID.
            if (player != null && player.isLocal)
            {
                if (SemiFunc.IsMultiplayer())
                {
                    player.physGrabber.photonView.RPC("ReleaseObjectRPC", RpcTarget.All, new object[]
                    {
                        false,
                        1f,
                        this.photonView.ViewID
                    });
                }
                else
                {
                    player.physGrabber.ReleaseObject(this.photonView.ViewID, 1f);
                }
            }

            foreach (ParticleSystem ps in this.rejectParticles)
            {
                if (ps != null)
                {
                    ps.Play();
                }
            }

            GameDirector.instance.CameraImpact.ShakeDistance(5f, 1f, 6f, base.transform.position, 0.2f);

            if (this.soundReject != null)
            {
                this.soundReject.Play(base.transform.position, 1f, 1f, 1f, 1f);
            }
        }

        public void OnDestroy()
        {
            // A still-playing system is unparented so it survives this object's destruction, and
            // the Destroy stop action makes Unity remove it once it stops.
            foreach (ParticleSystem ps in this.particles)
            {
                if (ps && ps.isPlaying)
                {
                    ps.transform.SetParent(null);
                    ParticleSystem.MainModule main = ps.main;
                    main.stopAction = ParticleSystemStopAction.Destroy;
                }
            }

            // The reject effects get the same treatment.
            foreach (ParticleSystem ps in this.rejectParticles)
            {
                if (ps && ps.isPlaying)
                {
                    ps.transform.SetParent(null);
                    ParticleSystem.MainModule main = ps.main;
                    main.stopAction = ParticleSystemStopAction.Destroy;
                }
            }
        }
    }
}
