using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

namespace Dream_Team_Mod
{
    /// <summary>
    /// The host picks a random clip on grab and tells every client to loop it until release.
    /// </summary>
    public class HoldAudioItem : Trap
    {
        // Configuración de audio multreproducible
        [Header("Configuración de Audio")]
        public Sound holdSound = null;

        // Lista de clips de audio para reproducción en bucle al agarrar el objeto
        public List<AudioClip> audioClipsList = new List<AudioClip>();

        // Registro de estado para detectar el momento exacto de agarre/suelta
        private bool previousGrabState = false;
        private int currentPlayingIndex = -1;

        public override void Start()
        {
            base.Start();

            if (holdSound != null && holdSound.Source != null)
            {
                holdSound.Source.loop = true;
            }
        }

        public override void Update()
        {
            base.Update();

            // Only the host watches grab changes and chooses the index, so all players hear the
            // same clip.
            if (SemiFunc.IsMasterClientOrSingleplayer())
            {
                if (physGrabObject.grabbed != previousGrabState)
                {
                    previousGrabState = physGrabObject.grabbed;

                    if (physGrabObject.grabbed)
                    {
                        // Elección aleatoria multreproducible del índice del sonido
                        if (audioClipsList != null && audioClipsList.Count > 0)
                        {
                            // The int overload of Random.Range excludes the maximum, so the index
                            // is always within the list.
                            int randomIndex = Random.Range(0, audioClipsList.Count);
                            StartHoldAudio(randomIndex);
                        }
                    }
                    else
                    {
                        // Al soltar el objeto se detiene el sonido
                        StopHoldAudio();
                    }
                }
            }
        }

        private void StartHoldAudio(int index)
        {
            // The alert is raised only on the host, before the RPC, with a fixed radius of 15.
            EnemyDirector.instance.SetInvestigate(transform.position, 15f, false);

            if (SemiFunc.IsMultiplayer())
            {
                photonView.RPC(nameof(PlayHoldAudioRPC), RpcTarget.All, index);
            }
            else
            {
                PlayHoldAudioRPC(index);
            }
        }

        private void StopHoldAudio()
        {
            if (SemiFunc.IsMultiplayer())
            {
                photonView.RPC(nameof(StopHoldAudioRPC), RpcTarget.All);
            }
            else
            {
                StopHoldAudioRPC();
            }
        }

        [PunRPC]
        private void PlayHoldAudioRPC(int index, PhotonMessageInfo _info = default)
        {
            // MasterOnlyRPC drops the call unless it passes the host check. An out-of-range index
            // is ignored.
            if (!SemiFunc.MasterOnlyRPC(_info)) return;

            if (audioClipsList != null && index >= 0 && index < audioClipsList.Count)
            {
                currentPlayingIndex = index;
                AudioClip selectedClip = audioClipsList[index];

                if (holdSound != null)
                {
                    // Sobrescribir en tiempo de ejecución el clip sin perder el resto del estado del mixer
                    holdSound.Sounds = new AudioClip[] { selectedClip };

                    // FORZAMOS EL BUCLE AQUÍ TAMBIÉN: El componente Sound podría estar sobreescribiendo el valor de loop a false cada vez que se reproduce.
                    if (holdSound.Source != null)
                    {
                        holdSound.Source.loop = true;
                    }

                    holdSound.Play(physGrabObject.centerPoint);
                }
            }
        }

        [PunRPC]
        private void StopHoldAudioRPC(PhotonMessageInfo _info = default)
        {
            if (!SemiFunc.MasterOnlyRPC(_info)) return;

            if (holdSound != null)
            {
                holdSound.Stop();
            }

            // -1 marks that nothing is playing.
            currentPlayingIndex = -1;
        }
    }
}
