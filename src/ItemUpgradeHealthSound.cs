using UnityEngine;

namespace Dream_Team_Mod
{
    /// <summary>
    /// Plays an optional sound and gives one health upgrade to the player whose Photon ID toggled
    /// the item.
    /// </summary>
    public class ItemUpgradeHealthSound : MonoBehaviour
    {
        // Reference to the ItemToggle component
        public ItemToggle itemToggle = null;

        [Header("Audio Personalizado")]
        [Tooltip("Arrastra aquí el asset de tipo 'Sound' único para esta mejora de vida")]
        public Sound CustomUpgradeSound = null;

        void Start()
        {
            itemToggle = GetComponent<ItemToggle>();
        }

        public void Upgrade()
        {
            if (itemToggle == null)
                return;

            // --- MANUALLY PLAY THE REPO'S NATIVE SOUND HERE ---
            if (CustomUpgradeSound != null)
            {
                // Plays the SFX on the item
                CustomUpgradeSound.Play(transform.position);
            }
            // --------------------------------------------------

            // Find the steam ID of the player and give them a health upgrade
            if (PunManager.instance != null)
            {
                // The player is looked up from itemToggle.playerTogglePhotonID and upgraded by
                // Steam ID, one level per call.
                PunManager.instance.UpgradePlayerHealth(SemiFunc.PlayerGetSteamID(SemiFunc.PlayerAvatarGetFromPhotonID(itemToggle.playerTogglePhotonID)), 1);
            }
        }
    }
}
