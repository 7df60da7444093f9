using UnityEngine;

namespace Dream_Team_Mod;

/// <summary>
/// Holds the item above its spawn point and spins it about Y until someone grabs it. Then it
/// restores normal physics and removes itself.
/// </summary>
public class PowerUpFlotante : MonoBehaviour
{
        [Header("Ajustes de Rotación")]
        [Tooltip("Velocidad de giro continuo sobre el eje Y (grados por segundo)")]
        public float velocidadRotacion = 60f;

        [Header("Ajustes de Flotación Fija")]
        [Tooltip("Elevación extra (en metros) sobre la posición de spawn/mesa")]
        public float elevacionSobreMesa = 0.15f;

        private Rigidbody rb = null;
        private PhysGrabObject physGrab = null;
        private bool estaGirando = true;
        private RigidbodyConstraints constraintsOriginales;
        private float anguloYActual = 0f;

        void Awake()
        {
            rb = GetComponent<Rigidbody>();
            physGrab = GetComponent<PhysGrabObject>();
        }

        void Start()
        {
            if (rb != null)
            {
                // The constraints saved here are restored on release, so the frozen axes added
                // below never outlast the effect.
                constraintsOriginales = rb.constraints;

                // 1. APAGAR la gravedad y físicas de caída en el Rigidbody
                rb.useGravity = false;

                // 2. ELEVAR HORIZONTALMENTE (Independiente de la mesa)
                // Le sumamos a su posición actual la cantidad vertical que le indiques en el Inspector
                transform.position += Vector3.up * elevacionSobreMesa;

                // Sincronizamos el ángulo inicial para evitar saltos bruscos
                anguloYActual = transform.rotation.eulerAngles.y;
                // Keeps only the Y angle, so the spin starts from the current heading with the
                // object upright.
                transform.rotation = Quaternion.Euler(0f, anguloYActual, 0f);

                // 3. CANDADO TOTAL DE POSICIÓN Y RECUPERACIÓN DINÁMICA
                // Aplicamos todos los candados, pero NO marcamos isKinematic = true.
                // Así dejamos respirar a REPO y el agarre no se desincroniza ni multiplica cajas.
                rb.constraints = constraintsOriginales
                    | RigidbodyConstraints.FreezePositionX
                    | RigidbodyConstraints.FreezePositionY
                    | RigidbodyConstraints.FreezePositionZ
                    | RigidbodyConstraints.FreezeRotationX
                    | RigidbodyConstraints.FreezeRotationZ;
            }
        }

        void FixedUpdate()
        {
            if (!estaGirando) return;

            // Liberación segura: Si el jugador lo agarra o el script apaga las físicas, se detiene
            if (physGrab != null && (physGrab.grabbed || physGrab.playerGrabbing.Count > 0))
            {
                DesactivarEfectoRotacion();
                return;
            }

            if (rb == null) return;

            // ROTACIÓN INCREMENTAL PURA (Solo Eje Y)
            anguloYActual += velocidadRotacion * Time.fixedDeltaTime;
            Quaternion rotacionVivaWorld = Quaternion.Euler(0f, anguloYActual, 0f);

            // Reanudamos la rotación física pura que evita el error NullReferenceException
            if (rb.isKinematic)
            {
                rb.MoveRotation(rotacionVivaWorld);
            }
            else
            {
                rb.MoveRotation(rotacionVivaWorld);
                // Clearing angular velocity leaves MoveRotation as the only source of spin.
                rb.angularVelocity = Vector3.zero;
            }
        }

        public void DesactivarEfectoRotacion()
        {
            // The guard makes a second call harmless.
            if (!estaGirando) return;

            estaGirando = false;

            if (rb != null)
            {
                rb.constraints = constraintsOriginales;
                rb.useGravity = true; // Vuelve a caer a la mesa al usarse o ser destruido
                rb.isKinematic = false;
            }

            // Destroying only this component ends the effect for good; the item itself stays.
            Destroy(this);
        }
    }
