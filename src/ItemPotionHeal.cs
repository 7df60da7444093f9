/*
 * Runs a healing potion item that is shared over the network. On the master client or in single
 * player, each frame checks whether the item is toggled on and not yet used, then looks up the
 * player who toggled it. A hurt player is healed, the item is removed from StatsManager and
 * UsedRPC is broadcast. A player at full health triggers RejectRPC, and the bottle is switched off
 * and pushed away. The RPCs play the effects on every client, and UsedRPC sets the used flag that
 * stops any further healing.
 */
using UnityEngine;
using Photon.Pun;

namespace Dream_Team_Mod;

public class ItemPotionHeal : MonoBehaviour
{
    [Header("Ajustes de Curación")]
    [Tooltip("Cantidad de vida que restaurará la poción")]
    public int healAmount = 25;
    
    [Header("Efectos Visuales de la Poción")]
    [Tooltip("El objeto 3D dentro de la botella que representa el líquido de la poción")]
    public GameObject objetoLiquido;
    
    [Space]
    public ParticleSystem[] particles = new ParticleSystem[0];
    public ParticleSystem[] rejectParticles = new ParticleSystem[0];
    
    [Header("Sonidos de la Poción")]
    public Sound soundUse;
    public Sound soundReject;
    
    private ItemToggle itemToggle;
    private ItemEquippable itemEquippable;
    private ItemAttributes itemAttributes;
    private PhotonView photonView;
    private PhysGrabObject physGrabObject;
    private NotValuableObject notValuableObject;
    private bool used;

    private void Start()
    {
        this.itemToggle = base.GetComponent<ItemToggle>();
        this.itemEquippable = base.GetComponent<ItemEquippable>();
        this.itemAttributes = base.GetComponent<ItemAttributes>();
        this.photonView = base.GetComponent<PhotonView>();
        this.physGrabObject = base.GetComponent<PhysGrabObject>();
        this.notValuableObject = base.GetComponent<NotValuableObject>();
        
        if (notValuableObject != null)
        {
            // hasHealth stays false while the potion is unused, and UsedRPC sets it back to true
            // once the potion is consumed.
            notValuableObject.hasHealth = false;
        }
        
        // Aseguramos que el objeto líquido de la botella esté visible
        if (objetoLiquido != null)
        {
            objetoLiquido.SetActive(true);
        }
    }

    private void Update()
    {
        // Potions do nothing in the shop, so the toggle state is ignored there.
        if (SemiFunc.RunIsShop() || RunManager.instance.levelIsShop) return;
        if (itemToggle == null || physGrabObject == null || itemAttributes == null) return;
        
        // Only the master or a single player decides the outcome, so a heal is applied once and
        // not by every client. The used flag blocks later frames after UsedRPC has run.
        if (SemiFunc.IsMasterClientOrSingleplayer() && itemToggle.toggleState && !this.used)
        {
            var avatar = SemiFunc.PlayerAvatarGetFromPhotonID(itemToggle.playerTogglePhotonID);
            if (!avatar) return;

            // The heal is given only when the player is hurt. For example, health 100 of maxHealth
            // 100 takes the reject branch, while 60 of 100 gets HealOther with healAmount.
            if (avatar.playerHealth.health < avatar.playerHealth.maxHealth)
            {
                avatar.playerHealth.HealOther(healAmount, true);
                        
                StatsManager.instance.ItemRemove(itemAttributes.instanceName);
                        
                if (SemiFunc.IsMultiplayer() && photonView != null)
                    photonView.RPC("UsedRPC", RpcTarget.All);
                else UsedRPC();
                
                // This is called only after a successful use, once the item has been removed from
                // StatsManager.
                itemToggle.ToggleDisable(true);
            }
            else
            {
                if (SemiFunc.IsMultiplayer() && photonView != null)
                    photonView.RPC("RejectRPC", RpcTarget.All);
                else RejectRPC();
                
                // Switching the toggle off keeps the next Update from rejecting again every frame.
                // The bottle then gets an upward impulse of 2 and a small spin about its negative
                // right axis.
                itemToggle.ToggleItem(false);
                physGrabObject.rb.AddForce(Vector3.up * 2f, ForceMode.Impulse);
                physGrabObject.rb.AddTorque(-physGrabObject.transform.right * 0.05f, ForceMode.Impulse);
            }
        }
    }

    [PunRPC]
    private void UsedRPC(PhotonMessageInfo _info = default(PhotonMessageInfo))
    {
        // The body runs only when SemiFunc.MasterOnlyRPC accepts the sender info, whether the call
        // arrives over the network or is made directly.
        if (!SemiFunc.MasterOnlyRPC(_info)) return;
            
        if (notValuableObject != null) notValuableObject.hasHealth = true;
        GameDirector.instance.CameraImpact.ShakeDistance(5f, 1f, 6f, base.transform.position, 0.2f);

        if (itemAttributes != null) itemAttributes.DisableUI(true);
        // ItemEquippable is destroyed along with the UI being disabled, so the emptied bottle
        // keeps only its remaining components.
        if (itemEquippable != null) Destroy(itemEquippable);
        
        // Ocultamos el líquido de la botella para simular que se vacía al consumirse
        if (objetoLiquido != null) objetoLiquido.SetActive(false);
        
        // Reproducción de partículas y sonido
        for (int i = 0; i < particles.Length; i++)
        {
            if (particles[i] != null) particles[i].Play();
        }
        
        if (soundUse != null) soundUse.Play(base.transform.position, 1f, 1f, 1f, 1f);
        this.used = true;
    }

    [PunRPC]
    private void RejectRPC(PhotonMessageInfo _info = default(PhotonMessageInfo))
    {
        if (!SemiFunc.MasterOnlyRPC(_info)) return;
        if (itemToggle == null || photonView == null) return;
        
        var avatar = SemiFunc.PlayerAvatarGetFromPhotonID(itemToggle.playerTogglePhotonID);
        // Only the client whose avatar toggled the potion makes its grabber let go, passing this
        // item's view ID. In multiplayer this is sent as an RPC to all clients.
        if (avatar != null && avatar.isLocal)
        {
            if (SemiFunc.IsMultiplayer())
                avatar.physGrabber.photonView.RPC("ReleaseObjectRPC", RpcTarget.All, false, 1f, photonView.ViewID);
            else avatar.physGrabber.ReleaseObject(photonView.ViewID, 1f);
        }
        
        for (int i = 0; i < rejectParticles.Length; i++)
        {
            if(rejectParticles[i] != null) rejectParticles[i].Play();
        }
            
        GameDirector.instance.CameraImpact.ShakeDistance(5f, 1f, 6f, base.transform.position, 0.2f);
            
        if(soundReject != null) soundReject.Play(base.transform.position, 1f, 1f, 1f, 1f);
    }

    public void OnDestroy()
    {
        // Particle systems that are still playing are detached and set to destroy themselves when
        // they stop, so their effects can finish after the potion is gone. Systems that are not
        // playing are left as they are.
        foreach (var particle in particles)
        {
            if (particle && particle.isPlaying)
            {
                particle.transform.SetParent(null);
                var main = particle.main;
                main.stopAction = ParticleSystemStopAction.Destroy;
            }
        }
        foreach (var particle in rejectParticles) 
        {
            if (particle && particle.isPlaying)
            {
                particle.transform.SetParent(null);
                var main = particle.main;
                main.stopAction = ParticleSystemStopAction.Destroy;
            }
        }
    }
}
