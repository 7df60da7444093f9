// Stand-in for the game's item classes that the plug-in's components build on: Trap, PhysGrabObject,
// PhysGrabber, Sound, ItemToggle, ItemAttributes, ItemEquippable, NotValuableObject,
// ParticleScriptExplosion and Value.
using System;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Events;

public class Trap : MonoBehaviour
{
    public PhysGrabObject physGrabObject;
    public PhotonView photonView;
    public bool trapTriggered;
    public bool trapActive;

    public virtual void Start()
    {
        physGrabObject = GetComponent<PhysGrabObject>();
        photonView = GetComponent<PhotonView>();
    }

    public virtual void Update() { }
}

[RequireComponent(typeof(Rigidbody))]
public class PhysGrabObject : MonoBehaviour
{
    public bool grabbed;
    public bool dead;
    public List<PhysGrabber> playerGrabbing = new List<PhysGrabber>();
    public Vector3 centerPoint;
    public Rigidbody rb;

    private void Awake() => rb = GetComponent<Rigidbody>();

    private void Update() => centerPoint = transform.position;
}

public class PhysGrabber : MonoBehaviour
{
    private PhysGrabObject grabbedObject;

    public bool isLocal;
    public PhotonView photonView;

    private void Awake() => photonView = GetComponent<PhotonView>();

    /// <summary>Stand-in only: the player's grab input.</summary>
    public void Grab(PhysGrabObject target)
    {
        grabbedObject = target;
        target.playerGrabbing.Add(this);
        target.grabbed = true;
    }

    public void ReleaseObject(int photonViewID, float disableTimer = 0.1f)
    {
        if (grabbedObject is null) return;
        grabbedObject.playerGrabbing.Remove(this);
        grabbedObject.grabbed = grabbedObject.playerGrabbing.Count > 0;
        grabbedObject = null;
    }

    [PunRPC]
    private void ReleaseObjectRPC(bool physGrabEnded, float disableTimer, int photonViewID) => ReleaseObject(photonViewID, disableTimer);
}

/// <summary>A sound asset: Play plays one of Sounds on Source, or on a new AudioSource at the position.</summary>
public class Sound
{
    public AudioClip[] Sounds = new AudioClip[0];
    public AudioSource Source;

    public AudioSource Play(Vector3 position, float volumeMultiplier = 1f, float falloffMultiplier = 1f, float offscreenVolumeMultiplier = 1f, float offscreenFalloffMultiplier = 1f)
    {
        AudioSource source = Source;
        if (source == null)
        {
            source = new GameObject("Sound").AddComponent<AudioSource>();
            source.transform.position = position;
        }
        if (Sounds.Length > 0) source.clip = Sounds[UnityEngine.Random.Range(0, Sounds.Length)];
        source.Play();
        return source;
    }

    public void Stop()
    {
        if (Source != null) Source.Stop();
    }
}

public class ItemToggle : MonoBehaviour
{
    private bool disabled;

    public bool toggleState;
    public int playerTogglePhotonID;
    public UnityEvent onToggle = new UnityEvent();

    /// <summary>What a player's use of the item does; player is the toggling player's view ID.</summary>
    public void ToggleItem(bool toggle, int player = -1)
    {
        if (disabled) return;
        toggleState = toggle;
        if (player != -1) playerTogglePhotonID = player;
        onToggle.Invoke();
    }

    public void ToggleDisable(bool disable) => disabled = disable;
}

public class ItemAttributes : MonoBehaviour
{
    public string instanceName;
    public bool uiDisabled;

    /// <summary>The spawned item joins the run's items under its instance name.</summary>
    private void Start()
    {
        instanceName ??= gameObject.name;
        StatsManager.instance.items.Add(instanceName);
    }

    public void DisableUI(bool disable) => uiDisabled = disable;
}

public class ItemEquippable : MonoBehaviour { }

public class NotValuableObject : MonoBehaviour
{
    public bool hasHealth;
}

public class ParticleScriptExplosion : MonoBehaviour
{
    /// <summary>Hurts the players within size by damage and pushes the bodies there away from the centre.</summary>
    public void Spawn(Vector3 position, float size, int damage, int enemyDamage, float forceMulti = 1f, bool onlyParticleEffect = false, bool disableSound = false, float shakeMultiplier = 1f)
    {
        foreach (PlayerAvatar player in GameDirector.instance.PlayerList)
        {
            if (Vector3.Distance(player.transform.position, position) <= size)
            {
                player.playerHealth.health = Math.Max(0, player.playerHealth.health - damage);
            }
        }
        foreach (Collider hit in Physics.OverlapSphere(position, size))
        {
            if (hit.attachedRigidbody != null) hit.attachedRigidbody.AddExplosionForce(damage * forceMulti, position, size);
        }
    }
}

public class Value : ScriptableObject
{
    public float valueMin;
    public float valueMax;
}
