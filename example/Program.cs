// The host, doing the engine's part and no more: it builds the Game scene and its prefabs in code,
// loads it, then runs frames of 0.02 s from commands read one a line and prints what a player sees.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Each frame advances game time by this many seconds, so "wait 1" runs 50 frames and a wait
    /// under 0.01 s runs none.
    /// </summary>
    const float FrameTime = 0.02f;

    /// <summary>
    /// Only these GameController method names can be reached by "click"; any other name makes the
    /// line an unknown command.
    /// </summary>
    static readonly string[] Buttons = { "PlayBtn", "HomeBtn", "ShowLeaderboard", "RateBtn", "MusicBtn", "PiratesBtn", "SelectPirateBtn", "PirateBackBtn", "EarnMoney" };

    /// <summary>
    /// The Pirate and Ship made by the latest BuildGame run, kept here so that Touch and Status can
    /// read them.
    /// </summary>
    static GameObject pirate;
    static Transform ship;

    // Arguments: the PlayerPrefs file, and a seed for Random if given.
    public static void Main(string[] args)
    {
        // With the invariant culture, float.TryParse reads "0.5" and the 0.## formats in Status
        // write a dot, whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Without arguments, the prefs are read from and saved to PlayerPrefs.txt in the working
        // directory. A seed that is not an integer makes int.Parse throw.
        PlayerPrefs.Open(args.Length > 0 ? args[0] : "PlayerPrefs.txt");
        if (args.Length > 1)
        {
            UnityEngine.Random.InitState(int.Parse(args[1]));
        }
        Application.identifier = "APP_IDENTIFIER_PLACEHOLDER";
        // The builder must be registered before LoadScene, which looks it up by the scene name.
        SceneManager.scenes["Game"] = BuildGame;
        SceneManager.LoadScene("Game");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Each line is split on spaces, with repeated spaces dropped. A recognised command
            // prints the status after it has run; anything else is echoed back as unknown, and no
            // frame runs for it.
            Console.WriteLine(Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)) ? Status() : "Unknown command: " + line);
        }
    }

    static bool Run(string[] words)
    {
        // A blank line gives null here, which matches no case and so counts as unknown.
        switch (words.FirstOrDefault())
        {
            // "wait N" runs frames with no tap. A missing or non-numeric N falls through to
            // default.
            case "wait" when words.Length == 2 && float.TryParse(words[1], out float seconds):
                for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
                {
                    Engine.Frame(FrameTime);
                }
                return true;
            // "tap" is one frame with the button down but not over a UI element, so the game sees
            // a tap on the play field.
            case "tap" when words.Length == 1:
                Engine.Frame(FrameTime, true);
                return true;
            // "click Name [ints]" first runs one frame whose tap lands on a UI element, then
            // invokes the named public method with the integers as arguments; "click
            // SelectPirateBtn 2" calls SelectPirateBtn(2). If the count of integers differs from
            // the method's parameters, Invoke throws.
            case "click" when words.Length > 1 && Buttons.Contains(words[1]) && words.Skip(2).All(word => int.TryParse(word, out _)):
                Engine.Frame(FrameTime, true, true);
                typeof(GameController).GetMethod(words[1]).Invoke(GameController.Instance, words.Skip(2).Select(word => (object)int.Parse(word)).ToArray());
                return true;
            // "coin" and "hit" run no frame; they only deliver a contact to the pirate's scripts.
            case "coin" when words.Length == 1:
                Touch("Coin", collider => collider);
                return true;
            case "hit" when words.Length == 1:
                Touch("Obstacle", collider => new Collision2D { collider = collider });
                return true;
            default:
                return false;
        }
    }

    // The pirate touches a shown object with the tag, while it still has a collider of its own.
    static void Touch(string tag, Func<Collider2D, object> contact)
    {
        GameObject touched = GameObject.FindWithTag(tag);
        if (touched == null || pirate.GetComponent<Collider2D>() == null)
        {
            Console.WriteLine("Nothing to touch: " + tag);
            return;
        }
        pirate.SendMessage(tag == "Coin" ? "OnTriggerEnter2D" : "OnCollisionEnter2D", contact(touched.GetComponent<Collider2D>()));
    }

    /// <summary>
    /// Builds a single line: the background sprite, each active panel with what it shows, the
    /// pirate's position, facing, sprite, animation state and collider offset, the ship's height
    /// and masts, and the count of unmuted music.
    /// </summary>
    static string Status()
    {
        GameController game = GameController.Instance;
        string status = "bg " + game.backgroundImg.sprite?.name;
        foreach (GameObject panel in new[] { game.menuRect, game.gameRect, game.deadRect, game.piratesRect }.Where(panel => panel.activeSelf))
        {
            status += " | " + panel.name + ":" + Show(panel.transform);
        }
        SpriteRenderer look = pirate.GetComponent<SpriteRenderer>();
        Animator animator = pirate.GetComponent<Animator>();
        BoxCollider2D box = pirate.GetComponent<BoxCollider2D>();
        status += $" | pirate {pirate.transform.position.x:0.##},{pirate.transform.position.y:0.##} faces {(look.flipX ? "left" : "right")} {look.sprite?.name}";
        status += (animator.enabled ? " " + animator.state : "") + (box == null ? "" : " box " + box.offset.x);
        status += $" | ship {ship.position.y:0.##} masts {ship.childCount}";
        // Masts are grouped by name with "(Clone)" removed, so spawned copies count with their
        // template. Each kind sums the coins in its active packs; for example, a Mast1 with one
        // shown pack of 3 coins plus a Mast1(Clone) with none gives "Mast1:3". GetChild(1) relies
        // on the layout that Mast builds.
        foreach (IGrouping<string, Transform> kind in Children(ship).GroupBy(mast => mast.name.Replace("(Clone)", "")).OrderBy(kind => kind.Key))
        {
            status += " " + kind.Key + ":" + kind.Sum(mast => Children(mast.GetChild(1)).Where(pack => pack.gameObject.activeSelf).Sum(pack => pack.childCount));
        }
        // Counts only sources on objects named exactly BgMusic that are not muted.
        return status + " | music " + UnityEngine.Object.FindObjectsOfType<AudioSource>().Count(source => source.name == "BgMusic" && !source.mute);
    }

    // The texts and pictures of a panel that show, depth first.
    static string Show(Transform parent)
    {
        string shown = "";
        // A child that is inactive or has zero x scale is skipped along with its whole subtree,
        // which hides the menu buttons until they are scaled up.
        foreach (Transform child in Children(parent).Where(child => child.gameObject.activeSelf && child.localScale.x > 0))
        {
            Image image = child.GetComponent<Image>();
            Text text = child.GetComponent<Text>();
            if (image != null)
            {
                // An image prints its sprite's name, marked "(black)" when it is tinted black.
                shown += " " + image.sprite.name + (image.color == Color.black ? "(black)" : "");
            }
            if (text != null && text.text != "")
            {
                shown += " " + text.text;
            }
            shown += Show(child);
        }
        return shown;
    }

    /// <summary>
    /// A snapshot array of the children at call time, in their order under the parent.
    /// </summary>
    static Transform[] Children(Transform parent) => Enumerable.Range(0, parent.childCount).Select(parent.GetChild).ToArray();

    /// <summary>
    /// LoadScene calls this while scripts are not woken on AddComponent, so every field below is
    /// set before any Awake runs.
    /// </summary>
    static void BuildGame()
    {
        Transform prefabs = Make("Prefabs");
        // Prefabs stays inactive, so the templates under it never wake and are never found.
        // Instantiate copies them as active root objects.
        prefabs.gameObject.SetActive(false);

        Transform controllerObject = Make("GameController");
        AudioSource coinSound = Make("CoinSound", controllerObject).gameObject.AddComponent<AudioSource>();
        coinSound.clip = new AudioClip { name = "coin" };
        GameController game = controllerObject.gameObject.AddComponent<GameController>();
        MastSpawner spawner = controllerObject.gameObject.AddComponent<MastSpawner>();

        game.backgroundImg = Make("Background").gameObject.AddComponent<SpriteRenderer>();
        game.backgrounds = new[] { Art("Background1"), Art("Background2") };
        game.pirates = new[] { Art("Pirate1"), Art("Pirate2"), Art("Pirate3") };
        game.musicOn = Art("MusicOn");
        game.musicOff = Art("MusicOff");
        game.select = Art("Select");
        game.buy = Art("Buy");

        Transform canvas = Make("Canvas");
        Transform menu = Make("Menu", canvas);
        game.menuRect = menu.gameObject;
        game.coinText = Label(menu, "");
        foreach (string name in new[] { "Play", "Pirates", "Leaderboard", "Rate", "Music", "EarnMoney" })
        {
            Image button = AddButton(menu, name);
            // Menu buttons start at zero scale, so Status leaves them out until the game scales
            // them up.
            button.transform.localScale = Vector2.zero;
            if (name == "Music")
            {
                game.musicImg = button;
            }
        }

        Transform gamePanel = Make("Game", canvas);
        game.gameRect = gamePanel.gameObject;
        game.coinTextGame = Label(gamePanel, "");
        game.scoreText = Label(gamePanel, "0m");
        Transform dead = Make("Dead", canvas, 0, 20);
        game.deadRect = dead.gameObject;
        Label(dead, "GAME OVER");
        AddButton(dead, "Home");
        AddButton(dead, "Leaderboard");
        Label(dead, "");
        Label(dead, "");
        Transform shop = Make("Shop", canvas);
        game.piratesRect = shop.gameObject;
        Label(shop, "PIRATES");
        game.coinTextShop = Label(shop, "");
        AddButton(shop, "Back");
        AddButton(shop, "Coin");
        // Each shop entry is named after its pirate's sprite and holds a portrait and a Buy button
        // with an empty label.
        Transform list = Make("List", Make("Viewport", Make("Scroll", shop)));
        foreach (Sprite portrait in game.pirates)
        {
            Transform entry = Make(portrait.name, list);
            Make("Portrait", entry).gameObject.AddComponent<Image>().sprite = portrait;
            Label(AddButton(entry, "Buy").transform, "");
        }
        // After loading, Menu is the only active panel.
        new[] { game.gameRect, game.deadRect, game.piratesRect }.ToList().ForEach(panel => panel.SetActive(false));

        pirate = Make("Pirate", null, 1.5f, -3).gameObject;
        pirate.AddComponent<SpriteRenderer>();
        pirate.AddComponent<AudioSource>();
        // The Animator and PirateController start disabled, so neither is started or updated until
        // the game enables them. The controller is still sent Awake, but not OnEnable.
        pirate.AddComponent<Animator>().enabled = false;
        pirate.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        // Status prints this offset as "box 0.2" while the collider exists.
        pirate.AddComponent<BoxCollider2D>().offset = new Vector2(0.2f, 0);
        PirateController controller = pirate.AddComponent<PirateController>();
        controller.enabled = false;
        controller.side = new AudioClip { name = "side" };
        controller.die = new AudioClip { name = "die" };
        game.pirate = pirate;
        spawner.pirate = pirate.transform;

        // Kinematic, so the ship moves only by its velocity and never falls. Its first mast is
        // built in place as lastMast; the three templates are what the spawner copies.
        ship = Make("Ship", null, 0, -4);
        game.shipRb = ship.gameObject.AddComponent<Rigidbody2D>();
        game.shipRb.bodyType = RigidbodyType2D.Kinematic;
        spawner.ship = ship;
        spawner.lastMast = Mast("Mast1", ship);
        spawner.mastPrefabs = new[] { "Mast1", "Mast2", "Mast3" }.Select(name => Mast(name, prefabs).gameObject).ToArray();

        game.adsControllerPrefab = Make("AdsController", prefabs).gameObject;
        game.adsControllerPrefab.AddComponent<AdsController>();
        game.bgMusicPrefab = Make("BgMusic", prefabs).gameObject;
        game.bgMusicPrefab.AddComponent<AudioSource>().clip = new AudioClip { name = "music" };
        Make("PlayServices").gameObject.AddComponent<PlayServices>();
    }

    // A mast 4 high: child 0 is its top, child 1 its hidden coin packs, and it holds an obstacle.
    static Transform Mast(string name, Transform parent)
    {
        // Packs alternate x = 1.5, -1.5, 1.5 at heights 1, 2 and 3, with three coins each 0.3
        // apart. The obstacle sits at (-1.5, 2).
        Transform mast = Make(name, parent);
        Make("Top", mast, 0, 4);
        Transform packs = Make("CoinPacks", mast);
        for (int i = 0; i < 3; i++)
        {
            Transform pack = Make("CoinPack", packs, i % 2 == 0 ? 1.5f : -1.5f, i + 1);
            // Hidden packs are neither touchable by "coin" nor counted by Status.
            pack.gameObject.SetActive(false);
            for (int j = 0; j < 3; j++)
            {
                Solid(Make("Coin", pack, 0, j * 0.3f), "Coin");
            }
        }
        Solid(Make("Obstacle", mast, -1.5f, 2), "Obstacle");
        return mast;
    }

    static void Solid(Transform body, string tag)
    {
        // The tag is what Touch searches for, and the collider is what it passes to the pirate.
        body.gameObject.tag = tag;
        body.gameObject.AddComponent<BoxCollider2D>();
    }

    static Transform Make(string name, Transform parent = null, float x = 0, float y = 0)
    {
        Transform made = new GameObject(name).transform;
        // The parent is set before the local position, because setting the parent keeps the world
        // position; in the other order, the given x and y would end up as world coordinates.
        made.parent = parent;
        made.localPosition = new Vector2(x, y);
        return made;
    }

    /// <summary>
    /// A sprite here is only a name, which Status prints.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };

    static Text Label(Transform parent, string text)
    {
        Text label = Make("Text", parent).gameObject.AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Image AddButton(Transform parent, string name)
    {
        Transform button = Make(name, parent);
        button.gameObject.AddComponent<Button>();
        Image image = button.gameObject.AddComponent<Image>();
        // The image shows a sprite named after the button, which is how Status displays the
        // button.
        image.sprite = Art(name);
        return image;
    }
}
