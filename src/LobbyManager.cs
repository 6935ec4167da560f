/*
 * Runs the character-select lobby: Start spawns a hidden copy of each character prefab at the
 * stand point, shows the last chosen one, loads or sets up the device's account in Database and
 * requests a banner ad. The next and previous buttons move characterIndex through the spawned
 * copies, and AvailableCharacter then shows either the play button or the gold and in-app purchase
 * buttons, depending on ownership. Name changes pass through inputValidate and are then either
 * saved directly or bought, depending on the account's login count. LoadLevel stores the choice in
 * PlayerPrefs before the scene changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class LobbyManager : MonoBehaviour 
{

	public GameObject[] character;

	[SerializeField]GameObject standPoint;
	[SerializeField]Button next;
	[SerializeField]Button previous;
	[SerializeField]Button play;
	[SerializeField]Button coinBuy;
	[SerializeField]Button creditBuy;
	[SerializeField]Button changeNameOk;
	[SerializeField]Button changeNameOkPurchase;
	[SerializeField]Button fbLogin;
	[SerializeField]Button googleLogin;
	[SerializeField]Text characterName;
	[SerializeField]Text accountCoins;
	public Text accountName;
	public InputField editName;
	public GameObject changeNamePanel;
	[SerializeField]Text validateNameText;
	[SerializeField]GameObject optionPanel;
	[SerializeField]GameObject logoAnimate;
	[SerializeField]Text floatingMsg;

	/// <summary>
	/// Holds the spawned copies at the same indexes as the prefabs in character, so one index
	/// addresses both; exactly one copy is active at a time.
	/// </summary>
	List<GameObject> characterList;
	public int characterIndex;
	 public string account;

	Admob adMob;

	[SerializeField]Purchaser iap;

	void Start () 
	{
		characterList = new List<GameObject>();

		foreach(GameObject chara in character)
		{
			GameObject theChara = Instantiate(chara);
			theChara.transform.position = standPoint.transform.position;
			theChara.SetActive(false);
			characterList.Add(theChara);
		}
		// Falls back to the inspector value when no choice was saved; LoadLevel writes this key.
		characterIndex = (PlayerPrefs.HasKey ("RecentCharacter")) ? PlayerPrefs.GetInt ("RecentCharacter") : characterIndex;
		characterList[characterIndex].SetActive(true);

		DatabaseCheck();

		// Remove drops the last five characters of the prefab name, so a 9-character name shows
		// its first 4; the same trimmed name is the character key in Database.
		characterName.text = character[characterIndex].name.Remove(character[characterIndex].name.Length - 5 );

		adMob = new Admob();
		adMob.RequestBanner();
	}

	void Update()
	{
		// NextCharacter and PreviousCharacter step characterIndex without bounds checks and rely
		// on these buttons being hidden at the ends of the list.
		previous.gameObject.SetActive(!characterList[0].activeInHierarchy);
		next.gameObject.SetActive(!characterList[characterList.Count - 1].activeInHierarchy);
	}


	void DatabaseCheck()
	{
		// The account id is the first three characters of the OS description followed by the
		// device identifier.
		account = SystemInfo.operatingSystem.Substring(0, 3) + SystemInfo.deviceUniqueIdentifier;
		accountCoins.text = "0";

		// An account with no saved characters gets a default name and the first character saved as
		// owned, and the coin label stays at 0.
		if(Database.CharactersForAccount(account).Count == 0)
		{
			// The default name is Player plus the first four characters of the device identifier,
			// which start at index 3 of the account id.
			string _nameAccount = ("Player" + account.Substring(3, 4));
			Database.IsValidAccount(account, "pw", _nameAccount);
			Database.CharacterSave(character[0].name.Remove(character[0].name.Length - 5), account, "A", 1, 0);

		}else
		{

			accountCoins.text = Database.AccountGold(account).ToString();
		}

		accountName.text = Database.AccountName(account);
		int _logged = Database.AccountLoggedIn(account);
		// A login count of 1 offers the free rename button and a count above 1 the paid one,
		// priced once IAP is ready; any other value leaves both buttons unchanged.
		if(_logged == 1 )
		{
			changeNameOk.gameObject.SetActive(true);
			changeNameOkPurchase.gameObject.SetActive(false);
		}else if(_logged > 1)
		{
			changeNameOk.gameObject.SetActive(false);
			if(iap.IsInitialized()){changeNameOkPurchase.GetComponentInChildren<Text>().text = iap.GetPriceChangename;}
			changeNameOkPurchase.gameObject.SetActive(true);
		}
		editName.text = accountName.text;
	}


	public void AvailableCharacter()
	{
		string _name = character[characterIndex].name.Remove(character[characterIndex].name.Length - 5);
		Dictionary<string, string> _chars = Database.CharactersForAccount(account);

		if(!_chars.ContainsKey(_name))
		{
			play.gameObject.SetActive(false);
			coinBuy.gameObject.SetActive(true);
			creditBuy.gameObject.SetActive(true);
		}else
		{
			play.gameObject.SetActive(true);
			coinBuy.gameObject.SetActive(false);
			creditBuy.gameObject.SetActive(false);
		}

		// Prices come from the CharacterInLobby component on the spawned copy; the credit price
		// label is hidden until the store is initialized.
		coinBuy.GetComponentInChildren<Text>().text = characterList[characterIndex].GetComponent<CharacterInLobby>().goldPrice.ToString();
		if(iap.IsInitialized())
		{
			creditBuy.GetComponentInChildren<Text>().gameObject.SetActive(true);
			creditBuy.GetComponentInChildren<Text>().text = characterList[characterIndex].GetComponent<CharacterInLobby>().creditPrice;
		}else
		{
			creditBuy.GetComponentInChildren<Text>().gameObject.SetActive(false);
		}

		// Red when the gold is short, white again when it is enough.
		coinBuy.GetComponentInChildren<Text>().color = (Database.AccountGold(account) < characterList[characterIndex].GetComponent<CharacterInLobby>().goldPrice) ? Color.red : Color.white;

	}

	public void NextCharacter()
	{
		// The leaving character is reset to face 180 degrees, so it shows the same pose when it is
		// reached again.
		characterList[characterIndex].SetActive(false);
		Quaternion _rotation = Quaternion.Euler(0f, 180f, 0f);
		characterList[characterIndex].transform.rotation = _rotation;//equal rotate

		characterList[++characterIndex].SetActive(true);
		AvailableCharacter();

		// Stop before Play restarts the button animation even while it is still running.
		next.GetComponent<Animation>().Stop();
		next.GetComponent<Animation>().Play();
		
		characterName.text = character[characterIndex].name.Remove(character[characterIndex].name.Length - 5 );
	}

	public void PreviousCharacter()
	{
		characterList[characterIndex].SetActive(false);
		Quaternion _rotation = Quaternion.Euler(0f, 180f, 0f);
		characterList[characterIndex].transform.rotation = _rotation;

		characterList[--characterIndex].SetActive(true);
		AvailableCharacter();

		previous.GetComponent<Animation>().Stop();
		previous.GetComponent<Animation>().Play();
		
		characterName.text = character[characterIndex].name.Remove(character[characterIndex].name.Length - 5 );
	}

	public void LoadLevel()
	{
		// Lets Start reopen on this character next time; the account id is stored under its own
		// key.
		PlayerPrefs.SetInt("RecentCharacter" , characterIndex);//next time is show this character
		PlayerPrefs.SetString("account", account);

		logoAnimate.GetComponent<SceneChanger>().LogoAnimate();
		// Removes the banner requested in Start before leaving the lobby.
		adMob.bannerView.Destroy();
	}


	public void CoinBuy()
	{
		int _priceGold = character[characterIndex].GetComponent<CharacterInLobby>().goldPrice;
		int _gold = Database.AccountGold(account);
		// Because of the zero check, even a free character needs at least one gold: gold 0 with
		// price 0 is refused.
		if(_gold < _priceGold || _gold == 0)
		{
			// Turning the message off and on again restarts it when it is already showing.
			floatingMsg.gameObject.SetActive(false);
			floatingMsg.gameObject.SetActive(true);
			floatingMsg.text = "not enough coins";
			floatingMsg.GetComponent<FloatTextMsg>().FloatAnimate();
			return;
		}
		// Saves ownership, takes the gold, then refreshes the coin label and the buttons so that
		// play replaces the buy buttons.
		Database.CharacterSave(character[characterIndex].name.Remove(character[characterIndex].name.Length - 5), account, "A", 1, 0);
		Database.AccountDecreaseGold(account, _priceGold);
		accountCoins.text = Database.AccountGold(account).ToString();
		AvailableCharacter();
	}

	public void IAPBuy()
	{
		string _theChar = character[characterIndex].GetComponent<CharacterInLobby>().idIAP;
		// Matches the character's IAP id ordinally against the three known products; any other id
		// does nothing.
		if(string.Equals(_theChar, Purchaser.product_kaya, System.StringComparison.Ordinal))
		{
			iap.BuyKaya();
		}else if(string.Equals(_theChar, Purchaser.product_vegas, System.StringComparison.Ordinal))
		{
			iap.BuyVegas();
		}else if(string.Equals(_theChar, Purchaser.product_granny, System.StringComparison.Ordinal))
		{
			iap.BuyGranny();
		}else
		{}
	}

	public void OptionPanelClick()
	{
		optionPanel.SetActive(!optionPanel.activeInHierarchy);
	}

	public void ChangeNameClick()
	{
		changeNamePanel.SetActive(!changeNamePanel.activeInHierarchy);
		validateNameText.text = string.Empty;
		// Uses the same button choice as DatabaseCheck, but here the price label is also hidden
		// while the store is not initialized.
		int _logged = Database.AccountLoggedIn(account);
		if(_logged == 1)
		{
			changeNameOk.gameObject.SetActive(true);
			changeNameOkPurchase.gameObject.SetActive(false);
		}else if(_logged > 1)
		{
			changeNameOk.gameObject.SetActive(false);
			changeNameOkPurchase.gameObject.SetActive(true);
			if(iap.IsInitialized())
			{
				changeNameOkPurchase.GetComponentInChildren<Text>().gameObject.SetActive(true);
				changeNameOkPurchase.GetComponentInChildren<Text>().text = iap.GetPriceChangename;
			}else
			{
				changeNameOkPurchase.GetComponentInChildren<Text>().gameObject.SetActive(false);
			}
		}
	}

	public void ChangeNameOk()
	{
		// inputValidate returns either the literal "success" or a message that is shown to the
		// player.
		string _validate = inputValidate(editName.text);
		if(_validate == "success")
		{
			Database.AccountUpdateName(account, editName.text);
			changeNamePanel.SetActive(false);
			accountName.text = editName.text;
		}else
		{
			validateNameText.text = _validate;
		}
	}

	public void ChangeNameOkPurchase()
	{
		string _validate = inputValidate(editName.text);
		if(_validate == "success")
		{
			// Only starts the purchase; the name is not saved here.
			iap.BuyChangeName();
		}else
		{
			validateNameText.text = _validate;
		}
	}

	/// <summary>
	/// The length is checked first, so a 3-character name gets the length message even if it
	/// matches the current name; a valid-length name equal to the shown account name gets the
	/// unchanged message.
	/// </summary>
	public string inputValidate(string username)
	{
		string _result = "success";
		// Valid names are 6 to 10 characters long.
		if(username.Length < 6 || username.Length > 10)
		{
			_result = "username must be 6 to 10 characters long";
			return _result;
		}else if(username == accountName.text)
		{
			_result = "username has not change";
			return _result;
		}
		return _result;
	}

}
