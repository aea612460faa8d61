// The two scenes, built in code where Unity would load scene files: each object with the
// components and serialized fields that the scripts look up or are handed. Art is left out.
using System.Reflection;
using GGJ2019.Scripts;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public static void Title()
    {
        Camera();
        Add<TitleManager>(Obj("TitleManager", 0, 0));
        var press = Obj("PressAnyKey", 0, -3);
        Add<Text>(press).text = "PRESS ANY KEY";
        Add<BlinkTextOrImage>(press);
    }

    public static void Game()
    {
        Camera();
        Box(Obj("Ground", 0, -7, tag: "Block"), 22, 1);
        Box(Obj("WallLeft", -10.5f, 0, tag: "Block"), 1, 15);
        Box(Obj("WallRight", 10.5f, 0, tag: "Block"), 1, 15);
        var house1 = House("Player1House", -7.5f);
        var house2 = House("Player2House", 7.5f);

        var explosion = Engine.Prefab(Obj("Explosion", 0, 0));
        Add<ParticleSystem>(explosion).reach = 1;
        var bomb = Engine.Prefab(Obj("Bomb", 0, 0));
        Add<Rigidbody2D>(bomb);
        Box(bomb, 0.5f, 0.5f);
        Add<Animator>(bomb);
        var timeBomb = Add<TimeBomb>(bomb, "explosionEffect", explosion, "remainingTime", 4f);
        Box(Obj("BombTrigger", 0, 0, bomb.transform, "Bomb"), 1.5f, 1.5f).isTrigger = true;

        Player<Player>("Player", -4);
        Player<Player2>("Player2", 4);
        var generator = Obj("BombGenerator", 0, -3);
        Add<BombGenerator>(generator, "prefab", timeBomb, "popSound", Sound(generator, "pop"));
        var test = Obj("TestBombGenerator", 9, 6.5f);
        Box(test, 1, 1).isTrigger = true;
        Add<TestBombGenerator>(test, "bombPrefab", timeBomb);

        var manager = Obj("GameManager", 0, 0);
        var gameManager = Add<GameManager>(manager, "player1House", house1, "player2House", house2,
            "startJingle", Sound(manager, "start"), "battleBgm", Sound(manager, "battle"), "countDownSe", Sound(manager, "countdown"));

        var canvas = Obj("Canvas", 0, 0).transform;
        Add<ResultManager>(Obj("ResultManager", 0, 0), "player1WinPanelObject", Panel("Player1WinPanel", canvas),
            "player2WinPanelObject", Panel("Player2WinPanel", canvas), "drawPanelObject", Panel("DrawPanel", canvas));
        Add<GameStartCountDownTextView>(Label("CountDownText", 0, 0, canvas), "gameManager", gameManager);
        Add<GameTimeTextView>(Label("GameTimeText", 0, 6.5f, canvas), "gameManager", gameManager);
        Add<PlayerNokoriBlockCountView>(Label("Player1BlockCount", -7.5f, 6.5f, canvas), "house", house1);
        Add<PlayerNokoriBlockCountView>(Label("Player2BlockCount", 7.5f, 6.5f, canvas), "house", house2);
    }

    static void Camera()
    {
        var camera = Obj("Main Camera", 0, 0, tag: "MainCamera");
        camera.transform.position = new Vector3(0, 0, -10);
        Add<Camera>(camera);
        Add<PixelArtCamera>(camera);
    }

    static PlayerHouse House(string name, float x)
    {
        var house = Obj(name, x, -5.5f);
        for (var i = 0; i < 4; i++)
            Add<HouseBlock>(Box(Obj("HouseBlock", x - 0.5f + i % 2, -6 + i / 2, house.transform, "Block"), 1, 1).gameObject);
        return Add<PlayerHouse>(house);
    }

    static void Player<T>(string name, float x) where T : Component, new()
    {
        var player = Obj(name, x, -6);
        Add<Rigidbody2D>(player);
        Box(player, 0.8f, 1);
        Add<Animator>(player);
        Obj("LiftPoint", x, -5, player.transform);
        Add<T>(player, "jumpSE", Sound(player, "jump"), "nageruSE", Sound(player, "throw"));
    }

    static GameObject Label(string name, float x, float y, Transform canvas)
    {
        var label = Obj(name, x, y, canvas);
        Add<Text>(label);
        return label;
    }

    static GameObject Panel(string name, Transform canvas)
    {
        var panel = Obj(name, 0, 0, canvas);
        panel.SetActive(false);
        Add<Image>(panel);
        Add<BringToFront>(panel);
        Add<PauseBetweenEnablingAndDisabling>(panel);
        Add<ResultSoundEmitter>(panel, "resultJingle", Sound(panel, "jingle"));
        var press = Obj("PressEscape", 0, -3, panel.transform);
        Add<Text>(press).text = "PRESS ESCAPE";
        Add<BlinkTextOrImage>(press);
        return panel;
    }

    static GameObject Obj(string name, float x, float y, Transform parent = null, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.parent = parent;
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    static BoxCollider2D Box(GameObject go, float width, float height)
    {
        var box = Add<BoxCollider2D>(go);
        box.size = new Vector2(width, height);
        return box;
    }

    static AudioSource Sound(GameObject go, string clip)
    {
        var source = Add<AudioSource>(go);
        source.clip = new AudioClip { name = clip };
        return source;
    }

    /// <summary>Adds a component and sets its serialized fields, as a scene file would: name, value, name, value ...</summary>
    static T Add<T>(GameObject go, params object[] fields) where T : Component, new()
    {
        var component = go.AddComponent<T>();
        for (var i = 0; i < fields.Length; i += 2)
        {
            var t = typeof(T);
            FieldInfo field;
            while ((field = t.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) == null) t = t.BaseType;
            field.SetValue(component, fields[i + 1]);
        }
        return component;
    }
}
