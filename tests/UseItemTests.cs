using System.Linq;
using UnityEngine;
using Xunit;

namespace Dream_Team_Mod.Tests;

public class UseItemTests
{
    private GameObject item, full, empty;
    private Sound use, reject;
    private ItemToggle toggle;

    /// <summary>A hurt or healthy player holds a potion or a pack of cookies, already spawned.</summary>
    private PlayerAvatar Holding(bool potion, int gameMode, int health)
    {
        PlayerAvatar player = LevelHost.Start(gameMode);
        player.playerHealth.health = health;
        item = Host.Item("Snack");
        toggle = item.AddComponent<ItemToggle>();
        item.AddComponent<ItemAttributes>();
        item.AddComponent<ItemEquippable>();
        item.AddComponent<NotValuableObject>();
        full = Host.Child(item, "Full");
        empty = Host.Child(item, "Empty");
        use = Host.Sound(item);
        reject = Host.Sound(item);
        if (potion)
        {
            ItemPotionHeal heal = item.AddComponent<ItemPotionHeal>();
            (heal.objetoLiquido, heal.soundUse, heal.soundReject) = (full, use, reject);
        }
        else
        {
            ItemConsumibleTransformable heal = item.AddComponent<ItemConsumibleTransformable>();
            (heal.modeloLleno, heal.modeloVacio, heal.soundUse, heal.soundReject) = (full, empty, use, reject);
        }
        // One frame lets the new components start before the player grabs the item.
        Simulation.Frame();
        player.physGrabber.Grab(item.GetComponent<PhysGrabObject>());
        return player;
    }

    [Theory]
    [InlineData(true, 0)]
    [InlineData(false, 0)]
    [InlineData(true, 1)]
    [InlineData(false, 1)]
    public void AHurtPlayerIsHealedOnceAndTheItemIsUsedUp(bool potion, int gameMode)
    {
        PlayerAvatar player = Holding(potion, gameMode, 50);
        // The item stays listed among the run's items until it is used up.
        Assert.Contains("Snack", StatsManager.instance.items);

        toggle.ToggleItem(true, player.photonView.ViewID);
        Simulation.Frame();
        // The potion heals 25 and the cookies 15, so 50 becomes 75 or 65.
        int healed = 50 + (potion ? 25 : 15);
        Assert.Equal(healed, player.playerHealth.health);
        Assert.False(full.activeSelf);
        Assert.True(empty.activeSelf);
        Assert.DoesNotContain("Snack", StatsManager.instance.items);
        Assert.True(use.Source.isPlaying);
        // A used item gains health and can no longer be equipped.
        Assert.True(item.GetComponent<NotValuableObject>().hasHealth);
        Assert.Null(item.GetComponent<ItemEquippable>());

        // Once used, the item ignores toggling off and never heals again, even after several
        // frames at low health.
        toggle.ToggleItem(false);
        Assert.True(toggle.toggleState);
        player.playerHealth.health = 10;
        Simulation.Frame(3);
        Assert.Equal(10, player.playerHealth.health);
    }

    [Theory]
    [InlineData(true, 0)]
    [InlineData(false, 0)]
    [InlineData(true, 1)]
    [InlineData(false, 1)]
    public void APlayerAtFullHealthIsRejectedAndTheItemReleasedAndPushedUp(bool potion, int gameMode)
    {
        PlayerAvatar player = Holding(potion, gameMode, 100);

        toggle.ToggleItem(true, player.photonView.ViewID);
        Simulation.Frame();
        Assert.True(reject.Source.isPlaying);
        Assert.False(use.Source.isPlaying);
        Assert.False(toggle.toggleState);
        Assert.False(item.GetComponent<PhysGrabObject>().grabbed);
        // A rejected item is let go and pushed up at 2 units per second.
        Assert.Equal(2f, item.GetComponent<Rigidbody>().velocity.y);
        Assert.True(full.activeSelf);
        // The potion is never given the empty child, so that child keeps the state it was created
        // in; the cookies hide their empty model.
        Assert.Equal(potion, empty.activeSelf);
        Assert.Contains("Snack", StatsManager.instance.items);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void NothingIsConsumedInTheShop(bool potion)
    {
        PlayerAvatar player = Holding(potion, 0, 50);
        // The shop flag is set after the grab, so it is read when the item is used.
        RunManager.instance.levelIsShop = true;

        toggle.ToggleItem(true, player.photonView.ViewID);
        Simulation.Frame();
        Assert.Equal(50, player.playerHealth.health);
        Assert.True(full.activeSelf);
        Assert.False(use.Source.isPlaying || reject.Source.isPlaying);
    }

    [Fact]
    public void WeaponAudioTogglePlayerPlaysAJitteredClipAndAlertsEnemiesOutsideItsCooldown()
    {
        PlayerAvatar player = LevelHost.Start(0);
        var weapon = new GameObject("Weapon");
        weapon.transform.position = new Vector3(4f, 0f, 0f);
        ItemToggle trigger = weapon.AddComponent<ItemToggle>();
        WeaponAudioTogglePlayer audio = weapon.AddComponent<WeaponAudioTogglePlayer>();
        audio.misAudios = new[] { new AudioClip(), new AudioClip() };
        Simulation.Frame();
        AudioSource source = weapon.GetComponent<AudioSource>();

        trigger.ToggleItem(true, player.photonView.ViewID);
        Assert.Contains(source.oneShots.Single().clip, audio.misAudios);
        // Each play jitters the pitch within 5 percent of normal.
        Assert.InRange(source.pitch, 0.95f, 1.05f);
        Assert.Equal((weapon.transform.position, 10f), EnemyDirector.instance.investigations.Single());

        // A toggle 0.5 s after the first plays nothing, and one 1.1 s after it plays again, so the
        // cooldown ends between those times.
        Simulation.Run(0.5f);
        trigger.ToggleItem(false);
        Assert.Single(source.oneShots);
        Simulation.Run(0.6f);
        trigger.ToggleItem(true);
        Assert.Equal(2, source.oneShots.Count);
    }

    [Fact]
    public void ItemUpgradeHealthSoundPlaysAndUpgradesTheTogglingPlayersHealthOneLevel()
    {
        LevelHost.Start(0);
        PlayerAvatar other = LevelHost.AddPlayer(false);
        var upgradeItem = new GameObject("Upgrade");
        ItemToggle used = upgradeItem.AddComponent<ItemToggle>();
        ItemUpgradeHealthSound upgrade = upgradeItem.AddComponent<ItemUpgradeHealthSound>();
        upgrade.CustomUpgradeSound = Host.Sound(upgradeItem);
        Simulation.Frame();

        // The upgrade goes to the player who toggled the item, not the local one, and only to that
        // player.
        used.ToggleItem(true, other.photonView.ViewID);
        upgrade.Upgrade();
        Assert.True(upgrade.CustomUpgradeSound.Source.isPlaying);
        Assert.Equal(1, StatsManager.instance.playerUpgradeHealth[other.steamID]);
        Assert.Single(StatsManager.instance.playerUpgradeHealth);
        Assert.Equal(120, other.playerHealth.maxHealth);
    }

    [Fact]
    public void ValueHundredIsWorthAHundredAtBothEnds()
    {
        ValueHundred value = ScriptableObject.CreateInstance<ValueHundred>();
        Assert.Equal((100f, 100f), (value.valueMin, value.valueMax));
    }
}
