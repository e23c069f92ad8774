// The start: does Unity's part and no more. It registers the builders of the scenes (each makes the
// objects of its scene and sets their fields, as the scene file would), points web requests at the game
// server stand-in, loads "splash" and runs frames until nothing waits. Then each typed line is a tap.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static class Program
{
    /// <summary>
    /// Each line of standard input is echoed after "&gt; " and then run as a tap. The loop ends at
    /// end of input, when ReadLine returns null.
    /// </summary>
    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Tap(line);
        }
    }

    public static void Start()
    {
        // Every UnityWebRequest is answered by GameServer, which is given the path of
        // server-users.json under persistentDataPath. It is set before any scene loads, so even
        // the first requests reach it.
        UnityWebRequest.MessageHandler = new GameServer(Path.Combine(Application.persistentDataPath, "server-users.json"));
        // Keys are the names SceneManager.LoadScene is called with, such as "play" in
        // AuthenticationHandler.
        Engine.Scenes["splash"] = Splash;
        Engine.Scenes["authentication"] = Authentication;
        Engine.Scenes["play"] = Play;
        UnityEngine.SceneManagement.SceneManager.LoadScene("splash");
        Engine.RunUntilIdle();
    }

    /// <summary>
    /// "path Method [arg]" calls Method on that object's scripts, as a button's onClick does (a path
    /// as arg stands for the object's script that the method takes); "path" alone turns a Toggle on;
    /// "type path text"; "notify app_id"; "screen".
    /// </summary>
    public static void Tap(string line)
    {
        // Keeps at most three words and drops empty entries, so extra spaces between words don't
        // count. The third word keeps its inner spaces: "type Authentication/Name a b" types "a
        // b".
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        if (words[0] == "screen")
        {
            // Prints each Text, each Image that has a sprite and each InputField, as its hierarchy
            // path and content. Other scripts are skipped.
            foreach (MonoBehaviour field in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (field is Text)
                {
                    Console.WriteLine(PathOf(field.gameObject) + ": " + ((Text)field).text);
                }
                else if (field is Image && ((Image)field).sprite != null)
                {
                    Console.WriteLine(PathOf(field.gameObject) + ": <" + ((Image)field).sprite.name + ">");
                }
                else if (field is InputField)
                {
                    InputField input = (InputField)field;
                    // Password fields print one asterisk per character, so "abc" shows as [***].
                    Console.WriteLine(PathOf(field.gameObject) + ": [" + (input.inputType == InputField.InputType.Password ? new string('*', input.text.Length) : input.text) + "]");
                }
            }
            return;
        }
        if (words[0] == "notify")
        {
            // Passes the typed app_id, or an empty string when the line is just "notify".
            OneSignal.OpenNotification("A new game for you!", new Dictionary<string, object> { { "app_id", words.Length > 1 ? words[1] : string.Empty } }, null);
        }
        else
        {
            // For "type" the object path is the second word, otherwise the first: "UIDialog OnOk"
            // finds UIDialog, and "type Authentication/Email x" finds Email.
            GameObject target = GameObject.Find(words[words[0] == "type" ? 1 : 0]);
            if (target == null)
            {
                Console.WriteLine("No object " + line);
                return;
            }
            if (words[0] == "type")
            {
                // A missing third word sets the field to empty.
                target.GetComponent<InputField>().text = words.Length > 2 ? words[2] : string.Empty;
            }
            else if (words.Length == 1)
            {
                // A bare path only ever turns a Toggle on, never off.
                target.GetComponent<Toggle>().isOn = true;
            }
            else
            {
                Call(target, words[1], words.Length > 2 ? words[2] : null);
            }
        }
        // Each tap is followed by frames until nothing waits, so a following "screen" shows the
        // replies and scene loads it caused.
        Engine.RunUntilIdle();
    }

    /// <summary>
    /// Walks the object's scripts in component order and invokes the first public method with the
    /// given name and parameter count: none without arg, one with it.
    /// </summary>
    static void Call(GameObject target, string name, string arg)
    {
        foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
        {
            MethodInfo method = script.GetType().GetMethods().FirstOrDefault(m => m.Name == name && m.GetParameters().Length == (arg == null ? 0 : 1));
            if (method == null)
            {
                continue;
            }
            // A Component parameter is found as the first script of that type on the object named
            // by arg. Any other parameter converts arg with the invariant culture, so "1.5" reads
            // the same everywhere.
            Type type = arg == null ? null : method.GetParameters()[0].ParameterType;
            object value = arg == null ? null : typeof(Component).IsAssignableFrom(type)
                ? GameObject.Find(arg).GetComponents<MonoBehaviour>().First(type.IsInstanceOfType)
                : Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
            // An exception thrown inside the invoked method is logged through its inner exception,
            // and the input loop goes on.
            try
            {
                method.Invoke(script, arg == null ? null : new object[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
            // Only the first matching script is called, even if others on the object have the same
            // method.
            return;
        }
        // Reached when no script has a method with that name and parameter count.
        Console.WriteLine("No method " + name + " on " + target.name);
    }

    /// <summary>
    /// Builds the slash path from the root. For example, Text under OK under Dialog under UIDialog
    /// gives "UIDialog/Dialog/OK/Text", the form GameObject.Find accepts in taps.
    /// </summary>
    static string PathOf(GameObject g)
    {
        return g.transform.parent == null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name;
    }

    /// <summary>
    /// The parent is set before SetActive, so an inactive node is placed under its parent already
    /// inactive. A null parent leaves the node at the root.
    /// </summary>
    static GameObject Node(string name, GameObject parent = null, bool active = true)
    {
        GameObject g = new GameObject(name);
        if (parent != null)
        {
            g.transform.parent = parent.transform;
        }
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// Each component gets its own new GameObject with the given name.
    /// </summary>
    static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component, new()
    {
        return Node(name, parent, active).AddComponent<T>();
    }

    static Text Label(string name, GameObject parent, string text = "")
    {
        Text label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// A null text leaves the button without a Text child; CollectX gets its Text separately.
    /// </summary>
    static Button Button(string name, GameObject parent, string text, bool active = true)
    {
        Button button = Add<Button>(name, parent, active);
        button.gameObject.AddComponent<Image>();
        if (text != null)
        {
            Label("Text", button.gameObject, text);
        }
        return button;
    }

    /// <summary>
    /// RequestClient and UIDialog are created only in this scene. UIDialog is kept across scene
    /// loads, and later scenes reach it through Instance.
    /// </summary>
    static void Splash()
    {
        Add<RequestClient>("RequestClient");
        UIDialog ui = Add<UIDialog>("UIDialog");
        ui.loading = Node("Loading", ui.gameObject, false);
        Label("Text", ui.loading, "Loading...");
        ui.dialog = Node("Dialog", ui.gameObject, false);
        ui.message = Label("Message", ui.dialog);
        ui.input = Add<InputField>("Input", ui.dialog);
        Button("OK", ui.dialog, "OK");
        ui.cancel = Button("Cancel", ui.dialog, "Cancel");
        Label("Logo", Add<SplashHandler>("Splash").gameObject, "FIDGET SPINNER");
    }

    static void Authentication()
    {
        Add<ConnectionHandler>("ConnectionHandler");
        AuthenticationHandler auth = Add<AuthenticationHandler>("Authentication");
        auth.email = Add<InputField>("Email", auth.gameObject);
        auth.password = Add<InputField>("Password", auth.gameObject);
        // Marked as a password, so "screen" prints its text masked.
        auth.password.inputType = InputField.InputType.Password;
        auth.username = Add<InputField>("Name", auth.gameObject);
    }

    static void Play()
    {
        FidgetUIHolder holder = Add<FidgetUIHolder>("UI");
        Add<ConnectionHandler>("ConnectionHandler");
        Add<Purchaser>("Purchaser");
        holder.FidgetImage = Add<Image>("Spinner");
        holder.FidgetAudio = holder.FidgetImage.gameObject.AddComponent<AudioSource>();
        holder.Fidget = holder.FidgetImage.gameObject.AddComponent<FidgetHandler>();
        holder.Effect = Add<EffectHandler>("Coins");
        holder.Effect.coinText = holder.Effect.gameObject.AddComponent<Text>();
        // RewardAds sits at the scene root, not under Setting, and is handed to SettingHandler
        // below.
        Button rewardAds = Button("RewardAds", null, "FREE COINS");
        rewardAds.transform.localPosition = new Vector3(300, 500, 0);
        ((RectTransform)rewardAds.transform).sizeDelta = new Vector2(100, 100);

        // Collect and Shop start inactive.
        CollectHandler collect = Add<CollectHandler>("Collect", null, false);
        holder.Fidget.collect = collect;
        collect.title = Label("Title", collect.gameObject);
        collect.spin = Label("Spin", collect.gameObject);
        collect.reward = Label("Reward", collect.gameObject);
        collect.collectButton = Button("Collect", collect.gameObject, "COLLECT");
        collect.collectXButton = Button("CollectX", collect.gameObject, null);
        collect.collectXText = Label("Text", collect.collectXButton.gameObject);
        collect.shareButton = Button("Share", collect.gameObject, "SHARE");

        GameObject shop = Add<ShopDialog>("Shop", null, false).gameObject;
        // Eight coin items, as many as the coin entries COIN1 to COIN8 in Purchaser.STORE_ID.
        for (int i = 0; i < 8; ++i)
        {
            Add<CoinItem>("Coin" + i, shop);
        }

        SettingHandler setting = Add<SettingHandler>("Setting");
        holder.Setting = setting;
        setting.transform.localPosition = new Vector3(0, -800, 0);
        ((RectTransform)setting.transform).sizeDelta = new Vector2(720, 600);
        setting.rewardAdsButton = rewardAds;
        setting.cancelButton = Button("Cancel", setting.gameObject, "X", false);
        setting.settingContent = Node("Content", setting.gameObject, false);
        setting.listSetting = setting.settingContent.AddComponent<HorizontalScrollSnap>();
        GameObject tabs = Node("Tabs", setting.settingContent);
        // The tab buttons are named by their index, 0 to 2.
        setting.tabs = new[] { Button("0", tabs, "USER"), Button("1", tabs, "FIDGETS"), Button("2", tabs, "LEADERBOARD") };

        GameObject user = Node("User", setting.settingContent);
        setting.avatar = Add<Image>("Avatar", user);
        setting.username = Label("Name", user);
        setting.email = Label("Email", user);
        setting.offline = Label("Offline", user, "Playing offline").gameObject;
        setting.actions = new[] { Button("ChangePassword", user, "CHANGE PASSWORD"), Button("SignOut", user, "SIGN OUT"), Button("SignIn", user, "SIGN IN") };

        CategoryHandler category = Add<CategoryHandler>("Fidgets", setting.settingContent);
        // CategoryHandler.RefreshItem parses these names: "20" and "21" show unowned groups 0 and
        // 1, and "10" and "11" owned groups 0 and 1. Both categories must therefore exist in
        // Define before this scene starts.
        category.lists = new[] { "20", "21", "10", "11" }.Select(name => List<FidgetItem>(name, category.gameObject, 4, FidgetCell)).ToArray();

        LeaderBoardHandler leader = Add<LeaderBoardHandler>("Leaderboard", setting.settingContent);
        setting.leaderHandler = leader;
        leader.modeToggle = Add<BetterToggleGroup>("Mode", leader.gameObject);
        foreach (string name in new[] { "0", "1" })
        {
            // Toggle "0" is LEVEL and starts on; toggle "1" is COIN.
            Toggle toggle = Add<Toggle>(name, leader.modeToggle.gameObject);
            Label("Text", toggle.gameObject, name == "0" ? "LEVEL" : "COIN");
            toggle.group = leader.modeToggle;
            toggle.isOn = name == "0";
        }
        leader.vScroll = List<LeaderRowCallback>("List", leader.gameObject, 5, LeaderRow);
    }

    /// <summary>
    /// Creates cells inactive children of Content, named Item0 to Item(cells-1), and fills each one
    /// through build. For example, each fidget list gets four FidgetItems.
    /// </summary>
    static LoopVerticalScrollRect List<T>(string name, GameObject parent, int cells, Action<T> build) where T : MonoBehaviour, new()
    {
        LoopVerticalScrollRect list = Add<LoopVerticalScrollRect>(name, parent);
        list.content = Node("Content", list.gameObject).transform;
        for (int i = 0; i < cells; ++i)
        {
            build(Add<T>("Item" + i, list.content.gameObject, false));
        }
        return list;
    }

    static void FidgetCell(FidgetItem item)
    {
        item.fidgetThumb = Add<Image>("Thumb", item.gameObject);
        // The price label sits inside a Badge node, so its path ends in Badge/Price.
        item.priceText = Label("Price", Node("Badge", item.gameObject));
        item.purchaseButton = Button("Buy", item.gameObject, "BUY");
    }

    static void LeaderRow(LeaderRowCallback row)
    {
        row.rank = Label("Rank", row.gameObject);
        row.userName = Label("Name", row.gameObject);
        row.level = Label("Level", row.gameObject);
        row.coin = Label("Score", row.gameObject);
        row.avatar = Add<Image>("Avatar", row.gameObject);
    }
}
