// The engine's part: builds the Lobby and Game scenes as their scene files would hold them, and
// hands the player's input on to the hero.
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>The heroes in the lobby: prefab name (a five-character suffix), gold price, store product.</summary>
    static readonly (string name, int gold, string product)[] heroes =
        { ("Adam_Hero", 0, ""), ("Kaya_Hero", 100, "kaya01"), ("Vegas_Hero", 200, "vegas01"), ("Granny_Hero", 300, "granny01") };

    public static void Register()
    {
        UnityPurchasing.catalog = new() { ["kaya01"] = "$0.99", ["vegas01"] = "$1.99", ["granny01"] = "$2.99", ["changename01"] = "$0.49" };
        PlayerLoop.sceneBuilder = name =>
        {
            if (name == "Lobby") Lobby();
            else if (name == "Game") Game();
            else throw new ArgumentException("no scene " + name);
        };
    }

    static GameObject Make(string name, float x = 0, float y = 0, string tag = "Untagged", GameObject parent = null)
    {
        var o = new GameObject(name) { tag = tag };
        o.transform.position = new Vector3(x, y, 0);
        o.transform.parent = parent?.transform;
        return o;
    }

    static T Add<T>(GameObject o, params object[] fields) where T : Component, new()
    {
        var c = o.AddComponent<T>();
        PlayerLoop.Set(c, fields);
        return c;
    }

    static Button MakeButton(string name, GameObject parent = null, bool withText = false, bool active = true)
    {
        var o = Make(name, parent: parent);
        if (withText) Add<Text>(Make(name + "Text", parent: o));
        if (name == "Next" || name == "Previous") o.AddComponent<Animation>();
        o.SetActive(active);
        return o.AddComponent<Button>();
    }

    static Text MakeText(string name, GameObject parent = null) => Add<Text>(Make(name, parent: parent));

    static void Lobby()
    {
        Make("ApplicationSetting").AddComponent<ApplicationSetting>();
        var iap = Make("IAPManager").AddComponent<Purchaser>();
        var prefabs = heroes.Select(h =>
        {
            var prefab = Make(h.name);
            Add<CharacterInLobby>(prefab, "goldPrice", h.gold, "idIAP", h.product, "characterClass", "A", "creditPrice", UnityPurchasing.catalog.GetValueOrDefault(h.product));
            prefab.SetActive(false);
            return prefab;
        }).ToArray();
        var renamePanel = Make("ChangeNamePanel");
        var logo = Make("Logo");
        logo.AddComponent<Animation>();
        logo.AddComponent<SceneChanger>();
        var message = MakeText("FloatingMessage");
        message.gameObject.AddComponent<Animation>();
        message.gameObject.AddComponent<FloatTextMsg>();
        message.gameObject.SetActive(false);
        Add<LobbyManager>(Make("LobbyManager"), "character", prefabs, "standPoint", Make("StandPoint", 0, -1),
            "next", MakeButton("Next"), "previous", MakeButton("Previous"), "play", MakeButton("Play"),
            "coinBuy", MakeButton("CoinBuy", null, true, false), "creditBuy", MakeButton("CreditBuy", null, true, false),
            "characterName", MakeText("CharacterName"), "accountCoins", MakeText("AccountCoins"), "accountName", MakeText("AccountName"),
            "editName", Make("EditName", parent: renamePanel).AddComponent<InputField>(), "validateNameText", MakeText("ValidateName", renamePanel),
            "changeNameOk", MakeButton("ChangeNameOk", renamePanel), "changeNameOkPurchase", MakeButton("ChangeNameOkPurchase", renamePanel, true, false),
            "changeNamePanel", renamePanel, "optionPanel", Make("OptionPanel"), "logoAnimate", logo, "floatingMsg", message, "iap", iap);
        renamePanel.SetActive(false);
        GameObject.Find("OptionPanel").SetActive(false);
        var audio = Make("AudioManager");
        Add<AudioSource>(audio, "clip", new AudioClip());
        Add<AudioManager>(audio, "masterMixer", new AudioMixer());
    }

    static void Game()
    {
        var hero = Make("Hero", 0, 0, "Player");
        hero.AddComponent<Rigidbody>();
        hero.AddComponent<Animator>();
        hero.AddComponent<CapsuleCollider>();
        // jump, damaged, fail, finished, HP, tornado, power jump, shield: the shield clip is the long one.
        for (int i = 0; i < 8; i++) Add<AudioSource>(hero, "clip", new AudioClip { length = i == 7 ? 4 : 1 });
        hero.AddComponent<TrailRenderer>();
        Add<Character>(hero, "damagedMoveSpeed", 0.5f);
        hero.AddComponent<TouchInput>();
        foreach (var fx in new[] { "ShieldFx", "ElectricFx", "Hit" }) Make(fx, tag: fx).AddComponent<ParticleSystem>();
        var rig = Make("CameraRig", 0, 1);
        rig.AddComponent<CameraFollow>();
        var camera = Make("MainCamera", 0, 1, "MainCamera", rig);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraShake>();
        Make("CMVirtualCamera").AddComponent<CinemachineVirtualCamera>().gameObject.AddComponent<CinemachineFollow>();
        for (int i = 0; i < 4; i++)
        {
            var ground = Make("Ground" + i, 0, i * 3 - 0.5f, "Ground");
            ground.AddComponent<Collider>();
            ground.AddComponent<Platform>();
            ground.AddComponent<PlatformDestroy>();
            if (i == 1) Add<PlatformMove>(ground, "maxPosX", 2f);
        }
        foreach (var item in new[] { "ItemHP", "ItemBoost", "ItemShield", "ItemPowerJump" })
            Add<Collider>(Make(item, 1, 3, item), "isTrigger", true);
        for (int i = 1; i <= 2; i++)
        {
            var obstacle = Make("Obstacle" + i, i, -0.3f, "Obstacle");
            obstacle.AddComponent<ParticleSystem>();
            Add<AttackPower>(obstacle, "clave", obstacle);
        }
    }
}

/// <summary>The touch control: hands the player's jump input on to the hero each frame.</summary>
public class TouchInput : MonoBehaviour
{
    public static bool tap;

    void Update()
    {
        GetComponent<Character>().Move(tap);
        tap = false;
    }
}
