/*
 * Rotates a chosen child a full turn in two 180-degree halves with a pause between them, each time
 * the object is newly grabbed and a cooldown has passed. The grab flag is read by reflection each
 * frame. The estaGirando flag blocks overlapping turns, and the step clamp keeps each half at
 * exactly 180 degrees.
 */
using UnityEngine;
using System.Collections;

namespace Dream_Team_Mod
{
    public class RotarEjeXY : MonoBehaviour
    {
        [Header("Configuración del Elemento")]
        [Tooltip("Arrastra aquí el objeto hijo que quieres que gire (ej: la llave)")]
        public Transform objetoQueGira;
        private float voiceCoolDown = 1.5f;
        [Header("Ajustes del Giro con Pausa")]
        public float velocidadGiro = 360f;
        public float tiempoPausa = 0.3f;
        public bool rotarEnX = true; // Si está marcado gira en X, si no, en Z

        private bool previousGrabState = false;
        private bool estaGirando = false;
        private float soundTime;
        private MonoBehaviour physGrabComponent;

        public void Start()
        {
            // Starting the cooldown clock here means a grab within voiceCoolDown seconds of Start
            // does not trigger the turn.
            soundTime = Time.time;
            // Buscamos el componente PhysGrabObject de forma dinámica sin necesidad de using directive
            physGrabComponent = GetComponent("PhysGrabObject") as MonoBehaviour;

            if (physGrabComponent == null)
            {
                Debug.LogError("[Dream_Team_Mod] ¡No se encontró el componente PhysGrabObject en el objeto!");
            }
        }

        public void Update()
        {
            if (physGrabComponent == null || objetoQueGira == null) return;

            try
            {
                // A missing field skips the frame silently; a field that is not a bool makes the
                // cast throw, which the catch below logs each frame.
                var grabbedField = physGrabComponent.GetType().GetField("grabbed");

                if (grabbedField != null)
                {
                    bool isCurrentlyGrabbed = (bool)grabbedField.GetValue(physGrabComponent);

                    if (isCurrentlyGrabbed != previousGrabState)
                    {
                        // The state updates even when the cooldown blocks, so a blocked grab is
                        // not retried until the object is released and grabbed again.
                        previousGrabState = isCurrentlyGrabbed;

                        if (isCurrentlyGrabbed && Time.time - soundTime > voiceCoolDown)
                        {
                            soundTime = Time.time;
                            ActivarGiroConPausa();
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("[Dream_Team_Mod] Error leyendo el estado de agarre: " + e.Message);
            }
        }

        public void ActivarGiroConPausa()
        {
            // A grab during a running turn is ignored, though Update has already reset the
            // cooldown timer.
            if (estaGirando || objetoQueGira == null) return;
            StartCoroutine(RutinaGiroDosTramos());
        }

        private IEnumerator RutinaGiroDosTramos()
        {
            estaGirando = true;

            // Primer tramo: Gira 180 grados (hasta la posición 12:00)
            yield return StartCoroutine(GirarGradosEspecificos(180f));

            // Pausa: Espera el tiempo configurado en las variables
            yield return new WaitForSeconds(tiempoPausa);

            // Segundo tramo: Gira otros 180 grados (de vuelta a la posición inicial, 0:00)
            yield return StartCoroutine(GirarGradosEspecificos(180f));

            estaGirando = false;
        }

        private IEnumerator GirarGradosEspecificos(float gradosObjetivo)
        {
            float gradosGirados = 0f;

            while (gradosGirados < gradosObjetivo)
            {
                float pasoGiro = velocidadGiro * Time.deltaTime;

                // Control de exactitud milimétrica en el último fotograma
                if (gradosGirados + pasoGiro > gradosObjetivo)
                {
                    // Clamps the last step: at 360 degrees per second and 0.03 s frames, steps are
                    // 10.8 degrees; after 16 steps (172.8) the next is cut to 7.2, ending at
                    // exactly 180.
                    pasoGiro = gradosObjetivo - gradosGirados;
                }

                if (rotarEnX)
                    objetoQueGira.Rotate(pasoGiro, 0f, 0f, Space.Self);
                else
                    objetoQueGira.Rotate(0f, 0f, pasoGiro, Space.Self);

                gradosGirados += pasoGiro;
                yield return null;
            }
        }
    }
}
