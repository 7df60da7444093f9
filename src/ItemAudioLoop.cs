using UnityEngine;
using System.Collections;

namespace Dream_Team_Mod
{
    /// <summary>
    /// Fades a looping AudioSource in while the object is held and out when released. Playback
    /// resumes from the same point.
    /// </summary>
    public class ItemAudioLoop : MonoBehaviour
    {
        [Header("Componente de Audio")]
        [Tooltip("Arrastra aquí el AudioSource de Unity asignado a este objeto")]
        public AudioSource audioSourceComponent;

        [Header("Ajustes del Desvanecimiento (Fade)")]
        [Tooltip("Velocidad con la que el volumen sube o baja (Valores altos = más rápido)")]
        public float velocidadFade = 3.0f;
        [Tooltip("El volumen máximo que alcanzará el sonido al ser agarrado")]
        public float volumenMaximo = 1.0f;

        private PhysGrabObject physGrabObject;
        private bool estabaAgarradoAnteriormente = false;
        private Coroutine rutinaFadeActual;

        public void Start()
        {
            // Buscamos el objeto de física de REPO
            physGrabObject = GetComponent<PhysGrabObject>();
            // Falls back to a parent so the script can sit on a child object of the grabbed item.
            if (physGrabObject == null)
            {
                physGrabObject = GetComponentInParent<PhysGrabObject>();
            }

            // Garantizamos las condiciones iniciales del AudioSource al cargar
            if (audioSourceComponent != null)
            {
                audioSourceComponent.loop = true;
                audioSourceComponent.volume = 0f;
                // Starting stopped at volume zero means the first grab plays from the start of the
                // clip.
                audioSourceComponent.Stop(); // Detenemos por completo al principio
            }
        }

        public void Update()
        {
            if (physGrabObject == null || audioSourceComponent == null) return;

            // Detectamos cuándo el jugador levanta o suelta el objeto
            if (physGrabObject.grabbed != estabaAgarradoAnteriormente)
            {
                estabaAgarradoAnteriormente = physGrabObject.grabbed;

                // Cancelamos cualquier transición en curso para suavizar cambios repentinos
                if (rutinaFadeActual != null)
                {
                    StopCoroutine(rutinaFadeActual);
                }

                // Determinamos si debemos subir o bajar el volumen
                if (physGrabObject.grabbed)
                {
                    rutinaFadeActual = StartCoroutine(FadeInYReanudar());
                }
                else
                {
                    rutinaFadeActual = StartCoroutine(FadeOutYPausar());
                }
            }
        }

        // Rutina para entrar suavemente (Item Agarrado)
        private IEnumerator FadeInYReanudar()
        {
            // Reanudamos la reproducción del loop exactamente donde se quedó
            if (!audioSourceComponent.isPlaying)
            {
                audioSourceComponent.Play();
            }

            // Iteramos hasta que el volumen alcance el máximo
            while (audioSourceComponent.volume < volumenMaximo)
            {
                audioSourceComponent.volume += velocidadFade * Time.deltaTime;
                yield return null; // Espera al siguiente fotograma
            }

            // Forzamos el volumen exacto al finalizar
            audioSourceComponent.volume = volumenMaximo;
        }

        // Rutina para salir suavemente y congelar el audio (Item Soltado)
        private IEnumerator FadeOutYPausar()
        {
            // Same rate as the fade in: from 1 down to 0 at 3 per second also takes about a third
            // of a second.
            while (audioSourceComponent.volume > 0f)
            {
                audioSourceComponent.volume -= velocidadFade * Time.deltaTime;
                yield return null; // Espera al siguiente fotograma
            }

            audioSourceComponent.volume = 0f;

            // Al llegar a 0, usamos .Pause() en lugar de .Stop() para guardar el tiempo
            // y que el sonido continúe desde este punto si lo volvemos a agarrar
            audioSourceComponent.Pause();
        }
    }
}
