/*
 * Runs a lever-operated capsule machine whose showcase spheres are fixed decorations and whose
 * rewards are freshly spawned prefabs. JalarPalanca checks stock and draws one random integer.
 * Outside game mode 0, only the master client acts, and it broadcasts the stock flag and the draw
 * by RPC. Every client then runs the same animated sequence, uses the draw modulo the number of
 * valid spheres to pick one, and hides it. Only the master, or an instance in game mode 0,
 * instantiates the matching prefab at the exit point. An empty machine plays a clip chosen from
 * the same draw and stays locked for three more seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

namespace Dream_Team_Mod
{
    public class GachaponSystem_B : Trap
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
        public float velocidadPalanca = 180f;
        
        [Header("Ajustes de Animación de la Llave")]
        public float velocidadLlave = 360f;
        public float tiempoPausaLlave = 0.3f;
        public bool rotarLlaveEnX = false;

        [Header("Ajustes de Vibración Mecánica")]
        public float duracionVibracion = 0.4f;
        public float intensidadVibracion = 0.02f;

        [Header("Sonidos del Gachapon")]
        public Sound sonidoRecompensa; 
        [Tooltip("Lista de audios que sonarán AL AZAR cuando intenten usar la máquina vacía")]
        public Sound[] sonidosSinStock = new Sound[0]; 

        [Header("--- TIMING Y DISPENSADOR MULTI-ITEM ---")]
        [Tooltip("Segundos de espera entre el giro de la llave y la entrega (vibración + spawn del ítem)")]
        public float tiempoEsperaSpawn = 2f; 
        
        [Tooltip("Lista de las Poké Balls decorativas que están fijas dentro del vidrio")]
        public List<GameObject> esferasVitrina = new List<GameObject>(); 
        
        [Tooltip("Lista de los Prefabs reales que saldrán abajo (Mismo orden que esferasVitrina)")]
        public List<GameObject> prefabsRecompensas = new List<GameObject>(); 
        
        [Tooltip("Punto vacío (Transform) donde va a nacer el ítem real abajo")]
        public Transform puntoSalidaSpawn;
        
        [Tooltip("Fuerza de impulso físico con la que saldrá expulsado el ítem")]
        public float fuerzaExpulsion = 2f; 

        private float ultimaAccionTime;
        /// <summary>
        /// Pulls are ignored for 2 s after Start and after each accepted pull.
        /// </summary>
        private float cooldownAccion = 2f; 
        private bool sistemaBloqueado = false;
        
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
        /// Escanea la vitrina en cada intento de uso y devuelve SOLO los índices de esferas
        /// que existan y estén activas.
        /// </summary>
        private List<int> ObtenerIndicesValidosVitrina()
        {
            List<int> indicesValidos = new List<int>();
            // Keeps the original indices in ascending order, so one index addresses both
            // esferasVitrina and prefabsRecompensas.
            for (int i = 0; i < esferasVitrina.Count; i++)
            {
                if (esferasVitrina[i] != null && esferasVitrina[i].activeSelf)
                {
                    indicesValidos.Add(i);
                }
            }
            return indicesValidos;
        }

        public void JalarPalanca()
        {
            // Both sistemaBloqueado and the cooldown must pass; a rejected pull leaves
            // ultimaAccionTime unchanged.
            if (sistemaBloqueado || (Time.time - ultimaAccionTime < cooldownAccion)) return;
            ultimaAccionTime = Time.time;

            List<int> indicesValidos = ObtenerIndicesValidosVitrina();
            bool tieneStock = indicesValidos.Count > 0;
            // The master draws once and sends the draw in the RPC, so every client hides the same
            // sphere and plays the same out-of-stock clip.
            int sorteo = Random.Range(0, int.MaxValue);

            // sorteo ranges from 0 to int.MaxValue - 1 and is never negative, so every modulo
            // taken from it later is a valid index. In game mode 0 no RPC is sent.
            if (GameManager.instance.gameMode == 0)
            {
                ProcesarGiroPalanca(tieneStock, sorteo);
            }
            else if (PhotonNetwork.IsMasterClient)
            {
                photonView.RPC("SincronizarPalancaRPC", RpcTarget.All, tieneStock, sorteo);
            }
        }

        [PunRPC]
        private void SincronizarPalancaRPC(bool tieneStock, int sorteo, PhotonMessageInfo _info = default)
        {
            // Runs only when MasterOnlyRPC accepts the sender info, so clients act on the master's
            // stock flag and draw.
            if (!SemiFunc.MasterOnlyRPC(_info)) return;
            ProcesarGiroPalanca(tieneStock, sorteo);
        }

        private void ProcesarGiroPalanca(bool tieneStock, int sorteo)
        {
            if (tieneStock)
            {
                // Stocked pulls call SetInvestigate with 15, empty ones with 4.
                EnemyDirector.instance.SetInvestigate(base.transform.position, 15f);
                StartCoroutine(SecuenciaMecanicaGachapon(sorteo));
            }
            else
            {
                EnemyDirector.instance.SetInvestigate(base.transform.position, 4f);
                StartCoroutine(SecuenciaPalancaVaciaSincronizada(sorteo));
            }
        }

        private IEnumerator SecuenciaMecanicaGachapon(int sorteo)
        {
            // Set before the first yield, so it takes effect as soon as StartCoroutine returns.
            sistemaBloqueado = true;

            if (palancaTransform != null)
                yield return StartCoroutine(RotarPalancaHacia(rotacionInicialPalanca * Quaternion.Euler(inclinacionPalanca, 0f, 0f)));
            if (palancaTransform != null)
                yield return StartCoroutine(RotarPalancaHacia(rotacionInicialPalanca));

            if (sonidoRecompensa != null)
                sonidoRecompensa.Play(physGrabObject.centerPoint);

            if (llaveTransform != null)
            {
                // Two relative 180-degree turns return the key to its starting orientation; each
                // takes about 0.5 s at defaults, plus the pause.
                yield return StartCoroutine(GirarLlaveGrados(180f));
                yield return new WaitForSeconds(tiempoPausaLlave);
                yield return StartCoroutine(GirarLlaveGrados(180f));
            }

            if (tiempoEsperaSpawn > 0f)
            {
                yield return new WaitForSeconds(tiempoEsperaSpawn);
            }

            if (cuerpoMaquinaTransform != null)
                StartCoroutine(VibrarCuerpoMaquina());

            // This scan runs about 3.8 s after the pull at defaults. Each client uses its own
            // scan, so the draw picks the same sphere only when all showcases hold the same active
            // spheres.
            List<int> indicesValidos = ObtenerIndicesValidosVitrina();

            if (indicesValidos.Count > 0)
            {
                // Example: sorteo 17 with valid indices [0, 2, 3] gives 17 % 3 = 2, so indiceReal
                // is 3, esferasVitrina[3] is hidden and prefabsRecompensas[3] is spawned if
                // present.
                int indiceElegidoEnListaValida = sorteo % indicesValidos.Count;
                int indiceReal = indicesValidos[indiceElegidoEnListaValida];

                GameObject bolaADesactivar = esferasVitrina[indiceReal];
                if (bolaADesactivar != null)
                {
                    // Runs on every client, so every showcase shows one sphere fewer and the next
                    // scan skips it.
                    bolaADesactivar.SetActive(false);
                }

                GameObject prefabAInstanciar = null;
                // A shorter prefab list leaves prefabAInstanciar null, which DespacharItemReal
                // ignores.
                if (indiceReal < prefabsRecompensas.Count)
                {
                    prefabAInstanciar = prefabsRecompensas[indiceReal];
                }

                // Only the master or a game-mode-0 instance spawns, so the broadcast sequence
                // yields one Instantiate call per pull rather than one per client.
                if (GameManager.instance.gameMode == 0 || PhotonNetwork.IsMasterClient)
                {
                    DespacharItemReal(prefabAInstanciar);
                }
            }
            else
            {
                if (sonidosSinStock != null && sonidosSinStock.Length > 0)
                {
                    // The non-negative sorteo keeps this index between 0 and Length - 1; e.g. 17
                    // with 3 clips plays clip 2.
                    int indiceAleatorio = sorteo % sonidosSinStock.Length;
                    Sound sonidoElegido = sonidosSinStock[indiceAleatorio];
                    
                    if (sonidoElegido != null)
                        sonidoElegido.Play(physGrabObject.centerPoint);
                }
            }

            // The lock clears while the shake may still be running.
            sistemaBloqueado = false;
        }

        private IEnumerator SecuenciaPalancaVaciaSincronizada(int sorteo)
        {
            sistemaBloqueado = true;

            if (palancaTransform != null)
                yield return StartCoroutine(RotarPalancaHacia(rotacionInicialPalanca * Quaternion.Euler(inclinacionPalanca, 0f, 0f)));
            if (palancaTransform != null)
                yield return StartCoroutine(RotarPalancaHacia(rotacionInicialPalanca));

            // Uses the same modulo choice as the stocked path's fallback, from the same draw.
            if (sonidosSinStock != null && sonidosSinStock.Length > 0)
            {
                int indiceAleatorio = sorteo % sonidosSinStock.Length;
                Sound sonidoElegido = sonidosSinStock[indiceAleatorio];
                
                if (sonidoElegido != null)
                    sonidoElegido.Play(physGrabObject.centerPoint);
            }

            // Keeps the machine locked 3 s after the clip starts, so empty pulls are spaced
            // further apart than the 2-second cooldown alone allows.
            yield return new WaitForSeconds(3f);
            sistemaBloqueado = false;
        }

        private void DespacharItemReal(GameObject prefabASpawnear)
        {
            // Returns without spawning when the slot had no prefab or no exit point is set.
            if (prefabASpawnear == null || puntoSalidaSpawn == null) return;
            
            // The item appears at the exit point's pose; one without a Rigidbody stays there
            // without the push.
            GameObject itemInstanciado = Instantiate(prefabASpawnear, puntoSalidaSpawn.position, puntoSalidaSpawn.rotation);
            
            Rigidbody rbItem = itemInstanciado.GetComponent<Rigidbody>();
            if (rbItem != null)
            {
                rbItem.AddForce(puntoSalidaSpawn.forward * fuerzaExpulsion, ForceMode.Impulse);
            }
        }

        private IEnumerator VibrarCuerpoMaquina()
        {
            // The rest position is read when each shake starts and restored when it ends.
            Vector3 posicionOriginal = cuerpoMaquinaTransform.localPosition;
            float tiempoTranscurrido = 0f;

            while (tiempoTranscurrido < duracionVibracion)
            {
                // The offset length is at most intensidadVibracion.
                Vector3 desplazamiento = Random.insideUnitSphere * intensidadVibracion;
                cuerpoMaquinaTransform.localPosition = posicionOriginal + desplazamiento;
                tiempoTranscurrido += Time.deltaTime;
                yield return null;
            }

            cuerpoMaquinaTransform.localPosition = posicionOriginal;
        }

        private IEnumerator RotarPalancaHacia(Quaternion rotacionDestino)
        {
            // Moves at velocidadPalanca degrees per second and snaps to the target once within 0.1
            // degrees.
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
                // Clamps the final step so the total turn equals gradosObjetivo exactly.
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
