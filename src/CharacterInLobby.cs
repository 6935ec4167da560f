using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// A hero shown in the lobby; its store price is filled in from the IAP manager.
/// </summary>
public class CharacterInLobby : MonoBehaviour
{
    
    public int goldPrice; // Price of the character in gold
    public string creditPrice; // Store price of the character
    public string idIAP; // ID of the product in IAP
    public string characterClass; // Class of the character

    void Start()
    {
        transform.Rotate(0, 180f, 0);
        // Needs an object named "IAPManager" with a Purchaser on it, or this throws.
        Purchaser iapPurchaser = GameObject.Find("IAPManager").GetComponent<Purchaser>();
        // If IAP has not finished initializing, creditPrice keeps its serialized value.
        if(iapPurchaser.IsInitialized() == true)
        {
            switch (idIAP)
            {
                case "kaya01":
                    creditPrice = iapPurchaser.GetPriceKaya;
                    break;

                case "vegas01":
                    creditPrice = iapPurchaser.GetPriceVegas;
                    break;

                case "granny01":
                    creditPrice = iapPurchaser.GetPriceGranny;
                    break;

                default:
                    // An unknown product id leaves the hero with no store price.
                    creditPrice = null;
                    break;

            }
        }

    }

}
