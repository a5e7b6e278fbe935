using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class ShopManager : SceneMonoSingleton<ShopManager> {
	public bool fromPack; // the parents' area was opened from a pack

	public bool HasRetrievedProducts { get; set; }

	// The bundles the store sells (a new list each time: callers filter it).
	public List<Bundle> ShopItems {
		get { return CoreData.Bundles.Where(b => b.product != null).ToList(); }
	}

	// Asks the store for the products bound to the bundles (AMPS IAP bindings) and sets each
	// bundle's product and price; a bundle the store does not sell gets none.
	public void RetrieveProducts(Action done, Action<string> failed) {
		if (!HasRetrievedProducts) {
			try {
				var storeIds = CoreData.Bundles.ToDictionary(b => b, b => AssetsServer.Default.GetIAPBinding(b.bundleId));
				List<SKProduct> products = SKProduct.Find(storeIds.Values.Where(id => id != null));
				foreach (var bundle in CoreData.Bundles) {
					bundle.product = products.FirstOrDefault(p => p.productIdentifier == storeIds[bundle]);
					bundle.price = bundle.product == null ? null : bundle.product.localizedPrice;
					bundle.priceNotFormatted = bundle.product == null ? 0 : (float)bundle.product.price;
				}
			} catch (Exception e) {
				Debug.Log("ShopManager.RetrieveProducts failed: " + e);
				failed(e.Message);
				return;
			}
			HasRetrievedProducts = true;
		}
		done();
	}

	// Other bundles to offer after a purchase: the shop's products.
	public void GetYouMayAlsoLike(Action error, Action done) {
		RetrieveProducts(done, message => error());
	}
}
