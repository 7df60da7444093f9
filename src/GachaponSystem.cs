/*
 * Runs a lever-operated capsule machine that hands out physical spheres already resting inside it.
 * JalarPalanca checks the stock at pull time. Outside game mode 0, only the master client acts on
 * a pull, and it sends the outcome to all clients by RPC so every client plays the same sequence.
 * The stocked sequence animates the lever, plays the reward sound, turns the key and waits. It
 * then shakes the body and moves one sphere from the showcase to the exit point with an impulse.
 * The empty sequence animates the lever and plays a preselected out-of-stock clip;
 * sistemaBloqueado and a 2-second cooldown keep pulls from overlapping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

namespace Dream_Team_Mod
{
    public class GachaponSystem : Trap
    {
        [Header("Componentes Visuales (Asignar en Unity)")]
        [Tooltip("El objeto de la palanca que va a rotar hacia abajo")]
        public Transform palancaTransform;
        
        [Tooltip("El objeto de la llave que girará después")]
        public Transform llaveTransform;
        
        [Tooltip("El cuerpo completo de la máquina que va a vibrar")]
        public Transform cuerpoMaquinaTransform;
        
        [Header("Ajustes de Animación de la Palanca")]
        public float inclinacionPalanca = 45f;
        /// <summary>
        /// Lever turn rate in degrees per second; at 180, a 45-degree stroke takes about 0.25 s
        /// each way.
        /// </summary>
        public float velocidadPalanca = 180f;
        
        [Header("Ajustes de Animación de la Llave")]
        public float velocidadLlave = 360f;
        public float tiempoPausaLlave = 0.3f;
        /// <summary>
        /// True turns the key about its local X axis, false about its local Z axis.
        /// </summary>
        public bool rotarLlaveEnX = false;

        [Header("Ajustes de Vibración Mecánica")]
        public float duracionVibracion = 0.4f;
        /// <summary>
        /// Upper bound, in local units, of each frame's random offset during the shake.
        /// </summary>
        public float intensidadVibracion = 0.02f;

        [Header("Sonidos del Gachapon")]
        public Sound sonidoRecompensa; 
        [Tooltip("Lista de audios que sonarán AL AZAR cuando intenten usar la máquina vacía")]
        public Sound[] sonidosSinStock = new Sound[0]; 

        [Header("--- SISTEMA DE DISPENSADOR CON FÍSICAS LIBRES ---")]
        [Tooltip("Segundos de espera entre el giro de la llave y la entrega (vibración + expulsión)")]
        public float tiempoEsperaSpawn = 2f; 
        
        [Tooltip("Lista de las Poké Balls REALES que están sueltas con gravedad dentro del vidrio")]
        public List<GameObject> esferasVitrina = new List<GameObject>(); 
        
        [Tooltip("Punto vacío (Transform) fuera de la máquina por donde saldrá disparada la bola")]
        public Transform puntoSalidaSpawn;
        
        [Tooltip("Fuerza de impulso físico con la que saldrá expulsada la bola")]
        public float fuerzaExpulsion = 2f; 

        /// <summary>
        /// Also set in Start, so pulls are ignored until cooldownAccion seconds after Start.
        /// </summary>
        private float ultimaAccionTime;
        private float cooldownAccion = 2f; 
        /// <summary>
        /// True while either sequence coroutine runs; it is set on every client that runs the
        /// sequence, including RPC receivers.
        /// </summary>
        private bool sistemaBloqueado = false;
        
        /// <summary>
        /// Captured once in Start; both lever strokes are computed from it, so the lever always
        /// returns to this pose after a pull.
        /// </summary>
        private Quaternion rotacionInicialPalanca;

        public override void Start()
        {
            base.Start();
            ultimaAccionTime = Time.time;
            if (palancaTransform != null)
            {
                rotacionInicialPalanca = palancaTransform.localRotation;
            }
        }

        /// <summary>
        /// Escanea la vitrina en cada intento de uso, limpia esferas que ya no existen o fueron consumidas,
        /// y devuelve la lista de las Poké Balls que siguen activas.
        /// </summary>
        private List<GameObject> ObtenerEsferasValidas()
        {
            List<GameObject> esferasValidas = new List<GameObject>();
            // Walks backwards so RemoveAt never shifts an index still to be visited, which makes
            // the result come out in reverse list order. Example: [A, null, C] yields [C, A] and
            // leaves the showcase as [A, C].
            for (int i = esferasVitrina.Count - 1; i >= 0; i--)
            {
                if (esferasVitrina[i] != null && esferasVitrina[i].activeSelf)
                {
                    esferasValidas.Add(esferasVitrina[i]);
                }
                else
                {
                    esferasVitrina.RemoveAt(i);
                }
            }
            return esferasValidas;
        }

        public void JalarPalanca()
        {
            // A rejected pull does not refresh ultimaAccionTime; only accepted ones restart the
            // 2-second window.
            if (sistemaBloqueado || (Time.time - ultimaAccionTime < cooldownAccion)) return;
            ultimaAccionTime = Time.time;

            // Stock is judged here, at pull time, and sent with the RPC; the delivery step scans
            // again later because spheres may vanish during the wait.
            List<GameObject> esferasValidas = ObtenerEsferasValidas();
            bool tieneStock = esferasValidas.Count > 0;
            // Stays -1 when there is stock, which ReproducirSonidoSinStock treats as out of range,
            // so nothing plays.
            int indiceSonidoErrorAleatorio = -1;

            if (!tieneStock && sonidosSinStock != null && sonidosSinStock.Length > 0)
            {
                // Random.Range with int bounds excludes the upper bound, so the index runs from 0
                // to Length - 1. Drawing it once here lets every client play the same clip.
                indiceSonidoErrorAleatorio = Random.Range(0, sonidosSinStock.Length);
            }

            // In game mode 0 the sequence runs locally with no RPC; otherwise only the master
            // client sends it, and other clients' calls do nothing beyond updating
            // ultimaAccionTime.
            if (GameManager.instance.gameMode == 0)
            {
                ProcesarGiroPalanca(tieneStock, indiceSonidoErrorAleatorio);
            }
            else if (PhotonNetwork.IsMasterClient)
            {
                photonView.RPC("SincronizarPalancaRPC", RpcTarget.All, tieneStock, indiceSonidoErrorAleatorio);
            }
        }

        [PunRPC]
        private void SincronizarPalancaRPC(bool tieneStock, int indiceSonidoError, PhotonMessageInfo _info = default)
        {
            // The body runs only when MasterOnlyRPC accepts the sender info.
            if (!SemiFunc.MasterOnlyRPC(_info)) return;
            ProcesarGiroPalanca(tieneStock, indiceSonidoError);
        }

        private void ProcesarGiroPalanca(bool tieneStock, int indiceSonidoError)
        {
            if (tieneStock)
            {
                // The stocked path calls SetInvestigate with 15 and the empty path with 4, both
                // centred on the machine.
                EnemyDirector.instance.SetInvestigate(base.transform.position, 15f);
                StartCoroutine(SecuenciaMecanicaGachapon(indiceSonidoError));
            }
            else
            {
                EnemyDirector.instance.SetInvestigate(base.transform.position, 4f);
                StartCoroutine(SecuenciaPalancaVaciaSincronizada(indiceSonidoError));
            }
        }

        private IEnumerator SecuenciaMecanicaGachapon(int indiceSonidoError)
        {
            // Set before the first yield, so it is already true when StartCoroutine returns.
            sistemaBloqueado = true;

            // Each stroke is awaited, so the lever finishes going down and back up before the
            // reward sound plays.
            if (palancaTransform != null)
                yield return StartCoroutine(RotarPalancaHacia(rotacionInicialPalanca * Quaternion.Euler(inclinacionPalanca, 0f, 0f)));
            if (palancaTransform != null)
                yield return StartCoroutine(RotarPalancaHacia(rotacionInicialPalanca));

            if (sonidoRecompensa != null)
                sonidoRecompensa.Play(physGrabObject.centerPoint);

            if (llaveTransform != null)
            {
                // Two relative half turns with a pause leave the key a full 360 degrees from where
                // it started; at default values this part takes about 1.3 s.
                yield return StartCoroutine(GirarLlaveGrados(180f));
                yield return new WaitForSeconds(tiempoPausaLlave);
                yield return StartCoroutine(GirarLlaveGrados(180f));
            }

            // At defaults the sequence reaches this point after roughly 0.5 + 1.3 + 2 s, frame
            // timing aside.
            if (tiempoEsperaSpawn > 0f)
            {
                yield return new WaitForSeconds(tiempoEsperaSpawn);
            }

            // Started without yield, so the shake overlaps the dispensing and the unlock below.
            if (cuerpoMaquinaTransform != null)
                StartCoroutine(VibrarCuerpoMaquina());

            // If the stock ran out during the waits, the else branch plays the out-of-stock clip
            // with the index drawn at pull time, which is -1 on this path.
            List<GameObject> esferasDisponibles = ObtenerEsferasValidas();
            // Because ObtenerEsferasValidas reverses order, the last valid entry picked below is
            // the earliest surviving sphere in esferasVitrina; clients make the same pick when
            // their lists match.
            if (esferasDisponibles.Count > 0)
            {
                // Para no romper la sincronización visual, elegimos la última bola de la lista
                GameObject bolaAEntregar = esferasDisponibles[esferasDisponibles.Count - 1];
                esferasVitrina.Remove(bolaAEntregar); // La removemos del registro interno para no volver a sortearla si falla la física

                if (bolaAEntregar != null)
                {
                    DispensarEsferaFisica(bolaAEntregar);
                }
            }
            else
            {
                ReproducirSonidoSinStock(indiceSonidoError);
            }

            // The lock clears here even though the shake may still be running.
            sistemaBloqueado = false;
        }

        private IEnumerator SecuenciaPalancaVaciaSincronizada(int indiceSonidoError)
        {
            // The empty path locks only for the two lever strokes, about 0.5 s at defaults; after
            // that, the cooldown alone gates the next pull.
            sistemaBloqueado = true;

            if (palancaTransform != null)
                yield return StartCoroutine(RotarPalancaHacia(rotacionInicialPalanca * Quaternion.Euler(inclinacionPalanca, 0f, 0f)));
            if (palancaTransform != null)
                yield return StartCoroutine(RotarPalancaHacia(rotacionInicialPalanca));

            ReproducirSonidoSinStock(indiceSonidoError);

            sistemaBloqueado = false;
        }

        private void DispensarEsferaFisica(GameObject esfera)
        {
            // Without an exit point the sphere stays where it is, although the caller has already
            // removed it from esferasVitrina.
            if (puntoSalidaSpawn == null || esfera == null) return;

            // 1. Extraer componentes físicos de la esfera
            Rigidbody rbEsfera = esfera.GetComponent<Rigidbody>();
            PhysGrabObject pgoEsfera = esfera.GetComponent<PhysGrabObject>();
            PhotonView photonEsfera = esfera.GetComponent<PhotonView>();

            // 2. TRANSFERENCIA DE PROPIEDAD DE RED (Ownership) OBLIGATORIA
            if (photonEsfera != null && SemiFunc.IsMultiplayer())
            {
                // Only the master requests ownership, and only for spheres it does not already
                // own; other clients still run the rest of this method locally.
                if (!photonEsfera.IsMine && PhotonNetwork.IsMasterClient)
                {
                    photonEsfera.TransferOwnership(PhotonNetwork.LocalPlayer);
                }
            }

            // 3. DESVINCULAR DE LA MÁQUINA (Para que no siga los movimientos del cuerpo del Gachapon)
            esfera.transform.SetParent(null);

            // 4. TELEPORTAR FÍSICAMENTE LA ESFERA A LA SALIDA
            esfera.transform.position = puntoSalidaSpawn.position;
            // Pose is written to the Transform here and to the Rigidbody below, so the physics
            // body and the Transform agree at the exit point.
            esfera.transform.rotation = puntoSalidaSpawn.rotation;

            // 5. RESETEAR Y CARGAR EL CUERPO RÍGIDO
            if (rbEsfera != null)
            {
                // Zeroing velocity first makes the impulse below the sphere's only motion,
                // whatever it was doing inside the glass.
                rbEsfera.isKinematic = false;
                rbEsfera.velocity = Vector3.zero;
                rbEsfera.angularVelocity = Vector3.zero;
                
                // Forzamos sus coordenadas al Rigidbody por código para anular interpolaciones de red
                rbEsfera.position = puntoSalidaSpawn.position;
                rbEsfera.rotation = puntoSalidaSpawn.rotation;
            }

            // 6. RESETEAR EL PUNTO DE AGARRE DEL JUGADOR (physGrabObject.centerPoint)
            if (pgoEsfera != null)
            {
                // centerPoint is moved to the exit point so it agrees with the teleported body.
                pgoEsfera.centerPoint = puntoSalidaSpawn.position;
                // If pgoEsfera.rb is the same body as rbEsfera, this repeats the reset; it also
                // covers a sphere whose Rigidbody lookup above returned null.
                if (pgoEsfera.rb != null)
                {
                    pgoEsfera.rb.isKinematic = false;
                    pgoEsfera.rb.velocity = Vector3.zero;
                    pgoEsfera.rb.angularVelocity = Vector3.zero;
                }
            }

            // 7. ESCUPIRLA HACIA AFUERA
            if (rbEsfera != null)
            {
                // An Impulse adds fuerzaExpulsion / mass to the velocity at once, along the exit
                // point's forward axis.
                rbEsfera.AddForce(puntoSalidaSpawn.forward * fuerzaExpulsion, ForceMode.Impulse);
            }
        }

        private void ReproducirSonidoSinStock(int indiceSincronizado)
        {
            // All four checks guard the array access: -1, an empty array or an index past the end
            // plays nothing.
            if (sonidosSinStock != null && sonidosSinStock.Length > 0 && indiceSincronizado >= 0 && indiceSincronizado < sonidosSinStock.Length)
            {
                Sound sonidoElegido = sonidosSinStock[indiceSincronizado];
                if (sonidoElegido != null)
                    sonidoElegido.Play(physGrabObject.centerPoint);
            }
        }

        private IEnumerator VibrarCuerpoMaquina()
        {
            // The rest position is read when each shake starts and restored when it ends.
            Vector3 posicionOriginal = cuerpoMaquinaTransform.localPosition;
            float tiempoTranscurrido = 0f;

            while (tiempoTranscurrido < duracionVibracion)
            {
                // insideUnitSphere has length at most 1, so each offset is at most
                // intensidadVibracion (0.02 by default).
                Vector3 desplazamiento = Random.insideUnitSphere * intensidadVibracion;
                cuerpoMaquinaTransform.localPosition = posicionOriginal + desplazamiento;
                // Time-based, so the 0.4 s shake lasts about 24 frames at 60 fps and fewer at
                // lower frame rates.
                tiempoTranscurrido += Time.deltaTime;
                yield return null;
            }

            cuerpoMaquinaTransform.localPosition = posicionOriginal;
        }

        private IEnumerator RotarPalancaHacia(Quaternion rotacionDestino)
        {
            // Stops within 0.1 degrees and then snaps to the exact target, so the end rotation
            // matches the target exactly on every pull.
            while (Quaternion.Angle(palancaTransform.localRotation, rotacionDestino) > 0.1f)
            {
                palancaTransform.localRotation = Quaternion.RotateTowards(palancaTransform.localRotation, rotacionDestino, velocidadPalanca * Time.deltaTime);
                yield return null;
            }
            palancaTransform.localRotation = rotacionDestino;
        }

        private IEnumerator GirarLlaveGrados(float gradosObjetivo)
        {
            float gradosGirados = 0f;
            while (gradosGirados < gradosObjetivo)
            {
                float pasoGiro = velocidadLlave * Time.deltaTime;
                // Clamps the last step. At 360 deg/s and 60 fps steps are 6 degrees, so 180 takes
                // 30 frames; a 7-degree step arriving at 177 would be cut to 3.
                if (gradosGirados + pasoGiro > gradosObjetivo)
                {
                    pasoGiro = gradosObjetivo - gradosGirados;
                }

                if (rotarLlaveEnX)
                    llaveTransform.Rotate(pasoGiro, 0f, 0f, Space.Self);
                else
                    llaveTransform.Rotate(0f, 0f, pasoGiro, Space.Self); 

                gradosGirados += pasoGiro;
                yield return null;
            }
        }
    }
}
