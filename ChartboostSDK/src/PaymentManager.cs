/*
 * Runs Google Play in-app purchases through the Android native plugin and grants tokens or brains
 * for each product. Init registers every product from the IapProto table as consumable, plus the
 * novice product, and subscribes the billing handlers once; it then shows a preloader and connects
 * on every call. A successful connection fetches product details, consumes anything still owned
 * and opens the IAP store. A consumable purchase is consumed first, and only the successful
 * consume callback calls UnlockProducts, while non-consumables unlock right away. Each successful
 * purchase is also reported to analytics.
 */
using GameKit.Base;
using SA.Common.Models;
using System.Collections.Generic;
using UnityEngine;

public class PaymentManager : Singleton<PaymentManager>
{
    public const string Product07 = "com.torrario.heroclicker.7007";
    public const string Product08 = "com.torrario.heroclicker.7008";
    public const string Product09 = "com.torrario.heroclicker.7009";
    public const string Product10 = "com.torrario.heroclicker.7020";
    public const string Product11 = "com.torrario.heroclicker.7021";
    public const string Product12 = "com.torrario.heroclicker.7022";
    public const string ProductNovice = "com.torrario.heroclicker.7013";

    /// <summary>
    /// Ensures products and handlers are added only on the first Init; later calls only reconnect.
    /// </summary>
    private bool IsInitialized = false;

    public void Init()
    {
        if (!IsInitialized)
        {
            Dictionary<int, ProtoFace> dic = ExcelReader.GetTable("IapProto");
            foreach (var item in dic)
            {
                IapProto iap = item.Value as IapProto;
                // create product instance
                GoogleProductTemplate p = new GoogleProductTemplate();
                p.SKU = iap.productId;
                p.ProductType = AN_InAppType.Consumable;
                // add it to manager
                AndroidInAppPurchaseManager.Client.AddProduct(p);
            }
            // Registered by id alone, unlike the table products above, which get an explicit
            // consumable type.
            AndroidInAppPurchaseManager.Client.AddProduct(ProductNovice);

            AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
            AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
            AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;

            IsInitialized = true;
        }
        // The preloader is hidden by OnBillingConnected on failure, or by
        // OnRetrieveProductsFinised.
        AndroidNativeUtility.ShowPreloader("Loading", "Please wait");
        AndroidInAppPurchaseManager.Client.Connect();
    }

    public void buyItem(string productId)
    {
        // The preloader is hidden by OnProductPurchased on failure, or by
        // OnProcessingConsumeProduct after a successful consume.
        AndroidNativeUtility.ShowPreloader("Purchase", "Wait please");
        AndroidInAppPurchaseManager.Client.Purchase(productId);
    }

    public void restoreItem()
    {
    }

    static void UnlockProducts(string productIdentifier)
    {
        // Maps each product id to its grant; for example, Product08 adds 60 tokens, and an unknown
        // id grants nothing. The novice pack adds 50 tokens and 100000 brains and sets noviced to
        // 1.
        switch (productIdentifier)
        {
            case Product07:
                UnlockTokenProduct(6, 10);
                break;
            case Product08:
                UnlockTokenProduct(30, 60);
                break;
            case Product09:
                UnlockTokenProduct(68, 150);
                break;
            case Product10:
                UnlockTokenProduct(128, 320);
                break;
            case Product11:
                UnlockTokenProduct(328, 840);
                break;
            case Product12:
                UnlockTokenProduct(648, 1750);
                break;
            case ProductNovice:
                UnlockTokenProduct(1, 50);
                UnlockGoldProduct(0, 0, 100000);
                PlayerData.Instance.noviced = 1;
                break;
        }
    }

    static void UnlockGoldProduct(double cash, int hours, double extra)
    {
        // Brains scale with current income. With hours 2, 5 brains per second and extra 1000, the
        // grant is 2*3600*5 + 1000 = 37000. The novice pack passes 0 hours, so it gets exactly the
        // 100000 extra.
        double brains = hours * 3600 * PlayerData.Instance.brainsPerSecond + extra;
        string content = string.Format(420069.ToString(PlayerData.language), hours, brains, extra);
        PlayerData.Instance.AddBrains(brains, false);
    }

