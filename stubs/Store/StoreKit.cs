// Stand-in for the app store (StoreKit-style plugin): products and prices from products.json; every payment ends
// Failed (unpaid) and restore brings nothing back, unless a test marked the product bought with TestMarkPurchased.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public class SKProduct {
	public string productIdentifier { get; set; }
	public double price { get; set; }
	public string currencyCode { get; set; }
	public string localizedPrice { get; set; }

	// the products of the store file with these ids (ids the store does not sell are left out)
	public static List<SKProduct> Find(IEnumerable<string> ids) {
		string path = Path.Combine(AppContext.BaseDirectory, "products.json");
		var all = JsonSerializer.Deserialize<List<SKProduct>>(File.ReadAllText(path));
		return all.Where(p => ids.Contains(p.productIdentifier)).ToList();
	}
}

public class SKPayment {
	public SKProduct Product { get; private set; }
	public static SKPayment PaymentWithProduct(SKProduct product) => product == null ? null : new SKPayment { Product = product };
}

public class SKPaymentTransaction {
	public enum States { Purchased, Failed, Restored }
	public States TransactionState { get; internal set; }
	public SKPayment Payment { get; internal set; }
}

public class SKPaymentQueue {
	static readonly HashSet<string> testPurchased = new HashSet<string>();

	public static bool CanMakePayments => true;
	public static SKPaymentQueue DefaultQueue { get; } = new SKPaymentQueue();

	public Action<SKPaymentTransaction[]> UpdateTransactions { get; set; }
	// the behaviour on which the store's answers are delivered (a frame after the call, as the device's store answers later)
	public object Context { get; set; }

	// TEST HOOK, for tests only: a payment for this product then ends Purchased. Nothing else marks a product bought.
	public static void TestMarkPurchased(string productId) => testPurchased.Add(productId);
	public static void TestClearPurchases() => testPurchased.Clear();

	public void AddPayment(SKPayment payment) {
		bool paid = testPurchased.Contains(payment.Product.productIdentifier);
		var transaction = new SKPaymentTransaction { Payment = payment, TransactionState = paid ? SKPaymentTransaction.States.Purchased : SKPaymentTransaction.States.Failed };
		Debug.Log("[store] payment " + payment.Product.productIdentifier + ": " + transaction.TransactionState);
		Later(() => UpdateTransactions?.Invoke(new[] { transaction }));
	}

	public void RestoreCompletedTransactions(Action<SKPaymentQueue> finished) {
		Debug.Log("[store] restore: nothing to restore");
		Later(() => finished?.Invoke(this));
	}

	public void FinishTransaction(SKPaymentTransaction transaction) {}

	void Later(Action answer) {
		if (Context is MonoBehaviour behaviour) behaviour.StartCoroutine(NextFrame(answer));
		else answer();
	}

	static System.Collections.IEnumerator NextFrame(Action answer) {
		yield return null;
		answer();
	}
}
