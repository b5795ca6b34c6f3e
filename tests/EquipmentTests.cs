/*
 * Checks how the equip slots of Man hold, drop and retake items. The first frame swaps the prefab
 * references for instances under weaponSite and shieldSite, and E and Q drop them as WeaponPickup
 * and ShieldPickup objects. A pickup hands its weapon over on contact only when the hand is empty.
 * Where only contact matters, setting the transform replaces walking.
 */
using UnityEngine;
using Xunit;

public class EquipmentTests
{
    [Fact]
    public void DroppedItemsAreTakenBackOnlyAfterLeavingThem()
    {
        Man man = Play.Player();
        GameObject swordPrefab = man.equip.weapon;
        Play.Frames(1);
        Assert.NotSame(swordPrefab, man.equip.weapon);
        Assert.Same(man.equip.weaponSite, man.equip.weapon.transform.parent);
        Assert.Same(man.equip.shieldSite, man.equip.shield.transform.parent);

        // Pressing E and Q on the same frame leaves one pickup of each kind at the player.
        // Standing on them for ten more frames does not take them back.
        Play.Frames(1, KeyCode.E, KeyCode.Q);
        Assert.True(man.equip.weapon == null && man.equip.shield == null);
        Assert.Single(Play.All<WeaponPickup>());
        Assert.Single(Play.All<ShieldPickup>());
        Play.Frames(10);
        Assert.True(man.equip.weapon == null && man.equip.shield == null);

        // Walking 30 frames back and 30 frames forward leaves the drops and re-enters them, and
        // only then are they taken again.
        Play.Frames(30, KeyCode.S);
        Play.Frames(30, KeyCode.W);
        Assert.NotNull(man.equip.weapon.GetComponent<Weapon>());
        Assert.NotNull(man.equip.shield.GetComponent<Shield>());
        Assert.Empty(Play.All<WeaponPickup>());
        Assert.Empty(Play.All<ShieldPickup>());
    }

    [Fact]
    public void PickupsSpinAndGiveTheirItemOnlyToAnEmptyHand()
    {
        Man man = Play.Player();
        WeaponPickup pickup = Stage.Part("SwordPickup", new Vector3(0, 1, 3), Vector3.one).AddComponent<WeaponPickup>();
        Stage.Box(pickup.gameObject, true);
        pickup.weapon = man.equip.weapon;
        Pickup coin = Stage.Part("Coin", new Vector3(3, 1, 0), Vector3.one).AddComponent<Pickup>();
        Stage.Box(coin.gameObject, true);
        coin.item = man.equip.shield;
        Play.Frames(10);
        // The pickup turns 0.9 degrees a frame, so it reaches 9 degrees after ten frames, compared
        // to two decimals.
        Assert.Equal(9, pickup.transform.eulerAngles.y, 2);

        GameObject held = man.equip.weapon;
        man.transform.position = new Vector3(0, 1, 3);
        Play.Frames(1);
        Assert.Same(held, man.equip.weapon);
        Assert.True(pickup != null);
        // SetWeapon refuses while a weapon is held, which is also why touching the pickup left the
        // held sword in place.
        Assert.False(man.equip.SetWeapon(pickup.weapon));

        man.transform.position = new Vector3(0, 1, 6);
        // Dropping with E away from the pickup empties the hand. Coming back then takes the
        // pickup's sword and destroys the pickup.
        Play.Frames(1, KeyCode.E);
        man.transform.position = new Vector3(0, 1, 3);
        Play.Frames(1);
        Assert.True(pickup == null);
        Assert.NotSame(held, man.equip.weapon);
        Assert.NotNull(man.equip.weapon.GetComponent<Weapon>());

        man.transform.position = new Vector3(3, 1, 0);
        Play.Frames(1);
        // The plain Pickup carrying a shield is destroyed on touch even though the player still
        // holds a shield.
        Assert.True(coin == null);
    }
}
