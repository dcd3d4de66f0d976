/// <summary>
/// In-app purchase products, with none first as the default zero value, grouped by line into
/// unlocks, level unlocks, candy packs, boosts and cloverfield.
/// </summary>
public enum eIAP {
    none,
    evilHeroes, allCustoms,
    freeCheckpoint, candyDoubler,
    unlockAllLevels, earlyUnlockAntigravity, earlyUnlockJatpack, earlyUnlockMirror, earlyUnlockMixed, earlyUnlockSpeed,
    candyPackSmall, candyPackMedium, candyPackLarge,
    candyMagnet, helmet, tripleJump, twins, allBoost,
    cloverfield
}
