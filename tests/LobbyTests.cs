/*
 * Runs the program's start as a player would and checks the lobby: creating and reloading an
 * account, browsing heroes, buying them with gold or through the store stub, renaming, audio
 * options and the hand-off to the Game scene. StartTests gives every test a new data folder and a
 * declining store before Program.Start, and deletes the folder on Dispose. Tests run one at a time
 * because they share static state such as UnityPurchasing.catalog and approve, the data path and
 * the loaded scene.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the start as a player would: commands, then what the scene shows.</summary>
public abstract class StartTests : IDisposable
{
    /// <summary>
    /// A folder under the temp path named by a random GUID, so no test sees another's saved
    /// account; Dispose deletes it with all its contents.
    /// </summary>
    readonly string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());

    /// <summary>
    /// Both are set before Program.Start, so the start sees the empty folder and a store that
    /// declines purchases.
    /// </summary>
    protected StartTests()
    {
        Application.persistentDataPath = data;
        UnityPurchasing.approve = false;
        Program.Start();
    }

    public void Dispose() => Directory.Delete(data, true);

    /// <summary>
    /// Returns only the last command's screen text, or an empty string when no command is given.
    /// </summary>
    protected static string Run(params string[] commands)
    {
        string screen = "";
        foreach (var command in commands) screen = Program.Run(command);
        return screen;
    }

    /// <summary>
    /// Find throws a NullReferenceException when GameObject.Find returns null, so it doubles as an
    /// assertion; Shown makes the same lookup without throwing.
    /// </summary>
    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    protected static string Text(string name) => Find<Text>(name).text;
    protected static bool Shown(string name) => GameObject.Find(name) != null;
    protected static LobbyManager Lobby => Find<LobbyManager>("LobbyManager");
    /// <summary>
    /// Passing a negative amount to AccountDecreaseGold adds gold: GiveGold(150) decreases by -150.
    /// </summary>
    protected static void GiveGold(int gold) => Database.AccountDecreaseGold(Lobby.account, -gold);
}

public class LobbyTests : StartTests
{
    [Fact]
    public void OpenLobbyRegistersANewDeviceAndFindsItAgain()
    {
        // A new device gets the name Player plus the first four characters of its device id, the
        // first hero and no coins, and its first rename is the free one.
        Assert.Equal("Player" + SystemInfo.deviceUniqueIdentifier.Substring(0, 4), Text("AccountName"));
        Assert.Equal(("Adam", "0"), (Text("CharacterName"), Text("AccountCoins")));
        Assert.True(Shown("Play"));
        Assert.Contains("banner loaded", Run("call ChangeNameClick"));
        Assert.True(Shown("ChangeNameOk") && !Shown("ChangeNameOkPurchase"));

        // With 150 gold, buying Kaya at 100 leaves 50. A second Program.Start on the same data
        // folder then finds the account and the recent hero.
        GiveGold(150);
        Run("call NextCharacter", "call CoinBuy", "call LoadLevel");
        Program.Start();
        Assert.Equal(("Kaya", "50"), (Text("CharacterName"), Text("AccountCoins")));
        Assert.True(Shown("Play"));
    }

    [Fact]
    public void BrowseShowsEachHerosPricesAndArrows()
    {
        // At the first hero Previous is hidden. Kaya costs 100 gold, shown red with 0 gold, and
        // $0.99 from the stub catalog, and Play is hidden for an unowned hero. Two more Next reach
        // a fourth hero where Next is hidden, and Previous goes back to Vegas at 200.
        Assert.False(Shown("Previous"));
        Run("call NextCharacter");
        Assert.Equal(("Kaya", "100", "$0.99"), (Text("CharacterName"), Text("CoinBuyText"), Text("CreditBuyText")));
        Assert.Equal(Color.red, Find<Text>("CoinBuyText").color);
        Assert.False(Shown("Play"));
        Run("call NextCharacter", "call NextCharacter");
        Assert.False(Shown("Next"));
        Run("call PreviousCharacter");
        Assert.Equal(("Vegas", "200"), (Text("CharacterName"), Text("CoinBuyText")));
    }

    [Fact]
    public void PriceTurnsWhiteAgainWhenTheGoldIsEnough()
    {
        // With 150 gold, Vegas's 200 shows red and Kaya's 100 shows white.
        GiveGold(150);
        Run("call NextCharacter", "call NextCharacter");
        Assert.Equal(Color.red, Find<Text>("CoinBuyText").color);
        Run("call PreviousCharacter");
        Assert.Equal(Color.white, Find<Text>("CoinBuyText").color);
    }

    [Fact]
    public void CoinBuyRefusesShortGoldThenBuysWithEnough()
    {
        // The refusal message is gone 65 frames later. With 150 gold the purchase leaves 50 and
        // replaces CoinBuy with Play.
        Run("call NextCharacter", "call CoinBuy");
        Assert.Equal("not enough coins", Text("FloatingMessage"));
        Run("wait 65");
        Assert.False(Shown("FloatingMessage"));

        GiveGold(150);
        Run("call CoinBuy");
        Assert.Equal(50, Database.AccountGold(Lobby.account));
        Assert.True(Shown("Play") && !Shown("CoinBuy"));
    }

    [Fact]
    public void NoGoldRefusesEvenAFreeHero()
    {
        // With 0 gold the purchase is refused even at a gold price of 0.
        Lobby.character[1].GetComponent<CharacterInLobby>().goldPrice = 0;
        Run("call NextCharacter", "call CoinBuy");
        Assert.True(Shown("FloatingMessage"));
        Assert.False(Shown("Play"));
    }

    [Fact]
    public void StoreDeclinesByDefaultAndGrantsWhenApproved()
    {
        // The base constructor leaves approve false, so the first store purchase is declined. Once
        // it is approved, Kaya joins the account's characters and Play appears.
        Run("call NextCharacter", "call IAPBuy");
        Assert.False(Shown("Play"));
        UnityPurchasing.approve = true;
        Run("call IAPBuy");
        Assert.True(Shown("Play"));
        Assert.Contains("Kaya", Database.CharactersForAccount(Lobby.account).Keys);
    }

    [Fact]
    public void StoreSellsNothingItDoesNotKnow()
    {
        // The stub gives an id missing from the catalog a null price and marks it unavailable.
        // After the Lobby scene is reloaded, Vegas shows a null creditPrice and stays unbought
        // even with approve set.
        UnityPurchasing.catalog.Remove("vegas01");
        UnityPurchasing.approve = true;
        SceneManager.LoadScene("Lobby");
        Program.Frame();
        Run("call NextCharacter", "call NextCharacter", "wait 1");
        Assert.Null(GameObject.Find("Vegas_Hero(Clone)").GetComponent<CharacterInLobby>().creditPrice);
        Run("call IAPBuy");
        Assert.False(Shown("Play"));
    }

    [Fact]
    public void RenameValidatesThenIsFreeOnceThenGoesThroughTheStore()
    {
        Run("call ChangeNameClick");
        // Names of 3 and 11 characters are refused, as is the current name; Runner1, at 7
        // characters, is taken for free and saved.
        foreach (var name in new[] { "abc", "abcdefghijk" })
        {
            Run("type " + name, "call ChangeNameOk");
            Assert.Equal("username must be 6 to 10 characters long", Text("ValidateName"));
        }
        Run("type " + Text("AccountName"), "call ChangeNameOk");
        Assert.Equal("username has not change", Text("ValidateName"));
        Run("type Runner1", "call ChangeNameOk");
        Assert.Equal(("Runner1", "Runner1"), (Text("AccountName"), Database.AccountName(Lobby.account)));
        Assert.False(Shown("ChangeNamePanel"));

        // The second rename shows the $0.49 store price instead of the free button and changes
        // nothing while the store declines; once approved, it saves Runner2.
        Run("call ChangeNameClick", "type Runner2", "call ChangeNameOkPurchase");
        Assert.Equal("$0.49", Text("ChangeNameOkPurchaseText"));
        Assert.False(Shown("ChangeNameOk"));
        Assert.Equal("Runner1", Database.AccountName(Lobby.account));
        UnityPurchasing.approve = true;
        Run("call ChangeNameOkPurchase");
        Assert.Equal(("Runner2", "Runner2"), (Text("AccountName"), Database.AccountName(Lobby.account)));
    }

    [Fact]
    public void OptionsSetVolumesAndClick()
    {
        Run("call OptionPanelClick", "call SetMusicVolume -20", "call SetSoundVolume -5", "call ClickMenu");
        Assert.True(Shown("OptionPanel"));
        // The mixer sits in AudioManager's private masterMixer field and is read by reflection.
        // The volumes must reach both its Music and Sound parameters and PlayerPrefs, and the
        // panel stays open after ClickMenu.
        var mixer = (AudioMixer)typeof(AudioManager).GetField("masterMixer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Find<AudioManager>("AudioManager"));
        mixer.GetFloat("Music", out var music);
        mixer.GetFloat("Sound", out var sound);
        Assert.Equal((-20f, -5f), (music, sound));
        Assert.Equal((-20f, -5f), (PlayerPrefs.GetFloat("MusicValue"), PlayerPrefs.GetFloat("SoundValue")));
        Assert.True(Find<AudioSource>("AudioManager").isPlaying);
    }

    [Fact]
    public void PlayRemembersTheHeroAndLoadsTheGameAfterTheLogo()
    {
        // Next then Previous returns to the first hero, index 0. LoadLevel destroys the banner,
        // plays the Logo animation and saves the recent hero and the account key. The scene is
        // still Lobby after 55 frames and Game after 65.
        Run("call NextCharacter", "call PreviousCharacter");
        var screen = Run("call LoadLevel");
        Assert.Contains("banner destroyed", screen);
        Assert.True(Find<Animation>("Logo").isPlaying);
        Assert.True(PlayerPrefs.GetInt("RecentCharacter") == 0 && PlayerPrefs.HasKey("account"));
        Run("wait 55");
        Assert.Equal("Lobby", PlayerLoop.scene);
        Run("wait 10");
        Assert.Equal("Game", PlayerLoop.scene);
    }

    [Fact]
    public void SixtyFramesASecondAreRequestedAndUsed()
    {
        // The program asks for 60 frames a second, and each frame advances time by exactly 1/60.
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(1f / 60, Time.deltaTime);
    }
}
