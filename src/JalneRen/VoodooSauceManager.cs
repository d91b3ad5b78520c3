/*
 * Wraps the store plugin's purchase flow in one lazily created object: the first read of instance
 * creates it and registers it as the purchase delegate, so store callbacks arrive here.
 * StartPurchase sets buying; the completion or failure callback clears it, applies the purchase
 * and raises PurchaseEnded or PurchaseFailed with the product id. Init only asks whether GDPR
 * applies and stores the answer when its callback fires.
 */
using JsonFx.Json;
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace JalneRen {
    public class VoodooSauceManager : IPurchaseDelegate {

        // gdpr
        private bool _isGdprApplicable;

        // iap
        private static VoodooSauceManager _instance;

		public delegate void VoodooSauceManagerEventHandler(string productId);
		public event VoodooSauceManagerEventHandler PurchaseEnded;
		public event VoodooSauceManagerEventHandler PurchaseFailed;
		public event VoodooSauceManagerEventHandler RestoreEnded;
		public event VoodooSauceManagerEventHandler InitializeFailure;

		private bool _initializeSuccess = false;
		private bool _buying = false;

		/// <summary>
		/// OnPurchaseComplete compares against these ids with Equals; a product matching neither is
		/// still logged and reported through PurchaseEnded.
		/// </summary>
		public static string noAdsProductId = "com.jalneren.iap.removeads";
		public static string extraLivesProductId = "com.jalneren.iap.extralives";

		private VoodooSauceManager()
		{
		}

        /// SET UP 
        public void Init()
        {
            // The answer arrives later through the callback; until then isGdprApplicable reads
            // false.
            VoodooSauce.RequestGdprApplicability(RequestGdprApplicabilityCallBack);
        }

        void RequestGdprApplicabilityCallBack(bool isApplicable)
        {
            _isGdprApplicable = isApplicable;
        }

        /// IAP 
        void TestNoAdsInEditor()
        {
            VoodooSauce.EnablePremium();

            if (PurchaseEnded != null) {
                PurchaseEnded(noAdsProductId);
            }

            _buying = false;
        }

        /// <summary>
        /// Mirrors the extra-lives branch of OnPurchaseComplete without going through the store.
        /// </summary>
        void TestExtraLivesInEditor()
        {
            Stats.instance.heartsBalance += 10;
            Stats.instance.heartsBoughtTotal += 10;
            Stats.instance.Save();

            if (PurchaseEnded != null) {
                PurchaseEnded(extraLivesProductId);
            }

            _buying = false;
        }

        private void EndRestore() {
            if (RestoreEnded != null) {
                // Handlers receive an empty string rather than a product id.
                RestoreEnded(string.Empty);
            }
        }

        #region IPurchaseDelegate implementation
        public void OnInitializeSuccess()
        {
            _initializeSuccess = true;
        }

        public void StartPurchase(string productId)
        {
            VoodooSauce.Purchase(productId);
            // The flag stays set until a completion or failure callback clears it.
            _buying = true;
		}

		public void StartRestore() {
            VoodooSauce.RestorePurchases();
        }


        public void OnInitializeFailure(InitializationFailureReason reason)
        {
            Debug.Log("OnInitializeFailure: " + reason);
            _initializeSuccess = false;

            if (InitializeFailure != null) {
                InitializeFailure(string.Empty);
            }

        }

        public void OnPurchaseComplete(string productId)
        {
            Debug.Log("OnPurchaseComplete: " + productId);

            // No-ads turns premium on only when it is off; extra lives add 10 hearts to both the
            // balance and the bought total and save Stats at once.
            if (productId.Equals(noAdsProductId) && !VoodooSauce.IsPremium()) {
                VoodooSauce.EnablePremium();
            }
            if (productId.Equals(extraLivesProductId))
            {
                Stats.instance.heartsBalance += 10;
                Stats.instance.heartsBoughtTotal += 10;
                Stats.instance.Save();
            }

            _buying = false;

            if (PurchaseEnded != null) {
                PurchaseEnded(productId);
            }
        }

		public void OnPurchaseFailure(string productId, PurchaseFailureReason reason) {
			Debug.Log("OnPurchaseFailure: " + productId + ", reason: " + reason);
			// Shows the failure reason under the localized ERROR title in the message bar before
			// listeners are told.
			MessageBar.instance.AddMessageToQueue(TextManager.GetInstance().GetText("ERROR"), reason.ToString(), "Message", 1f, 3f);

			_buying = false;
			if (PurchaseFailed != null) {
				PurchaseFailed(productId);
			}
		}
        #endregion

        public static VoodooSauceManager instance
        {
            get
            {
                // Registration happens only when the object is first created, so the delegate is
                // registered a single time.
                if (_instance == null)
                {
                    _instance = new VoodooSauceManager();
                    VoodooSauce.RegisterPurchaseDelegate(_instance);
                }
                return _instance;
            }
        }
        public bool isGdprApplicable { get => _isGdprApplicable; }

        public bool initializeSuccess { get => _initializeSuccess; }
        public bool buying { get => _buying; }
    }
}