    static void UnlockTokenProduct(double cash, int token)
    {
        // The dialog body is the localized text filled with the token count, and the tokens are
        // added before the dialog is created.
        string content = string.Format(420126.ToString(PlayerData.language), token);
        PlayerData.Instance.AddToken(token);
        AndroidMessage.Create(420068.ToString(PlayerData.language), content, 420066.ToString(PlayerData.language));
    }

    static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase)
    {
        GoogleProductTemplate tpl = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails(purchase.SKU);

        // The product's registered type decides whether to consume now or unlock at once;
        // subscriptions grant nothing here.
        switch (tpl.ProductType)
        {
            //consume managed
            case AN_InAppType.Consumable:
                // For consumables, unlocking happens later in OnProcessingConsumeProduct, once the
                // store confirms the consume.
                AndroidInAppPurchaseManager.Client.Consume(purchase.SKU);
                break;
            //managed lock maker is required
            case AN_InAppType.NonConsumable:
                UnlockProducts(purchase.SKU);
                break;
            case AN_InAppType.Subscription:
                break;
        }

        // Logged for every successful purchase regardless of type, using the stored price and the
        // purchase's order id and signature.
        AnalyticManager.Transaction(tpl.SKU, (decimal)tpl.Price, tpl.PriceCurrencyCode, purchase.OrderId, purchase.Signature);
    }

    static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase)
    {
        // Closes the preloader shown by buyItem or Init before granting the product.
        AndroidNativeUtility.HidePreloader();

        UnlockProducts(purchase.SKU);
    }

    static void OnProductPurchased(BillingResult result)
    {
        if (result.IsSuccess)
        {
            OnProcessingPurchasedProduct(result.Purchase);
        }
        else
        {
            AndroidNativeUtility.HidePreloader();
            AndroidMessage.Create("Product Purchase Failed", result.Response.ToString() + " " + result.Message);
        }

        Debug.Log("Purchased Responce: " + result.Response.ToString() + " " + result.Message);
    }

    static void OnProductConsumed(BillingResult result)
    {
        if (result.IsSuccess)
        {
            OnProcessingConsumeProduct(result.Purchase);
        }
        else
        {
            AndroidNativeUtility.HidePreloader();
            AndroidMessage.Create("Product Cousume Failed", result.Response.ToString() + " " + result.Message);
        }

        Debug.Log("Cousume Responce: " + result.Response.ToString() + " " + result.Message);
    }


    static void OnBillingConnected(BillingResult result)
    {
        if (result.IsSuccess)
        {
            // Subscribed on each successful connection; OnRetrieveProductsFinised unsubscribes
            // itself on its first run, which keeps one subscription per connection.
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
            AndroidInAppPurchaseManager.Client.RetrieveProducDetails();

        }
        else
        {
            AndroidNativeUtility.HidePreloader();
            AndroidMessage.Create("Connection Responce", result.Response.ToString() + " " + result.Message);
        }


        Debug.Log("Connection Responce: " + result.Response.ToString() + " " + result.Message);
    }

    static void OnRetrieveProductsFinised(BillingResult result)
    {
        AndroidNativeUtility.HidePreloader();
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;
        if (result.IsSuccess)
        {
            foreach (GoogleProductTemplate product in AndroidInAppPurchaseManager.Client.Inventory.Products)
            {
                // Products still owned from an earlier purchase are consumed here, and the
                // resulting consume callback grants them.
                if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(product.SKU))
                {
                    AndroidInAppPurchaseManager.Client.Consume(product.SKU);
                }
            }
            // The store opens only after product details load successfully.
            GameLogic.Instance<Main>().mainPanel.OpenIapStore();
        }
        else
        {
            AndroidMessage.Create("Connection Responce", result.Response.ToString() + " " + result.Message);
        }
    }
}
