// Stand-in for the Utopia in-app purchase library: a plain store that owns nothing, answers
// every purchase at once with FAILED and knows no prices. Only a test's own calls to the members
// marked "for tests" change that (and may hold an answer back); nothing in the game or the player
// calls them.
using System.Collections.Generic;

namespace Utopia
{
	public enum InAppPurchaseResult
	{
		SUCCEEDED,
		ALREADY_OWNED,
		CANCELLED,
		FAILED
	}

	public delegate void OnPurchaseCompleteDelegate(InAppPurchaseResult result);

	/// <summary>One SERegisterPurchase call, as passed.</summary>
	public class RegisteredPurchase
	{
		public string sku;
		public string productId;
		public bool flag;
	}

	public static class InAppPurchaseFactory
	{
		public static readonly InAppPurchaseStore Instance = new InAppPurchaseStore();
	}

	public class InAppPurchaseStore
	{
		readonly HashSet<string> owned = new HashSet<string>();
		readonly Dictionary<string, string> prices = new Dictionary<string, string>();

		/// <summary>For tests: every SERegisterPurchase call, oldest first.</summary>
		public readonly List<RegisteredPurchase> RegisteredPurchases = new List<RegisteredPurchase>();

		/// <summary>For tests: every SKU passed to PurchaseSKU, oldest first.</summary>
		public readonly List<string> PurchaseRequests = new List<string>();

		/// <summary>For tests: the answer to the next PurchaseSKU only; reset to null once used.</summary>
		public InAppPurchaseResult? NextPurchaseResult;

		/// <summary>For tests: when set, PurchaseSKU keeps the callback until AnswerPending, as a store
		/// that answers later does.</summary>
		public bool AnswerLater;

		string pendingSku;
		OnPurchaseCompleteDelegate pendingCallback;

		/// <summary>For tests: marks a SKU owned or not.</summary>
		public void SetOwned(string sku, bool isOwned)
		{
			if (isOwned) owned.Add(sku); else owned.Remove(sku);
		}

		/// <summary>For tests: sets the localized price text for a SKU (null removes it).</summary>
		public void SetPrice(string sku, string price)
		{
			if (price == null) prices.Remove(sku); else prices[sku] = price;
		}

		/// <summary>For tests: back to owning nothing, no prices, no records.</summary>
		public void Reset()
		{
			owned.Clear();
			prices.Clear();
			RegisteredPurchases.Clear();
			PurchaseRequests.Clear();
			NextPurchaseResult = null;
			AnswerLater = false;
			pendingSku = null;
			pendingCallback = null;
		}

		public bool IsSKUOwned(string sku)
		{
			return sku != null && owned.Contains(sku);
		}

		/// <summary>Answers at once through the callback: FAILED, or ALREADY_OWNED for an owned
		/// SKU, unless a test set NextPurchaseResult. SUCCEEDED and ALREADY_OWNED leave the SKU owned.</summary>
		public void PurchaseSKU(string sku, OnPurchaseCompleteDelegate callback)
		{
			PurchaseRequests.Add(sku);
			if (AnswerLater) { pendingSku = sku; pendingCallback = callback; return; }
			InAppPurchaseResult result = NextPurchaseResult ?? (IsSKUOwned(sku) ? InAppPurchaseResult.ALREADY_OWNED : InAppPurchaseResult.FAILED);
			NextPurchaseResult = null;
			Answer(sku, callback, result);
		}

		/// <summary>For tests: gives the purchase kept under AnswerLater its answer.</summary>
		public void AnswerPending(InAppPurchaseResult result)
		{
			OnPurchaseCompleteDelegate callback = pendingCallback;
			pendingCallback = null;
			Answer(pendingSku, callback, result);
		}

		void Answer(string sku, OnPurchaseCompleteDelegate callback, InAppPurchaseResult result)
		{
			if (sku != null && (result == InAppPurchaseResult.SUCCEEDED || result == InAppPurchaseResult.ALREADY_OWNED))
				owned.Add(sku);
			if (callback != null)
				callback(result);
		}

		/// <summary>Records the call; there is no server to tell.</summary>
		public void SERegisterPurchase(string sku, string productId, bool flag)
		{
			RegisteredPurchases.Add(new RegisteredPurchase { sku = sku, productId = productId, flag = flag });
		}

		/// <summary>The price text set by a test, or an empty string (callers test IsNullOrEmpty).</summary>
		public string GetLocalizedPriceForSKU(string sku)
		{
			string price;
			return sku != null && prices.TryGetValue(sku, out price) ? price : string.Empty;
		}
	}
}
