// Stand-in for the VoodooSauce publisher SDK (ads, in-app purchases, privacy consent, A/B cohorts,
// cross-promotion, app rater). Nothing is shown: ads are always there and finish at once (the
// rewarded video counts as watched unless rewardedVideoSkipped is set), purchases always fail,
// privacy rules apply and the settings screen closes at once, and no cohort is assigned.
using System;
using UnityEngine.Purchasing;

/// <summary>Purchase callbacks the SDK calls on the game.</summary>
public interface IPurchaseDelegate
{
	void OnInitializeSuccess();
	void OnInitializeFailure(InitializationFailureReason reason);
	void OnPurchaseComplete(string productId);
	void OnPurchaseFailure(string productId, PurchaseFailureReason reason);
}

public static class VoodooSauce
{
	/// <summary>When set, a rewarded video ends unwatched.</summary>
	public static bool rewardedVideoSkipped = false;

	private static bool _premium = false;
	private static IPurchaseDelegate _purchaseDelegate;

	// Ads
	public static void ShowBanner(Action<float> onDisplayed)
	{
		Console.WriteLine("[VoodooSauce] banner shown");
		if (onDisplayed != null) onDisplayed(50f);
	}

	public static void HideBanner()
	{
		Console.WriteLine("[VoodooSauce] banner hidden");
	}

	public static bool IsInterstitialAvailable() { return true; }

	public static void ShowInterstitial(Action onComplete)
	{
		Console.WriteLine("[VoodooSauce] interstitial shown");
		if (onComplete != null) onComplete();
	}

	public static bool IsRewardedVideoAvailable() { return true; }

	public static void ShowRewardedVideo(Action<bool> onComplete)
	{
		Console.WriteLine("[VoodooSauce] rewarded video " + (rewardedVideoSkipped ? "skipped" : "watched"));
		if (onComplete != null) onComplete(!rewardedVideoSkipped);
	}

	// Purchases
	public static void RegisterPurchaseDelegate(IPurchaseDelegate purchaseDelegate)
	{
		_purchaseDelegate = purchaseDelegate;
	}

	public static void Purchase(string productId)
	{
		Console.WriteLine("[VoodooSauce] purchase " + productId + " not paid");
		if (_purchaseDelegate != null) _purchaseDelegate.OnPurchaseFailure(productId, PurchaseFailureReason.PurchasingUnavailable);
	}

	public static void RestorePurchases()
	{
		Console.WriteLine("[VoodooSauce] restore purchases: nothing to restore");
	}

	public static bool IsPremium() { return _premium; }

	public static void EnablePremium()
	{
		_premium = true;
	}

	// Privacy
	public static void RequestGdprApplicability(Action<bool> onAnswer)
	{
		if (onAnswer != null) onAnswer(true);
	}

	public static void ShowGDPRSettings(Action onClosed)
	{
		Console.WriteLine("[VoodooSauce] privacy settings shown and closed");
		if (onClosed != null) onClosed();
	}

	public static void ShowGDPRBanner()
	{
		Console.WriteLine("[VoodooSauce] privacy banner shown");
	}

	/// <summary>Null: the player is in no test group.</summary>
	public static string GetPlayerCohort() { return null; }

	// Cross-promotion, app rater, game events
	public static void ShowCrossPromo(Action onShown, Action onFailed)
	{
		Console.WriteLine("[VoodooSauce] cross-promo shown");
	}

	public static void HideCrossPromo()
	{
		Console.WriteLine("[VoodooSauce] cross-promo hidden");
	}

	public static void TryToShowAppRater()
	{
		Console.WriteLine("[VoodooSauce] app rater");
	}

	public static void OnGameStarted()
	{
		Console.WriteLine("[VoodooSauce] game started");
	}

	public static void OnGameFinished(float score)
	{
		Console.WriteLine("[VoodooSauce] game finished, score " + score);
	}

	public static void OnGameFinished(bool levelComplete, float score)
	{
		Console.WriteLine("[VoodooSauce] game finished, " + (levelComplete ? "won" : "lost") + ", score " + score);
	}
}
