/*
 * Runs the lucky spin panel: spending one clover spins a wheel to a weighted random prize, then
 * grants it, saves and plays fireworks. Start builds a 10,000-entry table in which each prize
 * index appears as many times as its weight. SpinWheel draws one entry, animates the wheel over
 * seven seconds to that prize's 45-degree sector and then calls GiveRandomGift. The same prize
 * index selects the wheel angle, the reward case, the fireworks and the analytics name.
 * CheckClover keeps the candy and clover counters, the pulsing clover icon and the wheel material
 * in step with the saved player data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SmartLocalization;
using System.Linq;
using System;

public class SpinPanelController : GummyGuiPanel
{

	public Text spinButtonText;
	public GameObject spinWheel;
	public Text totalCandy;
	public AnimationCurve animationCurve;
	private int selectedRandomGift;
	private Button [] buttonsArray;
	public Material material;
	public Image spinWheelImage;
	public Image spinButtonImage;
	public Image cloverImage;

	/// <summary>
	/// Index k is the wheel angle for prize k, at 45 degrees per sector. The ninth entry, 360, lets
	/// a right-hand spin look up 8 minus k, so prize 0 maps to 360 and lands on the same sector as
	/// 0.
	/// </summary>
	private float [] angleValues = new float [ 9 ] { 0.0f, 45.0f, 90.0f, 135.0f, 180.0f, 225.0f, 270.0f, 315.0f, 360.0f };
	/// <summary>
	/// Analytics names, one per prize index, in the same order as the reward switch.
	/// </summary>
	private string[] spinGifts = new string[ 8 ] { "clover","duplicator", "candy50",  "triplejump", "candy150", "magnet", "jackpot", "helmet" };
	public GameObject background;

	private List<int> randomRange = new List<int>();

	private void Awake ( ) {

		// The backdrop is shown only when an object named gameController exists in the scene.
		if ( GameObject.Find ( "gameController" ) )
			background.SetActive ( true );
		else background.SetActive ( false );

	}

	private void Start ( ) {
		buttonsArray = this.gameObject.GetComponentsInChildren<Button> ( );

		randomRange = new List<int> ( );
		// The weights add up to 10,000, so each prize's chance is its weight over 10,000. For
		// example, the 30 entries of prize 6 give 0.30%, and the 3,000 entries of prize 5 give
		// 30%.
		AddToList ( 0,725 );
		AddToList ( 1, 750 );
		AddToList ( 2, 1050 );
		AddToList ( 3, 950 );
		AddToList ( 4, 500 );
		AddToList ( 5, 3000 );
		AddToList ( 6, 30 );
		AddToList ( 7, 2995 );
	}

	void AddToList ( int number, int weight ) {
		for ( int i = 0; i < weight; i++ ) {
			randomRange.Add ( number );
		}
	}

	/// <summary>
	/// Creates the opened animation.
	/// </summary>
	protected override void StartOpenedAnimation ( ) {
		base.StartOpenedAnimation ( );
	}

	/// <summary>
	/// Raises the opened event.
	/// </summary>
	/// <param name="messages">Messages.</param>
	/// 
	protected internal override void OnOpened ( Dictionary<object, object> messages ) {
		base.OnOpened ( messages );
		CheckClover ( );

	}

	/// <summary>
	/// Raises the will closed event.
	/// </summary>
	protected internal override void OnWillClosed ( string id ) {
		base.OnWillClosed ( id );
	}

	private void OnEnable ( ) {
		// The wheel is reset to no rotation before the clover count is refreshed.
		spinWheel.transform.localRotation = Quaternion.identity;
		CheckClover ( );
	}

	/// <summary>
	/// Simulates a million draws with the same chances as percentages, then logs how often each
	/// prize came up and the time taken. The weights are sorted ascending and walked as a running
	/// sum: with a draw of 0.2 the first sorted weight, 0.30, already covers it, and the lookup by
	/// value maps 0.30 back to prize 6. That lookup needs all eight weights to differ.
	/// </summary>
	private void WeightedRandom ( ) {
		System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch ( );
		sw.Start ( );

		// list for the frequency report
		List<int> frequency = new List<int> ( new int [ 8 ] );
		Dictionary<int, float> weights = new Dictionary<int, float> ();
		weights.Add ( 0, 7.25f );
		weights.Add ( 1, 7.5f);
		weights.Add ( 2, 10.5f);
		weights.Add ( 3, 9.5f);
		weights.Add ( 4, 5.0f);
		weights.Add ( 5, 30.0f );
		weights.Add ( 6, 0.30f);
		weights.Add ( 7, 29.950f );
		float [] weight = new float [ 8 ];
		// populate the array
		for ( int i = 0; i < weight.Length; i++ ) {
			weight [ i ] = weights [ i ];
		}
		Array.Sort ( weight);
		float sum = 0.0f;
		for ( int i = 0; i < weight.Length; i++ ) {
			sum += weight [ i ];
		}
		int gift = 0;
		// spin a 1,000,000 times
		for ( int iter = 0; iter < 1000000; iter++ ) {
			float rand = UnityEngine.Random.Range ( 0.0f, sum );
			float accumulatedSum = 0.0f;
			for ( int i = 0; i < weight.Length; i++ ) {
				accumulatedSum += weight [ i ];
				if ( accumulatedSum >= rand ) {
					//look up which key it was, increment its count and end the weighted random loop
					var item = weights.FirstOrDefault(x => x.Value == weight [i]);
					gift = item.Key;
					frequency [gift]++;
					break;
				}
			}
		}
		// print output
		for ( int i = 0; i < 8; i++ ) {
			Logger.Log ( "Figyelni: chances: " + i +": " + frequency [ i ] );
		}
		sw.Stop ( );
		Logger.Log ( "Figyelni: WeightedRandom Time taken: " + sw.Elapsed );
		sw.Reset ( );

	}

	/// <summary>
	/// Gives the random gift.
	/// </summary>
	private void GiveRandomGift ( int gift ) {

		// Every prize message starts with a randomly chosen localized congratulation line in large
		// yellow text, followed by the prize-specific line.
		string message = "<size=170><color=#ffff00ff>" + LanguageManager.Instance.GetTextValue ( MessageVariants.congratulationVariants [ UnityEngine.Random.Range ( 0, MessageVariants.congratulationVariants.Length ) ] ) + "</color></size>\n";

		switch ( gift ) {
			case 0:  //clover
				message += LanguageManager.Instance.GetTextValue ( "Message.RecievedClover" );
				GummyPanelManager.Instance.OpenMessagePopup ( message, MessagePopupController.CharacterImageType.Positive, MessagePopupController.IconType.Clover, "x 1" );
				SaveManager.Instance.GetPlayerData ( ).totalClover += 1;
				break;
			case 1: //twins
				message += LanguageManager.Instance.GetTextValue ( "Message.RecievedCharacterDuplicator" );
				GummyPanelManager.Instance.OpenMessagePopup ( message, MessagePopupController.CharacterImageType.Positive, MessagePopupController.IconType.IconTwins, "x 1" );
				SaveManager.Instance.GetPlayerData ( ).twinsIAP += 1;
				break;
			case 2:
				message += LanguageManager.Instance.GetTextValue ( "Message.RecievedCandy" );
				GummyPanelManager.Instance.OpenMessagePopup ( message, MessagePopupController.CharacterImageType.EatingCandy, MessagePopupController.IconType.IconCandy, "x 50" ); ;
				SaveManager.Instance.GetPlayerData ( ).totalCandies += 50;
				break;
			case 3:
				message += LanguageManager.Instance.GetTextValue ( "Message.RecievedTripleJump" );
				GummyPanelManager.Instance.OpenMessagePopup ( message, MessagePopupController.CharacterImageType.Positive, MessagePopupController.IconType.IconTriple, "x 2" );
				SaveManager.Instance.GetPlayerData ( ).tripleJumpsIAP += 2;
				break;
			case 4:
				message += LanguageManager.Instance.GetTextValue ( "Message.RecievedCandy" );
				GummyPanelManager.Instance.OpenMessagePopup ( message, MessagePopupController.CharacterImageType.EatingCandy, MessagePopupController.IconType.IconCandy, "x 150" ); ;
				SaveManager.Instance.GetPlayerData ( ).totalCandies += 150;
				break;
			case 5:
				message += LanguageManager.Instance.GetTextValue ( "Message.RecievedCandyMagnet" );
				GummyPanelManager.Instance.OpenMessagePopup ( message, MessagePopupController.CharacterImageType.Positive, MessagePopupController.IconType.IconMagnet, "x 2" );
				SaveManager.Instance.GetPlayerData ( ).candyMagnetsIAP += 2;
				break;
			case 6:
				message += LanguageManager.Instance.GetTextValue ( "Message.RecievedJackpot" );
				GummyPanelManager.Instance.OpenMessagePopup ( message, MessagePopupController.CharacterImageType.EatingCandy, MessagePopupController.IconType.IconCandy, "x 10000" ); ;
				SaveManager.Instance.GetPlayerData ( ).totalCandies += 10000;
				break;
			case 7:
				message += LanguageManager.Instance.GetTextValue ( "Message.RecievedHelmet" );
				GummyPanelManager.Instance.OpenMessagePopup ( message, MessagePopupController.CharacterImageType.Positive, MessagePopupController.IconType.IconHelmet, "x 1" );
				SaveManager.Instance.GetPlayerData ( ).helmetIAP += 1;
				break;
			default:
				Logger.Log ( "Nincs ilyen ajándék!" ); ;
				break;
		}

		// Saving after the switch stores the prize; CheckClover then refreshes the candy and
		// clover counters and the coin total.
		SaveManager.Instance.Save ( );
		CheckClover ( );
		StartCoroutine ( PlayFireWorks ( gift ));

		Dictionary<string, string> eventParameters = new Dictionary<string,string> ();
		// The event names the prize and the player's total clovers spent so far.
		eventParameters.Add ( "gift", spinGifts[gift]);
		eventParameters.Add ( "totalCloverUsed", SaveManager.Instance.GetPlayerData ( ).totalCloverUsed.ToString());
		AnalyticsManager.LogEvent ( "SpunWheelOfFortune", eventParameters );
	}

	public List<GameObject> fireworkJackpot;
	public GameObject fireworks;

	/// <summary>
	/// Waits half a second, then keeps the fireworks running until no popup is on top, checking
	/// every 0.1 seconds, so they last as long as the prize message. The jackpot, prize 6, fires
	/// each jackpot particle system in shuffled order 0.3 seconds apart; any other prize plays the
	/// single fireworks system.
	/// </summary>
	IEnumerator PlayFireWorks ( int gift) {

		yield return new WaitForSeconds ( 0.5f );
		if ( gift == 6 ) {
			SetRandomOrder ( );
			for ( int i = 0; i < randomOrder.Count; i++ ) {
				fireworkJackpot [ randomOrder [ i ] ].transform.GetComponent<ParticleSystem> ( ).Play ( true );

				yield return new WaitForSeconds ( 0.3f );
			}
			while ( GummyPanelManager.Instance.GetTopPopup ( ) != null ) {
				yield return new WaitForSeconds ( 0.1f );
			}
			for ( int i = 0; i < fireworkJackpot.Count; i++ ) {
				fireworkJackpot [ i ].transform.GetComponent<ParticleSystem> ( ).Stop ( true );
			}
		}
		else {
			fireworks.transform.GetComponent<ParticleSystem> ( ).Play (true);
			while ( GummyPanelManager.Instance.GetTopPopup ( ) != null ) {
				yield return new WaitForSeconds ( 0.1f );
			}

			fireworks.transform.GetComponent<ParticleSystem> ( ).Stop ( true );
		}
		yield break;
	}

	/// <summary>
	/// Builds a random permutation of the jackpot firework indexes by drawing without replacement.
	/// With three systems the pool starts as 0, 1, 2; a draw at position 1 takes 1 and leaves 0, 2,
	/// and so on until every index is used once.
	/// </summary>
	private void SetRandomOrder () {
		randomOrder = new List<int> ();
		List<int> usableRandomOrder = new List<int> ();
		for ( int j = 0; j < fireworkJackpot.Count; j++ ) {
			usableRandomOrder.Add ( j );
		}

		int processingIndex = 0;
		while ( randomOrder.Count != fireworkJackpot.Count ) {
			processingIndex = UnityEngine.Random.Range ( 0, usableRandomOrder.Count );
			randomOrder.Add ( usableRandomOrder[processingIndex] );
			usableRandomOrder.RemoveAt ( processingIndex );
		}
	}

	/// <summary>
	/// Button to Spin wheel. Gives a random value;.
	/// </summary>
	public void ButtonSpinWheelWithDirection ( bool left ) {
		// A spin needs at least one clover; otherwise a popup offers a close button and a shop
		// button.
		if ( SaveManager.Instance.GetPlayerData ( ).totalClover > 0 ) {
			StartCoroutine ( SpinWheel ( left ) );
		}
		else {
			GummyPanelManager.Instance.OpenMessagePopup ( LanguageManager.Instance.GetTextValue ( "Message.NoClover" ), MessagePopupController.CharacterImageType.Negative, new MessagePopupController.ButtonType [ 2 ] { MessagePopupController.ButtonType.Close, MessagePopupController.ButtonType.ShopMiddle }, MessagePopupController.IconType.None );
		}
	}

	public void ButtonSpinWheel ( ) {

	}
	private List<int> randomOrder;
	/// <summary>
	/// Spins the wheel. Also Creates the Message that shows what was completed.
	/// </summary>
	/// <returns>The wheel.</returns>
	private IEnumerator SpinWheel ( bool left = true ) {
		// Clover watching and the panel's buttons stay off until the prize is given, so the
		// buttons cannot start another spin mid-animation. The clover is taken and counted as used
		// up front, before the prize is drawn.
		PluginManager.canWatchForClover = false;
		ButtonActivator ( false );

		SaveManager.Instance.GetPlayerData ( ).totalClover -= 1;
		SaveManager.Instance.GetPlayerData ( ).totalCloverUsed++;

		AchievementManager.IncrementalAchievements ( 9 );

		spinButtonText.text = SaveManager.Instance.GetPlayerData ( ).totalClover.ToString ( );
		selectedRandomGift = randomRange [ UnityEngine.Random.Range ( 0, randomRange.Count ) ];
		Logger.Log ( "Figyelni: selectedRandomGift: " + selectedRandomGift );
		cloverImage.gameObject.GetComponent<PulsingAnimation> ( ).enabled = false;
		float timer = 0.0f;
		float time = 7.0f;
		float startAngle = spinWheel.transform.eulerAngles.z;
		float maxAngle;
		if ( left ) {
			// Random.Range with integers excludes the upper bound, so the wheel makes 10 or 11
			// full turns. Left spins end at 360n + 45k and right spins at -(360n + 360 - 45k),
			// which is the same sector. For prize 2 with n = 10, that is 3690 degrees left or
			// -3870 right, both 90 modulo 360.
			maxAngle = 360 * UnityEngine.Random.Range ( 10, 12 ) + angleValues [ selectedRandomGift ];
		}
		else {
			maxAngle = -1 * ( 360 * UnityEngine.Random.Range ( 10, 12 ) + angleValues [ 8 - selectedRandomGift ] );
		}
		// Subtracting the start angle here and adding it back each frame makes the wheel finish at
		// the absolute target angle, whatever rotation it started from.
		maxAngle -= startAngle;
		float lastAngleSoundWasPlayed = 0;
		while ( timer < time ) {
			// The curve maps the elapsed fraction of the seven seconds to the fraction of the
			// total turn, which shapes the wheel's speed over time.
			float angle = maxAngle * animationCurve.Evaluate ( timer / time );
			spinWheel.transform.eulerAngles = new Vector3 ( 0.0f, 0.0f, angle + startAngle );

			timer += UnityEngine.Time.deltaTime;

			// A click sound plays each time the wheel has turned at least 30 degrees since the
			// last click.
			if ( Mathf.Abs ( angle - lastAngleSoundWasPlayed ) >= 30 ) {
				lastAngleSoundWasPlayed = angle;
				SoundManager.Instance.CreateOneShot ( AudioConfigDatabase.Instance.spinWheelClikcSound );
			}

			yield return null;
		}

		// Snaps to the exact target, because the last frame evaluated the curve at a fraction
		// below 1.
		spinWheel.transform.eulerAngles = new Vector3 ( 0.0f, 0.0f, maxAngle + startAngle );
		yield return new WaitForSeconds ( 0.5f );

		ButtonActivator ( true );

		GiveRandomGift ( selectedRandomGift );

		PluginManager.canWatchForClover = true;
		yield break;
	}

	public void CheckClover ( ) {
		// Returns early when no SaveManager exists, leaving the texts as they are.
		if ( SaveManager.Instance == null ) return;
		totalCandy.text = SaveManager.Instance.GetPlayerData ( ).totalCandies.ToString ( );
		spinButtonText.text = SaveManager.Instance.GetPlayerData ( ).totalClover.ToString ( );
		// When a CharacterHandler exists, its coin count is synced to the saved candies and the
		// game state is told about the change.
		if ( CharacterHandler.Instance != null ) {
			CharacterHandler.Instance.Coins = SaveManager.Instance.GetPlayerData ( ).totalCandies;
			GameStateController.Instance.OnCandyChange ( CharacterHandler.Instance.Coins );
		}

		// With clovers available the icon pulses and the images use their default material. With
		// none, the pulse stops and the assigned material is applied to all three images.
		if ( SaveManager.Instance.GetPlayerData ( ).totalClover > 0 ) {
			cloverImage.gameObject.GetComponent<PulsingAnimation> ( ).enabled = true;
			SetMaterials ( );
		}
		else {
			cloverImage.gameObject.GetComponent<PulsingAnimation> ( ).enabled = false;
			SetMaterials ( material );	
		}

	}

	/// <summary>
	/// Sets the materials.
	/// </summary>
	/// <param name="value">Grayscale if it is not null.</param>
	private void SetMaterials ( Material value = null ) {
		// A null material makes a UI Image fall back to its default material.
		spinWheelImage.material = value;
		spinButtonImage.material = value;
		cloverImage.material = value;
	}

	/// <summary>
	/// Buttons activator.
	/// </summary>
	/// <param name="activate">Activate or deactivate the buttons to spin the wheel.</param>
	private void ButtonActivator ( bool activate = true ) {
		// Covers every Button found under the panel in Start, not only the spin buttons.
		for ( int i = 0; i < buttonsArray.Length; i++ ) {
			buttonsArray [ i ].interactable = activate;
		}
	}

	public void InfoButton () {
		// The listed percentages are fixed text that matches the weights in Start divided by 100,
		// so they must be edited by hand if the weights change.
		string message = "<color=cyan>" + LanguageManager.Instance.GetTextValue ( "LuckySpin.ChanceToGet" ) + "</color>\n" +
			"<color=yellow><size=130>" + LanguageManager.Instance.GetTextValue ( "GUI.Candy" )+" x 10000:  0,30%\n</size></color>" +
			"<color=yellow><size=130>" + LanguageManager.Instance.GetTextValue ( "GUI.Candy" ) +" x 150:  5,00%\n</size></color>" +
			"<color=yellow><size=130>" + LanguageManager.Instance.GetTextValue ( "GUI.Candy" ) +" x 50:  10,50%\n</size></color>" +
			LanguageManager.Instance.GetTextValue ( "Ingame.BoostPanel.helmet" ) + ":  29,95%\n" +
			LanguageManager.Instance.GetTextValue ( "Ingame.BoostPanel.candymagnet" ) + ":  30,00%\n" +
			LanguageManager.Instance.GetTextValue ( "Ingame.BoostPanel.characterduplicator" ) + ":  7,50%\n" +
			LanguageManager.Instance.GetTextValue ( "Ingame.BoostPanel.triplejump" ) + ":  9,50%\n" +
			LanguageManager.Instance.GetTextValue ( "GUI.Clover" ) + ":  7,25%\n" ;

		GummyPanelManager.Instance.OpenMessagePopup ( message, MessagePopupController.CharacterImageType.Positive, MessagePopupController.IconType.None );
	}

}
