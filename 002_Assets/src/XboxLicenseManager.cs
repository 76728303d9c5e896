using System;
using System.Collections.Generic;
using UnityEngine;

public static class XboxLicenseManager
{
    static Dictionary<string, bool> _checkedLicenses;
    static bool _processing;

    static Action<bool, string> _contentLicenseCheckCallback;

    static string _checkedProductId;

    static XboxLicenseManager()
    {
        _checkedLicenses = new Dictionary<string, bool>();
        _processing = false;
    }

    public static void ClearCachedLicenses()
    {
        // After clearing, HasCachedLicenseForProduct returns false for every product until entries
        // are added again.
        _checkedLicenses.Clear();
    }

    public static bool HasCachedLicenseForProduct(string productId)
    {
        bool licensed = false;
        // A missing entry leaves licensed false, so unchecked products read as unlicensed. A null
        // productId makes Dictionary throw ArgumentNullException.
        _checkedLicenses.TryGetValue(productId, out licensed);
        return licensed;
    }

    /// <summary>
    /// The product id used for the Xbox licensing checks.
    /// </summary>
    /// <value>The product identifier.</value>
    public static string ProductId { get; set; }

    public static event Action<string> OnProductPurchased;

    /// <summary>
    /// Hook for opening the Microsoft Store for this product. Does nothing in this build.
    /// </summary>
    /// <param name="productId"></param>
    public static void OpenStoreForProduct(string productId)
    {
    }

    public static void CheckContentLicense(string productId, System.Action<bool, string> contentLicenseResultCallback)
    {
        // One check at a time. A second caller gets false at once, which looks the same as an
        // unlicensed result.
        if (_processing)
        {
            contentLicenseResultCallback.SafeInvoke(false, productId);
            return;
        }

        _processing = true;

        // Only one pending request is stored. The guard above keeps it from being overwritten
        // while _processing is set.
        _checkedProductId = productId;
        _contentLicenseCheckCallback = contentLicenseResultCallback;
    }

}
