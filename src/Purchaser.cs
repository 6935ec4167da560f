using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The in-app store, on the object named "IAPManager": store prices of the heroes and of the name
/// change, and purchases that grant them through the LobbyManager.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    private IStoreController storeController;
    private IExtensionProvider storeExtensionProvider;

    public static string product_kaya = "kaya01";
    public static string product_vegas = "vegas01";
    public static string product_granny = "granny01";
    public static string product_changename = "changename01";

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(product_kaya, ProductType.NonConsumable);
        builder.AddProduct(product_vegas, ProductType.NonConsumable);
        builder.AddProduct(product_granny, ProductType.NonConsumable);
        builder.AddProduct(product_changename, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        return storeController != null && storeExtensionProvider != null;
    }

    public string GetPriceKaya { get { return Price(product_kaya); } }
    public string GetPriceVegas { get { return Price(product_vegas); } }
    public string GetPriceGranny { get { return Price(product_granny); } }
    public string GetPriceChangename { get { return Price(product_changename); } }

    string Price(string productId)
    {
        return storeController.products.WithID(productId).metadata.localizedPriceString;
    }

    public void BuyKaya() { BuyProductID(product_kaya); }
    public void BuyVegas() { BuyProductID(product_vegas); }
    public void BuyGranny() { BuyProductID(product_granny); }
    public void BuyChangeName() { BuyProductID(product_changename); }

    void BuyProductID(string productId)
    {
        if (!IsInitialized())
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
            return;
        }
        Product product = storeController.products.WithID(productId);
        if (product != null && product.availableToPurchase)
        {
            storeController.InitiatePurchase(product);
        }
        else
        {
            Debug.Log("BuyProductID: FAIL. Product " + productId + " is not found or not available for purchase");
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        storeExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Grants a completed purchase: the new name typed in the lobby, or the hero shown there.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        LobbyManager lobby = GameObject.Find("LobbyManager").GetComponent<LobbyManager>();
        if (String.Equals(args.purchasedProduct.definition.id, product_changename, StringComparison.Ordinal))
        {
            Database.AccountUpdateName(lobby.account, lobby.editName.text);
            lobby.accountName.text = lobby.editName.text;
            lobby.changeNamePanel.SetActive(false);
        }
        else
        {
            string name = lobby.character[lobby.characterIndex].name;
            Database.CharacterSave(name.Remove(name.Length - 5), lobby.account, "A", 1, 0);
            lobby.AvailableCharacter();
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("OnPurchaseFailed: FAIL. Product: " + product.definition.id + ", PurchaseFailureReason: " + failureReason);
    }
}
