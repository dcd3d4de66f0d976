using System;
using System.Collections.Generic;

/// <summary>
/// The game's purchase layer over the store's billing service. A paid product is credited to the
/// save and saved before OnPurchaseSuccess is raised, so the listeners only refresh what they show.
/// </summary>
public class IAPManager
{
	private const int smallCandyPack = 500;

	private const int mediumCandyPack = 1500;

	private const int largeCandyPack = 5000;

	private const int boostCharges = 5;

	private const int cloverfieldClovers = 10;

	public event Action<eIAP> OnPurchaseSuccess;

	public event Action<eIAP, string> OnPurchaseFailed;

	/// <summary>
	/// Never raised here: the billing service reports no cancel apart from a failure.
	/// </summary>
	public event Action<eIAP> OnPurchaseCancelled;

	public bool IsAvailable()
	{
		return BillingService.IsAvailable();
	}

	/// <summary>
	/// The products the store lists, with their prices; a store product the game does not know is
	/// left out.
	/// </summary>
	public Dictionary<eIAP, IAPProduct> GetIAPProducts()
	{
		Dictionary<eIAP, IAPProduct> products = new Dictionary<eIAP, IAPProduct>();
		foreach (BillingProduct product in BillingService.GetProducts())
		{
			eIAP id;
			if (Enum.TryParse(product.sku, true, out id))
			{
				products[id] = new IAPProduct { price = product.price, currency = product.currency };
			}
		}
		return products;
	}

	public void PurchaseProduct(eIAP id)
	{
		BillingService.Purchase(id.ToString().ToLowerInvariant(), (bool paid, string error) =>
		{
			if (!paid)
			{
				if (OnPurchaseFailed != null)
				{
					OnPurchaseFailed(id, error);
				}
				return;
			}
			Credit(id);
			SaveManager.Instance.Save();
			if (OnPurchaseSuccess != null)
			{
				OnPurchaseSuccess(id);
			}
		});
	}

	/// <summary>
	/// Gives back the products bought before; PluginManager.restoreSuccess holds the result before
	/// restoreDone is set.
	/// </summary>
	public void RestorePurchase()
	{
		BillingService.Restore((bool success, List<string> skus) =>
		{
			if (success)
			{
				foreach (string sku in skus)
				{
					eIAP id;
					if (Enum.TryParse(sku, true, out id))
					{
						Credit(id);
					}
				}
				SaveManager.Instance.Save();
			}
			PluginManager.restoreSuccess = success;
			PluginManager.restoreDone = true;
		});
	}

	private void Credit(eIAP id)
	{
		PlayerData data = SaveManager.Instance.GetPlayerData();
		switch (id)
		{
			case eIAP.candyPackSmall:
				data.totalCandies += smallCandyPack;
				break;
			case eIAP.candyPackMedium:
				data.totalCandies += mediumCandyPack;
				break;
			case eIAP.candyPackLarge:
				data.totalCandies += largeCandyPack;
				break;
			case eIAP.helmet:
				data.helmetIAP += boostCharges;
				break;
			case eIAP.candyMagnet:
				data.candyMagnetsIAP += boostCharges;
				break;
			case eIAP.tripleJump:
				data.tripleJumpsIAP += boostCharges;
				break;
			case eIAP.twins:
				data.twinsIAP += boostCharges;
				break;
			case eIAP.allBoost:
				data.helmetIAP += boostCharges;
				data.candyMagnetsIAP += boostCharges;
				data.tripleJumpsIAP += boostCharges;
				data.twinsIAP += boostCharges;
				break;
			case eIAP.cloverfield:
				data.totalClover += cloverfieldClovers;
				break;
			case eIAP.freeCheckpoint:
				// The checkpoint purchase also removes ads, as in the results panel.
				data.freeCheckpointsPurchased = true;
				data.removeAdsPurchased = true;
				break;
			case eIAP.candyDoubler:
				data.candyDoublerPurchased = true;
				break;
			case eIAP.allCustoms:
				data.unlockedAllCustomizationItems = true;
				CharacterCustomizationPanelController.UnlockAllCustomizationItems();
				break;
			case eIAP.evilHeroes:
				// Style 1 is the evil heroes, as the shop and the main menu check it.
				SaveManager.Instance.GetGraphicsCollection().characterStyles[1].styleAcquired = true;
				break;
			case eIAP.unlockAllLevels:
				foreach (SectionData sectionData in SaveManager.Instance.GetMapData().sectionDataList)
				{
					// The continued placeholder section stays closed, as in the map's debug unlock.
					if (sectionData.id != SectionID.continued)
					{
						sectionData.isOpened = true;
					}
				}
				break;
			case eIAP.earlyUnlockAntigravity:
				OpenSection(SectionID.antigravity);
				break;
			case eIAP.earlyUnlockJatpack:
				OpenSection(SectionID.jetpack);
				break;
			case eIAP.earlyUnlockMirror:
				OpenSection(SectionID.mirror);
				break;
			case eIAP.earlyUnlockMixed:
				OpenSection(SectionID.mixed);
				break;
			case eIAP.earlyUnlockSpeed:
				OpenSection(SectionID.speed);
				break;
		}
	}

	private void OpenSection(SectionID id)
	{
		SaveManager.Instance.GetMapData().GetSectionDataWithSectionID(id).isOpened = true;
	}
}
