// The start: loads the Lobby, runs the frames and reads one command a line from standard input,
// printing what the screen would show after each. Contacts are the host's: it delivers them as the
// physics engine would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    static readonly List<GameObject> touching = new List<GameObject>();
    static readonly string[] sounds = { "jump", "damaged", "fail", "finished", "HP", "tornado", "power jump", "shield" };

    public static void Main()
    {
        Start();
        Console.WriteLine(Screen());
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
        {
            Console.WriteLine("> " + line);
            Console.WriteLine(Run(line));
        }
    }

    public static void Start()
    {
        Scenes.Register();
        SceneManager.LoadScene("Lobby");
        Frame();
    }

    static GameObject Hero => GameObject.FindGameObjectWithTag("Player");

    /// <summary>One frame: the ground holds the hero it touches until the hero moves up off it.</summary>
    public static void Frame()
    {
        var body = Hero?.GetComponent<Rigidbody>();
        foreach (var ground in touching.ToList())
        {
            if (body == null || body.velocity.y > 0 || !ground.activeInHierarchy)
            {
                Leave(ground);
                continue;
            }
            body.velocity = new Vector3(body.velocity.x, 0, body.velocity.z);
            body.gameObject.SendMessage("OnCollisionStay", new Collision(ground));
        }
        var scene = PlayerLoop.scene;
        PlayerLoop.Frame();
        if (PlayerLoop.scene == scene) return;
        // A new scene: the hero, if there is one, stands on the first ground.
        touching.Clear();
        if (Hero != null) Land(GameObject.Find("Ground0"));
    }

    static void Land(GameObject ground)
    {
        touching.Add(ground);
        Hero.SendMessage("OnCollisionEnter", new Collision(ground));
    }

    static void Leave(GameObject ground)
    {
        touching.Remove(ground);
        Hero?.SendMessage("OnCollisionExit", new Collision(ground));
    }

    public static string Run(string line)
    {
        var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var rest = words.Length > 1 ? words[1] : "";
        try
        {
            switch (words.FirstOrDefault())
            {
                case "call":
                    var name = rest.Split(' ')[0];
                    var target = PlayerLoop.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>())
                        .Select(b => (b, m: b.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)))
                        .FirstOrDefault(t => t.m != null);
                    if (target.m == null) return "no method " + name + " in this scene";
                    var args = target.m.GetParameters().Select(p => Convert.ChangeType(rest.Split(' ')[1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                    target.m.Invoke(target.b, BindingFlags.DoNotWrapExceptions, null, args, null);
                    break;
                case "type":
                    var field = GameObject.Find("EditName");
                    if (field == null) return "the name field is not shown";
                    field.GetComponent<InputField>().text = rest;
                    break;
                case "wait":
                    for (int i = int.Parse(rest); i > 0; i--) Frame();
                    return Screen();
                case "tap":
                    TouchInput.tap = true;
                    break;
                case "at":
                    var xy = rest.Split(' ').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                    Hero.transform.position = new Vector3(xy[0], xy[1], 0);
                    // Placed elsewhere, the hero leaves the ground it touched.
                    touching.ToList().ForEach(Leave);
                    break;
                case "land":
                    var ground = GameObject.Find(rest);
                    if (ground?.tag != "Ground") return "no ground " + rest;
                    if (ground.GetComponent<Collider>().isTrigger) return rest + " is a trigger now: the hero passes through";
                    Land(ground);
                    break;
                case "leave":
                    var left = GameObject.Find(rest);
                    if (!touching.Contains(left)) return "the hero is not on " + rest;
                    Leave(left);
                    break;
                case "pick":
                    var item = GameObject.FindGameObjectWithTag(rest);
                    if (item == null) return "no item tagged " + rest;
                    Hero.SendMessage("OnTriggerEnter", item.GetComponent<Collider>());
                    break;
                case "hit":
                    var obstacle = GameObject.FindGameObjectWithTag("Obstacle");
                    if (obstacle == null) return "no obstacle left";
                    obstacle.SendMessage("OnParticleCollision", Hero);
                    Hero.SendMessage("OnParticleCollision", obstacle);
                    break;
                default:
                    return "unknown command: " + line + " (call, type, wait, tap, at, land, leave, pick, hit, quit)";
            }
            Frame();
            return Screen();
        }
        catch (Exception e)
        {
            return "cannot " + line + ": " + e.GetType().Name + ": " + e.Message;
        }
    }

    static string Screen()
    {
        var shown = PlayerLoop.Objects.Where(o => o.activeInHierarchy).ToList();
        string Colour(Text t) => t.color.Equals(Color.red) ? " (red)" : "";
        var lines = new List<string> { "[" + PlayerLoop.scene + "] " + Application.targetFrameRate + " fps" };
        if (Hero == null)
        {
            var texts = shown.Select(o => o.GetComponent<Text>()).Where(t => t != null && t.transform.parent?.GetComponent<Button>() == null);
            lines.Add("texts: " + string.Join(", ", texts.Select(t => t.gameObject.name + " \"" + t.text + "\"" + Colour(t))));
            var buttons = shown.Select(o => o.GetComponent<Button>()).Where(b => b != null).Select(b =>
            {
                var text = b.GetComponentInChildren<Text>();
                return b.gameObject.name + (text != null && text.gameObject.activeSelf ? " \"" + text.text + "\"" + Colour(text) : "");
            });
            lines.Add("buttons: " + string.Join(", ", buttons));
            var lobby = GameObject.Find("LobbyManager")?.GetComponent<LobbyManager>();
            var banner = (typeof(LobbyManager).GetField("adMob", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lobby) as Admob)?.bannerView;
            var audio = GameObject.Find("AudioManager");
            var mixer = (AudioMixer)typeof(AudioManager).GetField("masterMixer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(audio.GetComponent<AudioManager>());
            mixer.GetFloat("Music", out var music);
            mixer.GetFloat("Sound", out var sound);
            lines.Add("panels: " + string.Join(", ", shown.Where(o => o.name.EndsWith("Panel")).Select(o => o.name))
                + " | banner " + (banner == null ? "none" : banner.destroyed ? "destroyed" : "loaded")
                + " | logo " + (GameObject.Find("Logo").GetComponent<Animation>().isPlaying ? "animating" : "still")
                + FormattableString.Invariant($" | music {music} (saved {PlayerPrefs.GetFloat("MusicValue")}) sound {sound} (saved {PlayerPrefs.GetFloat("SoundValue")})")
                + (audio.GetComponent<AudioSource>().isPlaying ? " | click playing" : ""));
            return string.Join("\n", lines);
        }
        var body = Hero.GetComponent<Rigidbody>();
        var character = Hero.GetComponent<Character>();
        lines.Add($"hero at {Hero.transform.position} velocity {body.velocity} {(Character.CharacterState)character.state} Grounded {character.Grounded}"
            + (Hero.transform.parent == null ? "" : " riding " + Hero.transform.parent.gameObject.name));
        lines.Add(FormattableString.Invariant($"camera y {Camera.main.transform.position.y:F2}, cinemachine follows {GameObject.Find("CMVirtualCamera").GetComponent<Cinemachine.CinemachineVirtualCamera>().Follow?.gameObject.name}"));
        lines.Add("platforms: " + string.Join(", ", PlayerLoop.Objects.Where(o => o.tag == "Ground").Select(o =>
            FormattableString.Invariant($"{o.name} {(o.activeSelf ? (o.GetComponent<Collider>().isTrigger ? "trigger" : "solid") : "hidden")} x {o.transform.position.x:F2}"))));
        var playing = Hero.GetComponents<AudioSource>().Select((s, i) => s.isPlaying ? sounds[i] + " sound" : null)
            .Concat(PlayerLoop.Objects.Where(o => o.activeInHierarchy && o.GetComponent<ParticleSystem>()?.isPlaying == true).Select(o => o.name))
            .Where(s => s != null);
        lines.Add("playing: " + string.Join(", ", playing) + " | trail " + (Hero.GetComponent<TrailRenderer>().enabled ? "on" : "off")
            + " | obstacles " + string.Join(", ", PlayerLoop.Objects.Where(o => o.tag == "Obstacle").Select(o => o.name + (o.activeSelf ? "" : " hidden"))));
        return string.Join("\n", lines);
    }
}
