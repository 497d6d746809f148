// Stand-in for the app store plug-in (SA.IOSNative.StoreKit). There is no store here: the listing
// is empty and every purchase answers unpaid. Only a test's own call to AnswerPaidForTest makes
// the next purchase succeed.
using System;

namespace SA.IOSNative.StoreKit
{
	public class Product
	{
		public string Id;
		public string LocalizedPrice = string.Empty;
	}

	public class PurchaseResult
	{
		public string ProductIdentifier;
		public bool IsSucceeded;
	}

	public class PaymentManager
	{
		static PaymentManager instance;
		public static PaymentManager Instance => instance ?? (instance = new PaymentManager());
		bool paidForTest;

		public Product GetProductById(string id) => new Product { Id = id };

		public PurchaseResult BuyProduct(string id)
		{
			bool paid = paidForTest;
			paidForTest = false;
			Console.WriteLine("[store] buy " + id + ": " + (paid ? "paid" : "unpaid"));
			return new PurchaseResult { ProductIdentifier = id, IsSucceeded = paid };
		}

		/// <summary>For tests only: the next purchase succeeds.</summary>
		public void AnswerPaidForTest() => paidForTest = true;
	}
}
