// Stand-in for the game's managers and players: SemiFunc, GameManager, RunManager, StatsManager,
// GameDirector with its camera shake, EnemyDirector, PunManager, PlayerAvatar, PlayerHealth and
// PlayerController. LevelHost is stand-in only: it starts a level as the game does.
using System;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

public static class SemiFunc
{
    public static bool IsMultiplayer() => GameManager.instance.gameMode == 1;
    public static bool IsMasterClientOrSingleplayer() => !IsMultiplayer() || PhotonNetwork.IsMasterClient;

    /// <summary>True in singleplayer, and in multiplayer for a call sent by the master client.</summary>
    public static bool MasterOnlyRPC(PhotonMessageInfo info) => !IsMultiplayer() || (info.Sender != null && info.Sender.IsMasterClient);

    public static bool RunIsShop() => RunManager.instance.levelIsShop;
    public static PlayerAvatar PlayerAvatarGetFromPhotonID(int photonID) => GameDirector.instance.PlayerList.Find(p => p.photonView.ViewID == photonID);
    public static string PlayerGetSteamID(PlayerAvatar player) => player.steamID;
}

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    /// <summary>0 singleplayer, 1 multiplayer.</summary>
    public int gameMode;

    private void Awake() => instance = this;
}

public class RunManager : MonoBehaviour
{
    public static RunManager instance;
    public bool levelIsShop;

    private void Awake() => instance = this;
}

public class StatsManager : MonoBehaviour
{
    public static StatsManager instance;
    public List<string> items = new List<string>();
    public Dictionary<string, int> playerUpgradeHealth = new Dictionary<string, int>();

    private void Awake() => instance = this;

    public void ItemRemove(string instanceName) => items.Remove(instanceName);
}

public class GameDirector : MonoBehaviour
{
    public static GameDirector instance;
    public List<PlayerAvatar> PlayerList = new List<PlayerAvatar>();
    public CameraShake CameraImpact = new CameraShake();

    private void Awake() => instance = this;
}

public class CameraShake
{
    public int shakes;

    public void ShakeDistance(float strength, float distanceMin, float distanceMax, Vector3 position, float time) => shakes++;
}

public class EnemyDirector : MonoBehaviour
{
    public static EnemyDirector instance;
    public List<(Vector3 position, float radius)> investigations = new List<(Vector3 position, float radius)>();

    private void Awake() => instance = this;

    public void SetInvestigate(Vector3 position, float radius, bool pathfindOnly = false) => investigations.Add((position, radius));
}

public class PunManager : MonoBehaviour
{
    public static PunManager instance;

    private void Awake() => instance = this;

    /// <summary>Each level raises the player's max health and health by 20.</summary>
    public void UpgradePlayerHealth(string steamID, int amount)
    {
        StatsManager.instance.playerUpgradeHealth.TryGetValue(steamID, out int level);
        StatsManager.instance.playerUpgradeHealth[steamID] = level + amount;
        PlayerAvatar player = GameDirector.instance.PlayerList.Find(p => p.steamID == steamID);
        if (player)
        {
            player.playerHealth.maxHealth += 20 * amount;
            player.playerHealth.health += 20 * amount;
        }
    }
}

public class PlayerAvatar : MonoBehaviour
{
    public PhotonView photonView;
    public PhysGrabber physGrabber;
    public PlayerHealth playerHealth;
    public bool isLocal;
    public string steamID;

    private void Awake()
    {
        photonView = GetComponent<PhotonView>();
        physGrabber = GetComponent<PhysGrabber>();
        playerHealth = GetComponent<PlayerHealth>();
        steamID = "steam" + photonView.ViewID;
        GameDirector.instance.PlayerList.Add(this);
    }
}

public class PlayerHealth : MonoBehaviour
{
    public int health = 100;
    public int maxHealth = 100;

    public void HealOther(int healAmount, bool effect) => health = Math.Min(health + healAmount, maxHealth);
}

public class PlayerController : MonoBehaviour
{
    private void Start() => Debug.Log($"{this} started");
}

public static class LevelHost
{
    /// <summary>Clears the scene, sets up the managers for gameMode (0 singleplayer, 1 multiplayer, the
    /// local client being the master) and adds the local player.</summary>
    public static PlayerAvatar Start(int gameMode)
    {
        Simulation.Clear();
        PhotonNetwork.LocalPlayer = new Player(true);
        var managers = new GameObject("Managers");
        managers.AddComponent<GameManager>().gameMode = gameMode;
        managers.AddComponent<RunManager>();
        managers.AddComponent<StatsManager>();
        managers.AddComponent<GameDirector>();
        managers.AddComponent<EnemyDirector>();
        managers.AddComponent<PunManager>();
        return AddPlayer(true);
    }

    /// <summary>A player joins; only the local one has the PlayerController.</summary>
    public static PlayerAvatar AddPlayer(bool isLocal)
    {
        var player = new GameObject("Player");
        player.AddComponent<PhotonView>();
        player.AddComponent<PhysGrabber>().isLocal = isLocal;
        player.AddComponent<PlayerHealth>();
        PlayerAvatar avatar = player.AddComponent<PlayerAvatar>();
        avatar.isLocal = isLocal;
        if (isLocal) player.AddComponent<PlayerController>();
        return avatar;
    }
}
