/*
 * Shows the price of the unlockAllLevels product and runs its purchase. While enabled, a coroutine
 * polls the store every second and rewrites the label with the price, an error text or a
 * not-available text. BuyEarlyUnlock subscribes three outcome handlers, opens a blocker popup and
 * starts the purchase. Each handler removes all three subscriptions and closes the blocker before
 * it reacts, so handlers don't pile up across repeated attempts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EarlyUnlock : MonoBehaviour
{
	public Text text;

	private Dictionary<eIAP, IAPProduct> iaps;

	private eIAP product = eIAP.unlockAllLevels;

	private void OnEnable()
	{
		// Started by name so that OnDisable can stop it with the same string, because a coroutine
		// started by name can only be stopped by name.
		StartCoroutine("GetPrices");
	}

	private void OnDisable()
	{
		StopCoroutine("GetPrices");
	}

	private IEnumerator GetPrices()
	{
		while (true)
		{
			if (PluginManager.iap != null && PluginManager.iap.IsAvailable())
			{
				// The product map is fetched again on every tick, so a price that loads late still
				// shows up within about a second.
				iaps = PluginManager.iap.GetIAPProducts();
				if (iaps.ContainsKey(product))
				{
					// The price goes in as argument 0 and the currency as argument 1 of the
					// localized format string.
					text.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("Text.IAPUnlockAllLevels"), iaps[product].price, iaps[product].currency);
				}
				else
				{
					text.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Text.IAPError");
				}
			}
			else
			{
				text.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Text.IAPNotAvailable");
			}
			yield return new WaitForSeconds(1f);
		}
	}

	public void BuyEarlyUnlock()
	{
		// With no product set, a generic error popup is shown and no purchase is started.
		if (product == eIAP.none)
		{
			GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.ErrorOccured") + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.TryLater") + "</color>", MessagePopupController.CharacterImageType.Error);
			return;
		}
		// Handlers are added for each purchase attempt the store can take. Whichever outcome
		// arrives removes all three.
		if (PluginManager.iap.IsAvailable())
		{
			PluginManager.iap.OnPurchaseSuccess += OnPurchaseSuccess;
			PluginManager.iap.OnPurchaseFailed += OnPurchaseFailed;
			PluginManager.iap.OnPurchaseCancelled += OnPurchaseCancelled;
			GummyPanelManager.Instance.OpenPopup("Blocker Popup", null);
			// The purchase starts only after the handlers are subscribed, so an outcome reported
			// at once still reaches them.
			PluginManager.iap.PurchaseProduct(product);
		}
		else
		{
			GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.StoreNoAvailable") + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.TryLater") + "</color>", MessagePopupController.CharacterImageType.Error);
		}
	}

	private void OnPurchaseSuccess(eIAP id)
	{
		PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
		PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
		PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;
		GummyPanelManager.Instance.ClosePopup("Blocker Popup");
		// Progress is saved first, then any listeners of unlockedAllLevels are notified.
		SaveManager.Instance.Save();
		if (PluginManager.Instance.unlockedAllLevels != null)
		{
			PluginManager.Instance.unlockedAllLevels.Invoke();
		}
	}

	private void OnPurchaseFailed(eIAP item, string error = "")
	{
		PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
		PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
		PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;
		GummyPanelManager.Instance.ClosePopup("Blocker Popup");
		// A null error becomes empty so that IndexOf and Substring can't throw. Text from the
		// first '(' onward is dropped, so "Timeout (code 5)" shows as "Timeout ".
		string errorText = error ?? string.Empty;
		int parenIndex = errorText.IndexOf('(');
		GummyPanelManager.Instance.OpenMessagePopup("<size=140><color=#ff0000ff>" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.PurchaseFailed") + "\n" + (parenIndex >= 0 ? errorText.Substring(0, parenIndex) : errorText) + "</color></size>", MessagePopupController.CharacterImageType.Negative);
	}

	private void OnPurchaseCancelled(eIAP item)
	{
		PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
		PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
		PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;
		GummyPanelManager.Instance.ClosePopup("Blocker Popup");
		GummyPanelManager.Instance.OpenMessagePopup("<size=140><color=#ff0000ff>" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.PurchaseCancelled") + "</color></size>", MessagePopupController.CharacterImageType.Negative);
	}
}
