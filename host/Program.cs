// The start: loads the game scene (or, with the argument "board", the board scene), runs its frames,
// turns each typed line into touches, UI clicks, keys or waiting, and prints the screen after each.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
    static bool quit;

    public static void Main(string[] args)
    {
        bool board = args.Length > 0 && args[0] == "board";
        Application.quitting += () => quit = true;
        if (board) Scene.LoadBoard(); else Scene.LoadGame();
        Engine.Frame();
        Console.Write(board ? BoardScreen() : GameScreen());
        string line;
        while (!quit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("? " + (e is TargetInvocationException ? e.InnerException : e).Message);
            }
            if (!quit) Console.Write(board ? BoardScreen() : GameScreen());
        }
    }

    public static void Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        switch (w[0])
        {
            case "tap":
                Press(w);
                Release();
                break;
            case "press":
                Press(w);
                break;
            case "move":
                Input.mousePosition = CellOnScreen(w);
                Engine.Frame();
                break;
            case "release":
                Release();
                break;
            case "key":
                Input.PressKey(Enum.Parse<KeyCode>(w[1], true));
                Engine.Frame();
                break;
            case "click":
                Click(w[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : null);
                Engine.Frame();
                break;
            case "wait":
                Engine.Advance(float.Parse(w[1], CultureInfo.InvariantCulture));
                break;
            case "point":
                // The event system sends pointer events during a frame, after the Starts.
                Engine.Frame();
                Point(GameObject.Find(w[1] + ", " + w[2]), w[3]);
                break;
            default:
                throw new ArgumentException("commands: tap X Y, press X Y, move X Y, release, key escape, click [Name:]Type.Method [arg], wait S, point X Y enter|exit|down|up, quit");
        }
    }

    static Vector3 CellOnScreen(string[] w) => Camera.main.WorldToScreenPoint(new Vector3(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture), 0));

    static void Press(string[] w)
    {
        Input.mousePosition = CellOnScreen(w);
        Input.PressMouse();
        Engine.Frame();
    }

    static void Release()
    {
        Input.ReleaseMouse();
        Engine.Frame();
        Engine.Advance(1);
    }

    // What a UI button does: calls a public method on the active component of that type, or on the
    // named object's one.
    static void Click(string target, string arg)
    {
        string objectName = target.Contains(':') ? target.Split(':')[0] : null;
        string call = target.Split(':').Last();
        Type type = typeof(GameController).Assembly.GetType(call.Substring(0, call.LastIndexOf('.'))) ?? throw new ArgumentException("no type in " + call);
        string name = call.Substring(call.LastIndexOf('.') + 1);
        object component = objectName == null ? UnityEngine.Object.FindObjectOfType(type) : GameObject.Find(objectName)?.GetComponent(type);
        if (component == null) throw new ArgumentException("no active " + type.Name);
        MethodInfo method = type.GetMethods().First(m => m.Name == name && m.GetParameters().Select((p, i) => i == 0 && arg != null ? p.ParameterType.IsPrimitive || p.ParameterType == typeof(string) : p.HasDefaultValue).All(ok => ok)
            && (arg == null || m.GetParameters().Length > 0));
        method.Invoke(component, method.GetParameters().Select((p, i) => i == 0 && arg != null ? Convert.ChangeType(arg, p.ParameterType, CultureInfo.InvariantCulture) : p.DefaultValue).ToArray());
    }

    static void Point(GameObject tile, string kind)
    {
        PointerEventData data = new PointerEventData();
        if (kind == "enter") ExecuteEvents.Execute(tile, data, ExecuteEvents.pointerEnterHandler);
        else if (kind == "exit") ExecuteEvents.Execute(tile, data, ExecuteEvents.pointerExitHandler);
        else if (kind == "down") ExecuteEvents.Execute(tile, data, ExecuteEvents.pointerDownHandler);
        else ExecuteEvents.Execute(tile, data, ExecuteEvents.pointerUpHandler);
    }

    public static T Get<T>(object target, string field) => (T)Scene.FieldOf(target, field).GetValue(target);

    static string SpriteName(SpriteRenderer renderer) => renderer.sprite ? renderer.sprite.name : ".";

    // The active texts and pictures of a panel, in hierarchy order.
    static string Contents(Transform t)
    {
        if (!t.gameObject.activeInHierarchy) return "";
        string own = t.GetComponent<Text>() is Text text && text.text.Length > 0 ? text.text : t.GetComponent<Image>() is Image image && image.sprite ? "[" + (image.sprite.name.Length > 0 ? image.sprite.name : "picture " + image.sprite.texture.width + "x" + image.sprite.texture.height) + "]" : "";
        string children = string.Join(" ", Enumerable.Range(0, t.childCount).Select(i => Contents(t.GetChild(i))).Where(c => c.Length > 0));
        return (own + " " + children).Trim();
    }

    public static string GameScreen()
    {
        GameController gc = GameController.instance;
        HUD hud = gc.hud;
        StringBuilder s = new StringBuilder("\n");
        string free = Get<Text>(hud, "nextFreeTurn").text;
        s.AppendLine("turns " + Get<Text>(hud, "turnsLeft").text + " · score " + Get<Text>(hud, "score").text + " · coins " + Get<Text>(hud, "coins").text + (free.Length > 0 ? " · free turn in " + free : ""));
        if (Get<GameObject>(hud, "message").activeInHierarchy) s.AppendLine("message: " + Get<Text>(hud, "messageText").text);
        for (int y = gc.grid.h - 1; y >= 0; y--)
        {
            s.Append(y + " |");
            for (int x = 0; x < gc.grid.w; x++)
            {
                SpriteRenderer item = gc.grid.tiles[gc.grid.GetIndexFromPos(x, y)].transform.GetChild(0).GetComponent<SpriteRenderer>();
                s.Append((" " + SpriteName(item) + (item.color.a < 1 ? "*" : "")).PadRight(5));
            }
            s.AppendLine();
        }
        s.AppendLine("    " + string.Concat(Enumerable.Range(0, gc.grid.w).Select(x => (x + "").PadRight(5))));
        Placeholder hand = gc.currentSpawn;
        s.AppendLine("hand: " + (hand.gameObject.activeInHierarchy ? SpriteName(hand.transform.GetChild(0).GetComponent<SpriteRenderer>()) + " over " + Mathf.RoundToInt(hand.transform.position.x) + "," + Mathf.RoundToInt(hand.transform.position.y) : "-"));
        if (UnityEngine.Object.FindObjectOfType<Cursor>() is Cursor cursor) s.AppendLine("cursor at " + cursor.transform.position);
        if (UnityEngine.Object.FindObjectOfType<ArmyController>() is ArmyController army)
        {
            s.AppendLine("army at " + army.transform.position + ": " + string.Join(" ", Enumerable.Range(0, army.transform.childCount).Select(i => SpriteName(army.transform.GetChild(i).GetComponent<SpriteRenderer>()))));
        }
        WeatherController weather = gc.GetComponent<WeatherController>();
        string sky = string.Join(" ", new[] { "rain", "snow" }.Where(o => Get<SpriteRenderer[]>(Get<FadeMe>(weather, o), "renderer")[0].color.a > 0.5f));
        if (sky.Length > 0) s.AppendLine("weather: " + sky);
        foreach (string panel in new[] { "gameover", "noturns", "tileShop", "messageBox", "options", "fbranking", "upgradeList", "quitPanel", "achievements", "feedback", "welcome", "restartButton", "commericalButton", "doubleIncomeBuffButton", "shareUpsell" })
        {
            GameObject go = Get<GameObject>(hud, panel);
            if (go.activeInHierarchy) s.AppendLine("[" + panel + "] " + Contents(go.transform));
        }
        Transform preview = Get<Image>(hud, "uiWillUpgrade").transform.parent;
        if (preview.gameObject.activeInHierarchy) s.AppendLine("[upgrade] " + Contents(preview));
        ItemQueuer queuer = Get<ItemQueuer>(hud, "itemQueuer");
        if (queuer.gameObject.activeInHierarchy) s.AppendLine("[itemQueuer] " + Contents(queuer.transform));
        foreach (string other in new[] { "Promo", "PromoLoader" })
        {
            if (GameObject.Find(other) is GameObject go && Contents(go.transform).Length > 0) s.AppendLine("[" + other + "] " + Contents(go.transform));
        }
        return s.ToString();
    }

    public static string BoardScreen()
    {
        BoardScript board = UnityEngine.Object.FindObjectOfType<BoardScript>();
        StringBuilder s = new StringBuilder("\n");
        s.AppendLine("current: " + board.GetCurrentObject() + " · next: " + Get<TileScript.TileType>(board, "nextObject"));
        for (int y = 5; y >= 0; y--)
        {
            s.Append(y + " |");
            for (int x = 0; x < 6; x++)
            {
                TileScript tile = GameObject.Find(x + ", " + y).GetComponent<TileScript>();
                string mark = tile.occupied ? tile.tileType.ToString() : ".";
                if (tile.GetComponent<Image>().color.Equals(tile.highlight)) mark += "^";
                if (tile.flashing) mark += "*";
                s.Append((" " + mark).PadRight(7));
            }
            s.AppendLine();
        }
        s.AppendLine("    " + string.Concat(Enumerable.Range(0, 6).Select(x => (x + "").PadRight(7))));
        return s.ToString();
    }
}
