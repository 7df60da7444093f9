using UnityEngine;

namespace Dream_Team_Mod;

/// <summary>
/// Plays the sound once per uninterrupted fall. Slowing down or hitting something starts a new
/// count.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class ObjetoCaidaLibreAudio : MonoBehaviour
{
    [Header("Sonido")]
    [Tooltip("Audio que se reproducirá al caer durante el tiempo especificado")]
    public Sound sonidoCaida;

    [Header("Configuración de Caída")]
    [Tooltip("Tiempo cayendo (en segundos) necesario para activar el sonido")]
    public float tiempoCaidaRequerido = 1f;
    
    [Tooltip("Velocidad vertical mínima (hacia abajo, valor negativo) para considerar que está cayendo")]
    public float velocidadCaidaMinima = -2f;

    private Rigidbody rb;
    private float tiempoCayendoActual = 0f;
    private bool sonidoReproducido = false;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void Update()
    {
        // Verificamos si el objeto está cayendo hacia abajo
        if (rb.velocity.y < velocidadCaidaMinima)
        {
            // At 60 fps the default 1 s needs about 60 frames in a row below -2.
            tiempoCayendoActual += Time.deltaTime;
            
            // Si ha estado cayendo el tiempo requerido y aún no ha sonado
            if (tiempoCayendoActual >= tiempoCaidaRequerido && !sonidoReproducido)
            {
                ReproducirSonidoCaida();
            }
        }
        else
        {
            // Resetear si el objeto deja de caer (se queda quieto o se mueve horizontalmente)
            // Esto asegura que solo suene en caída libre continua
            tiempoCayendoActual = 0f;
            sonidoReproducido = false; 
        }
    }

    private void ReproducirSonidoCaida()
    {
        // This is marked before playing, so a missing sound still counts as played for this fall.
        sonidoReproducido = true; // Impedir múltiples reproducciones simultáneas
        
        if (sonidoCaida != null)
        {
            sonidoCaida.Play(transform.position, 1f, 1f, 1f, 1f);
        }
    }
    
    /// <summary>
    /// After a bounce, the next fall must last the full required time again.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        // Reiniciamos el cronómetro al impactar
        tiempoCayendoActual = 0f;
        sonidoReproducido = false;
    }
}
