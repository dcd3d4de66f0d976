/*
 * A captive character that a player frees by touching it. Start dresses the prisoner in the saved
 * style's sprites and colors and tints its particle effects to match. The first player trigger
 * shows the freed look and spawns a new character through CharacterHandler. It records this
 * object's index in the level so it is not released again. SetToReleased applies the same freed
 * look without spawning anything or playing the effect.
 */
using UnityEngine;

public class ReleasableChar : MonoBehaviour {

	public bool shouldNotTurnIntoMineInHardcoreMode;

	private bool releasedYet;

	public SpriteRenderer head;
	public SpriteRenderer prisonerHead;
	public SpriteRenderer mouth;
	public SpriteRenderer eyes;

	public Sprite faceHappy;
	public GameObject effect;
    public GameObject rope;

    private CharacterData randomCharacter;

    private ParticleSystem[] pSystems;

	void Start () {
        // The random character is picked once in Start, and the same one is spawned on release, so
        // its color matches the prisoner.
        randomCharacter = CharacterHandler.Instance.GetRandomCharacter();

        // Assign custom graphics to prisoner
        CharacterSyleData styleData =  SaveManager.Instance.GetGraphicsCollection().characterStyles[SaveManager.Instance.GetPlayerData().selectedCharacterStyleIndex];
        // Any textureModType other than the enum default swaps in the style sprite; otherwise the
        // prefab sprite stays.
        prisonerHead.sprite = styleData.releasableHead.textureModType != default(TextureModificationType) ? styleData.releasableHead.sprite : prisonerHead.sprite;
        eyes.sprite = styleData.eyes.textureModType != default(TextureModificationType) ? styleData.eyes.sprite : eyes.sprite;
        mouth.sprite = styleData.mouth.textureModType != default(TextureModificationType) ? styleData.mouth.sprite : mouth.sprite;

        // With color differences allowed, each part takes either the random character's color or
        // the style tint. Otherwise only the head is tinted, and eyes and mouth keep their color.
        if (styleData.allowColorDifference) {
            prisonerHead.color = styleData.colorAffectsHead ? randomCharacter.color : styleData.tintColor;
            eyes.color = styleData.colorAffectsEyes ? randomCharacter.color : styleData.tintColor;
            mouth.color = styleData.colorAffectsMouth ? randomCharacter.color : styleData.tintColor;
        } else {
            prisonerHead.color = styleData.tintColor;
        }
            

        pSystems = effect.GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem pSys in pSystems) {
            pSys.Stop();
            // Particles use the head's final RGB at 0.25 alpha, unless the style overrides the
            // splatter RGB, which still keeps that alpha.
            Color colorToSet = new Color(prisonerHead.color.r, prisonerHead.color.g, prisonerHead.color.b, 0.25f);

            if (styleData.overrideSplatterColor) {
                colorToSet = new Color(styleData.splatterColor.r, styleData.splatterColor.g, styleData.splatterColor.b, colorToSet.a);
            }

            pSys.GetComponent<ParticleSystemRenderer>().material.SetColor("_TintColor", colorToSet);
        }
	}

    void OnTriggerEnter2D (Collider2D other) {
        if (other.CompareTag("Player")) {
            // The flag and the disabled collider make sure only the first player contact releases
            // the character.
            if (!releasedYet) {
                releasedYet = true;

                // Disable collider
                GetComponent<BoxCollider2D>().enabled = false;

                // Set sprite
                head.sprite = faceHappy;
                // Disable prisoner head
                prisonerHead.enabled = false;
				prisonerHead.gameObject.SetActive (false);
                // Disable rope
                rope.SetActive(false);

                // Set Parent
                CharacterMover mover = other.GetComponent<CharacterMover>();
                // The new character inherits the player's direction, gravity and jetpack state at
                // the moment of contact.
                CharacterParams charParams = new CharacterParams(mover.runningDirection, mover.gravityInversed, mover.wearingJetpack, mover.usingJetpack);

                Vector2 initPos = new Vector2(transform.position.x, transform.position.y);

                // With a jetpack on, the spawn point is the player's position instead of the
                // prisoner's.
                if (charParams.wearingJetpack) {
                    initPos = new Vector2(other.transform.position.x, other.transform.position.y);
                }

                CharacterHandler.Instance.AddCharacter(initPos, randomCharacter, charParams);

                // Add character to deactivate ID - to avoid character beeing released next time
                GameStateController.Instance.alreadyReleasedCharIDs.Add(MapContainer.Instance.releasableCharacters.IndexOf(this));

                // Particle effect
                CharacterSyleData styleData = SaveManager.Instance.GetGraphicsCollection().characterStyles[SaveManager.Instance.GetPlayerData().selectedCharacterStyleIndex];

                foreach (ParticleSystem pSys in pSystems) {
                    pSys.Play();
                }
            }
        }
    }

	/// <summary>
	/// Same visual end state as a trigger release, but no character is spawned, nothing is recorded
	/// and no particles play.
	/// </summary>
	public void SetToReleased () { 
		releasedYet = true;
		prisonerHead.enabled = false;
		prisonerHead.gameObject.SetActive (false);
		rope.SetActive (false);
		head.sprite = faceHappy;
		// Disable collider
		GetComponent<BoxCollider2D>().enabled = false;
	}
}
