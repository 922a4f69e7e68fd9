/*
 * Registers how to build each scene, and builds "Main" entirely in code: camera, player, three
 * allies and three enemies, UI, and a GameManager whose fields are assigned one by one. Every
 * object goes through Make, which sets name, tag, parent, local position and active state in that
 * order. Fighter binds each combatant's sprites, hit boxes and sounds to its AI through dynamic.
 * fighterClips is one dictionary instance shared by the Animator of every fighter and every ending
 * figure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using TGS;
using EnemyAI;
using ThirdPersonCameraWithLockOn;

/// <summary>
/// Builds each scene that the game loads from the real classes, wired field by field as the scene
/// would be, with blank placeholder sprites and clips where art and sound would be.
/// </summary>
public static class Scenes
{
    /// <summary>The clip events that the fighters' animator sends, shared by the ending figures.</summary>
    public static readonly Dictionary<string, (string method, float time)[]> fighterClips = new Dictionary<string, (string, float)[]>
    {
        // A bare key is a trigger whose events fire once. A "parameter=value" key is a state whose
        // events repeat while the parameter keeps that value, with a period equal to its latest
        // event time. So State=3 loops every 0.5 s and sends FootP at 0.25 s and 0.5 s of each
        // loop, once every 0.25 s in all.
        ["Slash1H"] = new[] { ("SwordP", 0.1f), ("BoxOn", 0.2f), ("BoxOff", 0.4f) },
        ["State=3"] = new[] { ("FootP", 0.25f), ("FootP", 0.5f) },
        ["Damage"] = new[] { ("DamageDelay", 0.3f) },
    };

    /// <summary>
    /// Only stores the delegates; none of them runs here. Program calls this before its first
    /// LoadScene.
    /// </summary>
    public static void Register()
    {
        SceneManager.builders["Logo"] = () => Make("Logo").AddComponent<Logo>();
        SceneManager.builders["Title"] = () => Make("Title").AddComponent<Title3>();
        SceneManager.builders["Main"] = BuildMain;
    }

    /// <summary>
    /// The parent is set before localPosition, so at is relative to the parent when there is one.
    /// The hit boxes use this to sit one unit off their fighter.
    /// </summary>
    static GameObject Make(string name, string tag = "Untagged", GameObject parent = null, Vector3 at = default, bool active = true)
    {
        var o = new GameObject(name) { tag = tag };
        if (parent != null) o.transform.parent = parent.transform;
        o.transform.localPosition = at;
        o.SetActive(active);
        return o;
    }

    /// <summary>
    /// Appends the index to the name: Many("IconPanel", 3, ...) gives IconPanel0, IconPanel1 and
    /// IconPanel2, in that order.
    /// </summary>
    static T[] Many<T>(string name, int count, Func<string, T> make) => Enumerable.Range(0, count).Select(i => make(name + i)).ToArray();
    static Sprite[] Sprites(string name, int count) => Many(name, count, n => new Sprite { name = n });
    static AudioClip Clip(string name) => new AudioClip { name = name };
    static TextMeshProUGUI Text(string name, GameObject parent) => Make(name, parent: parent).AddComponent<TextMeshProUGUI>();

    static void BuildMain()
    {
        Make("Grid").AddComponent<TerrainGridSystem>();
        // Made inactive, so the block effect and treasure box parented here are not active in the
        // hierarchy. The tests look for a "BlockEffect(Clone)" once a block happens.
        var prefabs = Make("Prefabs", active: false);

        // From (0, 4, -8), pitched 20 degrees about X, the camera looks slightly down along +Z,
        // toward the fighters' rows.
        var cam = Make("Main Camera", "MainCamera", at: new Vector3(0, 4, -8));
        cam.transform.rotation = Quaternion.Euler(20, 0, 0);
        cam.AddComponent<Camera>();
        cam.AddComponent<ThirdPersonCamera>();
        cam.AddComponent<CameraRotate>();

        // The player: its body turns to the camera and shows one of four direction sprites, each
        // with helmet, shield, weapon and hair parts.
        var player = Make("Player", "Player");
        player.AddComponent<CharacterController>();
        player.AddComponent<Rigidbody>();
        var playerAnim = player.AddComponent<Animator>();
        // The player gets its own clips, not fighterClips. State=3 sends FootP every 0.5 s and
        // Run=True sends FootP2 every 0.3 s. The key reads "True" because a bool converts to that
        // string.
        playerAnim.clips["State=3"] = new[] { ("FootP", 0.5f) };
        playerAnim.clips["Run=True"] = new[] { ("FootP2", 0.3f) };
        player.AddComponent<AudioSource>();
        var body = Make("Body", parent: player);
        body.AddComponent<CameraY>();
        // Every array built from sides keeps the order Front, Back, Left, Right. Index 0 is
        // therefore the front view in the parts, in their renderers and in the controller's four
        // fields.
        var sides = new[] { "Front", "Back", "Left", "Right" }.Select(n => Make(n, parent: body)).ToArray();
        GameObject[] Parts(string part) => sides.Select(s => Make(s.name + part, parent: s)).ToArray();
        GameObject[] helmets = Parts("Helmet"), shields = Parts("Shield"), weapons = Parts("Weapon"), hair = Parts("Hair");
        // Each call adds a new SpriteRenderer, so each parts array goes through it once. As a
        // result, gm.helmet and gm.helmetParts refer to the same objects.
        SpriteRenderer[] Renderers(GameObject[] parts) => parts.Select(p => p.AddComponent<SpriteRenderer>()).ToArray();
        var pc = player.AddComponent<PlayerController>();
        (pc.front, pc.back, pc.left, pc.right) = (sides[0], sides[1], sides[2], sides[3]);
        pc.rotateSpeed = 10f;
        pc.footSounds = Clip("Footstep");
        pc.animC1 = new RuntimeAnimatorController { name = "FirstPerson" };
        pc.animC2 = new RuntimeAnimatorController { name = "ThirdPerson" };

        var blockEffect = Make("BlockEffect", parent: prefabs);
        // i = 0, 1, 2 gives x = -3, 0, 3, with allies on z = 4 and enemies on z = 12. So Ally1 at
        // (0, 0, 4) faces Enemy1 at (0, 0, 12), 8 units away. All six fighters share one
        // blockEffect.
        for (int i = 0; i < 3; i++)
        {
            Fighter<FriendAI>("Ally" + i, "Friend", "PSword", new Vector3(-3 + 3 * i, 0, 4), blockEffect);
            Fighter<EnemyAI2>("Enemy" + i, "Enemy", "ESword", new Vector3(-3 + 3 * i, 0, 12), blockEffect);
        }

        var ui = Make("NormalUI");
        var ranking = Make("RankingPanel");
        var rankingObj = Make("Ranking", parent: ranking);
        rankingObj.AddComponent<TresureLeaderboard2>().rankingText = rankingObj.AddComponent<TextMeshProUGUI>();
        var roundObject = Make("Round", parent: ui);
        var roundText = Text("RoundText", roundObject).gameObject;
        var gameOver = Make("GameOverText", parent: ui);
        var panels = Many("IconPanel", 3, n => Make(n, parent: ui));
        Image[] Icons(GameObject panel, int count) => Many(panel.name + "Icon", count, n => Make(n, parent: panel).AddComponent<Image>());
        // An inactive team of three figures whose Animators share fighterClips, so the figures
        // receive the same events as the fighters.
        GameObject Team(string name)
        {
            var team = Make(name, active: false);
            foreach (var figure in Many(name + "Figure", 3, n => Make(n, parent: team)))
            {
                figure.AddComponent<Animator>().clips = fighterClips;
                figure.AddComponent<Dummy>();
            }
            return team;
        }

        var managerObject = Make("GameManager");
        managerObject.AddComponent<AudioSource>();
        var gm = managerObject.AddComponent<GameManager>();
        gm.friendBar = Make("FriendBar", parent: ui).AddComponent<SimpleHealthBar>();
        gm.enemyBar = Make("EnemyBar", parent: ui).AddComponent<SimpleHealthBar>();
        gm.friendAreaSound = Clip("FriendArea");
        gm.enemyAreaSound = Clip("EnemyArea");
        gm.friendImage = Make("FriendImage", parent: ui);
        gm.enemyImage = Make("EnemyImage", parent: ui);
        gm.helmet = helmets;
        gm.helmetParts = Renderers(helmets);
        gm.shield = shields;
        gm.shieldParts = Renderers(shields);
        gm.weaponParts = Renderers(weapons);
        gm.hair = hair;
        gm.helmetObjectsF = Sprites("HelmetF", 41);
        gm.helmetObjectsB = Sprites("HelmetB", 41);
        gm.helmetObjectsL = Sprites("HelmetL", 41);
        gm.shieldObjectsF = Sprites("ShieldF", 27);
        gm.shieldObjectsB = Sprites("ShieldB", 27);
        gm.weaponObjectsF = Sprites("WeaponF", 49);
        gm.treasureBox = Make("TreasureBox", parent: prefabs);
        gm.getItemSound = Clip("GetItem");
        gm.roundObject = roundObject;
        gm.roundText = roundText;
        gm.beginSound = Clip("Begin");
        gm.bgm = Make("BGM");
        gm.friendWinObject = Make("FriendWin", parent: ui);
        gm.enemyWinObject = Make("EnemyWin", parent: ui);
        gm.winSound = Clip("Win");
        gm.loseSound = Clip("Lose");
        gm.winImage = Many("WinImage", 3, n => Make(n, parent: ui));
        gm.enemyWinImage = Many("EnemyWinImage", 3, n => Make(n, parent: ui));
        gm.enemyMaster = Make("EnemyMaster");
        gm.friendMaster = Make("FriendMaster");
        gm.endingBGM = Make("EndingBGM");
        gm.endingBGM2 = Make("EndingBGM2");
        gm.endingCamera = Make("EndingCamera");
        gm.endingCastle = Make("EndingCastle");
        gm.playerTeam = Team("PlayerTeam");
        gm.enemyTeam = Team("EnemyTeam");
        gm.goodVoice = Clip("GoodVoice");
        gm.badVoice = Clip("BadVoice");
        gm.player = player;
        gm.normalUI = ui;
        gm.buttonSound = Clip("Button");
        gm.defaultSprite = new Sprite { name = "Default" };
        // The icon counts match the sprite lists: 41 helmets, 27 shields and 49 weapons. Icons
        // names each icon as the panel name plus Icon plus the index, e.g. IconPanel1Icon0.
        gm.iconImage1 = Icons(panels[0], 41);
        gm.iconImage2 = Icons(panels[1], 27);
        gm.iconImage3 = Icons(panels[2], 49);
        gm.quitText = Make("QuitText", parent: gameOver);
        gm.quitText.AddComponent<Animator>();
        gm.toTitleText = Make("ToTitleText", parent: gameOver);
        gm.toTitleText.AddComponent<Animator>();
        gm.iconPanel = panels;
        gm.gameOverText = gameOver;
        gm.rankingPanel = ranking;
        gm.rankingObj = rankingObj;
        gm.deadText = Make("DeadText", parent: ui);
        gm.countdownText = Text("Countdown", ui);
        gm.beepEndSound = Clip("BeepEnd");
    }

    // A fighter: health, controller, animator with the fighters' clip events, a body collider,
    // four direction sprites and four hit boxes on the sides that the sprites face.
    static void Fighter<T>(string name, string tag, string swordTag, Vector3 at, GameObject blockEffect) where T : MonoBehaviour, new()
    {
        var f = Make(name, tag, at: at);
        // Each fighter starts with 15 health. The body collider keeps the default radius of 0.5,
        // while each hit box gets a radius of 1.
        f.AddComponent<EnemyHealth>().health = 15f;
        f.AddComponent<CharacterController>();
        f.AddComponent<Animator>().clips = fighterClips;
        var audio = f.AddComponent<AudioSource>();
        f.AddComponent<Collider>();
        // Each side pairs a name with its hit box's local offset, one unit toward -Z, +Z, -X and
        // +X in turn. Ally1's BackBox thus sits at (0, 0, 5), on the side of the enemy row.
        var sides = new[] { ("Front", -Vector3.forward), ("Back", Vector3.forward), ("Left", -Vector3.right), ("Right", Vector3.right) };
        var sprites = sides.Select(s => Make(name + s.Item1, parent: f)).ToArray();
        // The boxes take their side's sword tag (PSword or ESword), not the fighter's tag. They
        // are named like Ally1BackBox.
        var boxes = sides.Select(s => Make(name + s.Item1 + "Box", swordTag, f, s.Item2)).ToArray();
        foreach (var box in boxes) box.AddComponent<Collider>().radius = 1f;
        // This is dynamic because T is only known to be a MonoBehaviour. The fields are bound at
        // run time, so an AI type lacking one of them fails with a binder exception here rather
        // than at compile time.
        dynamic ai = f.AddComponent<T>();
        (ai.front, ai.back, ai.left, ai.right) = (sprites[0], sprites[1], sprites[2], sprites[3]);
        (ai.frontC, ai.backC, ai.leftC, ai.rightC) = (boxes[0], boxes[1], boxes[2], boxes[3]);
        ai.footAudio = audio;
        ai.footSound = Clip("FighterStep");
        ai.attackSound = Clip("Sword");
        ai.blockSound = Clip("Block");
        ai.blockEffect = blockEffect;
    }
}
