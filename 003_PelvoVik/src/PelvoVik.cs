/*
 * Static entry points for memory figures, app review, pictures and screenshots, ads and in-app
 * purchases, with no state shared between calls. Each method either does nothing or returns zero
 * or an empty array. The ad and purchase events are not raised by any code in these classes, so
 * handlers attached to them are never invoked.
 */
using System;
using System.Collections.Generic;



namespace PelvoVik
{
    public class WeldetecPlugin
    {
        /// <summary>
        /// Returns 0 whatever the process actually uses, and the peak and limit methods below do
        /// the same.
        /// </summary>
        public static long GetApplicationCurrentMemoryUsage()
        {
            return 0;
        }

        public static long GetApplicationPeakMemoryUsage()
        {
            return 0;
        }


        public static long GetApplicationMemoryUsageLimit()
        {
            return 0;
        }

        public static void ReviewApp()
        {
        }

        public static void SavePicture(string filepath)
        {
        }

        public static void ShareMedia(string title, string caption, string filepath)
        {
        }

        public static void DeleteScreenshot(string path)
        {
        }

        public static byte[] ReadScreenshot(string path)
        {
            // Returns a new zero-length array rather than null, so a caller can read Length or
            // loop over it without a null check, whatever path is passed.
            return new byte[0];
        }

        public static void WriteScreenshot(string path, byte[] pngBytes)
        {
        }

    }

    public class WindowsAdMob
    {
        // Events
        public static event Action ReceivedAdEvent;

        public static event Action<string> FailedToReceiveAdEvent;

        public static void CreateBanner(string adUnitId, AdFormat adFormat, AdHorizontalAlignment horizontalAlignment, AdVerticalAlignment verticalAlignment, bool enableTestMode)
        {
        }

        /// <summary>
        /// Reports a height of 0 whether or not a banner was created.
        /// </summary>
        public static int GetAdViewHeight()
        {
            return 0;
        }

        public static void RemoveBanner()
        {
        }

        public static void LoadInterstitial(string adUnitId, bool enableTestMode)
        {
        }

        public static void ShowInterstitial()
        {
        }
    }

    public class WindowsIAP
    {
        // Events
        public static event Action<IEnumerable<WindowsStoreItem>> OnProductListingCompleted;

        public static event Action<string> OnProductListingError;

        public static event Action<string> OnProductPurchaseCompleted;

        public static event Action<string> OnProductPurchaseError;

        public static event Action OnRestorePurchaseCompleted;

        // Methods

        public static void LoadProductListingByProductId(IEnumerable<string> productIds)
        {
        }

        public static void RequestProductPurchase(string productId)
        {
        }

        public static IEnumerable<string> GetProductLicenses()
        {
            // A caller enumerating this result runs zero iterations, so no product id is ever
            // reported as licensed.
            return new string[0];
        }

        public static void RestoreProductPurchases()
        {
        }
    }
}
