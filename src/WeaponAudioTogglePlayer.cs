using UnityEngine;

namespace Dream_Team_Mod;

/// <summary>
/// On each ItemToggle toggle, plays one random clip with slight pitch variation. On the host it
/// also alerts nearby enemies.
/// </summary>
public class WeaponAudioTogglePlayer : MonoBehaviour
{
    [Header("Lista de Audios Personalizados")]
    [Tooltip("Arrastra tus clips (.wav, .mp3) desde Unity")]
    public AudioClip[] misAudios = new AudioClip[] { };

    [Header("Componente de Audio")]
    public AudioSource audioSource;

    [Header("Ajustes de Audio y Cooldown")]
    [Range(0f, 1f)] public float volumen = 1.0f;
    [Range(0.0f, 0.3f)] public float variacionPitch = 0.05f; // Evita repetición robótica al variar el tono

    [Tooltip("Tiempo de espera en segundos entre cada reproducción para evitar solapamientos")]
    public float cooldownSonido = 1.0f;

    [Header("Alerta a Enemigos")]
    public float investigateRadius = 10f;

    private float ultimoTiempoSonido = 0f; // Registra cuándo se reprodujo el último audio
    private ItemToggle itemToggle;

    private void Start()
    {
        itemToggle = GetComponent<ItemToggle>();

        if (audioSource == null)
            audioSource = GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();

        // Full 3D blend, so the sound is heard from the item's position.
        audioSource.spatialBlend = 1f;
        audioSource.playOnAwake = false;

        // Forzamos a que el cooldown no afecte al primer uso del arma
        ultimoTiempoSonido = -cooldownSonido;

        if (itemToggle != null)
        {
            itemToggle.onToggle.AddListener(OnItemToggled);
        }
    }

    private void OnDestroy()
    {
        if (itemToggle != null)
        {
            itemToggle.onToggle.RemoveListener(OnItemToggled);
        }
    }

    private void OnItemToggled()
    {
        // With an empty clip list a toggle does nothing: no cooldown and no alert.
        if (misAudios == null || misAudios.Length == 0) return;

        // --- LÓGICA DE COOLDOWN ---
        // Comparamos el tiempo actual de la partida con el cronómetro registrado
        if (Time.time - ultimoTiempoSonido < cooldownSonido)
        {
            // Si no ha pasado el tiempo del cooldown, cancelamos la ejecución completa
            return;
        }

        // Actualizamos el cronómetro al momento exacto del disparo/toggle
        ultimoTiempoSonido = Time.time;

        // --- REPRODUCCIÓN DE AUDIO ---
        int indiceAleatorio = Random.Range(0, misAudios.Length);
        AudioClip clipElegido = misAudios[indiceAleatorio];

        if (clipElegido != null && audioSource != null)
        {
            // Aplicamos el jitter en el pitch
            audioSource.pitch = 1.0f + Random.Range(-variacionPitch, variacionPitch);

            // Reproducimos el audio completo personalizado
            audioSource.PlayOneShot(clipElegido, volumen);

            // Propagación del alerta a los enemigos cercanos
            if (investigateRadius > 0f && SemiFunc.IsMasterClientOrSingleplayer() && EnemyDirector.instance != null)
            {
                EnemyDirector.instance.SetInvestigate(transform.position, investigateRadius, false);
            }
        }
    }
}
