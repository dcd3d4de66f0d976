/*
 * Carries the mover's running direction, gravity inversion and jetpack state, captured when a
 * released character is spawned.
 */
using UnityEngine;

public class CharacterParams {

    public int runningDirection;
    public bool withInversedGravity;
    public bool wearingJetpack;
    public bool usingJetpack;

    public CharacterParams (int runningDir, bool withInvGrav, bool wearingJp, bool usingJp) {
        runningDirection = runningDir;
        withInversedGravity = withInvGrav;
        wearingJetpack = wearingJp;
        usingJetpack = usingJp;
    }
}
