using UnityEngine;
using UnityEngine.UI;

namespace Example {
    /// <summary>
    /// "Shop Panel" of the main menu: a scrolling row of the store's products, each with its price and a
    /// buy button, the offerwall button and the candy total. The message popup's shop buttons call it.
    /// </summary>
    public static class ShopPanel {
        /// <summary>The products in the row, left to right: owned-once items, candy packs, boosts, the clover pack.</summary>
        static readonly eIAP[] products = {
            eIAP.evilHeroes, eIAP.allCustoms, eIAP.freeCheckpoint,
            eIAP.candyPackLarge, eIAP.candyPackMedium, eIAP.candyPackSmall,
            eIAP.allBoost, eIAP.helmet, eIAP.candyMagnet, eIAP.tripleJump, eIAP.twins,
            eIAP.cloverfield,
        };

        public static ShopPanelController Build(Transform panels, Transform popups) {
            var p = Example.Build.Panel<ShopPanelController>("Shop Panel", panels);
            var t = p.transform;
            p.background = Example.Build.Image("ShopBackdrop", t).gameObject;
            p.totalCandy = Example.Build.Text("ShopCandy", t);

            var row = Example.Build.Ui("Products", t);
            p.storeScroll = row.With<ScrollRect>(s => { s.vertical = false; s.content = Example.Build.Ui("ProductsContent", row.transform).GetComponent<RectTransform>(); });
            var boosts = Example.Build.Ui("Boosts", p.storeScroll.content).transform;
            // The boosts' sparkles hide behind a message popup.
            boosts.gameObject.With<ShopBoostController>();
            p.shopItems = new ShopItem[products.Length];
            for (int i = 0; i < products.Length; i++) {
                bool boost = products[i] >= eIAP.candyMagnet && products[i] <= eIAP.allBoost;
                p.shopItems[i] = Item(products[i], boost ? boosts : p.storeScroll.content, p);
                if (boost) Example.Build.Go("Sparkle", p.shopItems[i].transform).With<ParticleSystem>();
            }

            var offerwall = Example.Build.Button("Offerwall", t, p.ButtonOfferWall);
            p.offerwallButton = offerwall.gameObject;
            p.offerwallBackground = offerwall.GetComponent<Image>();
            p.offerwallText = Example.Build.Text("OfferwallText", offerwall.transform);
            p.offerwallShine = Example.Build.Image("OfferwallShine", offerwall.transform).gameObject;

            PopupButtons(popups, p);
            return p;
        }

        /// <summary>A product's card: its price, its pieces, and the buy button.</summary>
        static ShopItem Item(eIAP product, Transform parent, ShopPanelController shop) {
            var go = Example.Build.Ui(product.ToString(), parent);
            var item = go.With<ShopItem>(s => {
                s.productToBuy = product;
                s.shopPanel = shop;
                s.priceText = Example.Build.Text("Price " + product, go.transform);
                s.piecesText = Example.Build.Text("Pieces " + product, go.transform);
            });
            Example.Build.Button("Buy " + product, go.transform, item.OnBuy);
            return item;
        }

        /// <summary>The message popup's shop buttons, as the scene wires them to the shop panel.</summary>
        static void PopupButtons(Transform popups, ShopPanelController shop) {
            var popup = popups.Find("Message Popup").GetComponent<MessagePopupController>();
            foreach (var b in popup.buttonObjects) {
                UnityEngine.Events.UnityAction action = null;
                switch (b.type) {
                    case MessagePopupController.ButtonType.NoInShop: action = shop.ScrollToLarge; break;
                    case MessagePopupController.ButtonType.BuyAnyway: action = shop.BuyProduct; break;
                    case MessagePopupController.ButtonType.ShopMiddle: action = shop.OpenShopAtClover; break;
                    case MessagePopupController.ButtonType.Shop: action = shop.OpenShop; break;
                    case MessagePopupController.ButtonType.FreeCandy: action = shop.FreeCandyVideo; break;
                }
                if (action == null) continue;
                b.button.onClick.RemoveAllListeners();
                b.button.onClick.AddListener(action);
            }
        }
    }
}
