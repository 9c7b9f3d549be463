// The host's part, which the Unity engine plays in the real game: it builds the two scenes in code (plain named
// GameObjects with the fields that the inspector would set; no scene files, no art), runs frames of 1/60 s and
// takes typed lines: a button's method name, <field>=<text>, Escape, or wait <seconds>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// Each frame the host runs lasts this long. The tests count time in frames of it: one typed
    /// key costs two frames, 2/60 s.
    /// </summary>
    public const float frameTime = 1f / 60;
    /// <summary>
    /// Only Main sets this, so a run that calls Start directly (as the tests do) builds SimpleID
    /// with a null url.
    /// </summary>
    public static string webAppUrl;
    /// <summary>
    /// Holds the last text shown for each GameObject, Text or GameManager, so Print writes a line
    /// only when that text changes.
    /// </summary>
    private static readonly Dictionary<object, string> printed = new Dictionary<object, string>();

    public static void Main()
    {
        webAppUrl = new SimpleIdWebApp().url;
        Start();
        string line;
        // The loop stops when ExitButton has called Application.Quit or when standard input ends.
        while (!Application.hasQuit && (line = Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    public static void Start()
    {
        // With nothing remembered, the new scene's first Print compares against the defaults. So
        // it lists only hidden objects and non-empty texts.
        printed.Clear();
        PlayerLoop.Start(Build);
        // "wait 0" runs exactly one frame, in which every script gets Start and Update, and then
        // prints the screen.
        Run("wait 0");
    }

    // Runs one typed line, then prints what changed on screen.
    public static void Run(string line)
    {
        line = line.Trim();
        int equals = line.IndexOf('=');
        if (line.StartsWith("wait "))
        {
            // The count is rounded, and the loop stops one short because the frame at the end of
            // Run makes up the last one. For example, "wait 1" gives Round(1 / (1/60)) = 60, so 59
            // frames here plus 1 later; "wait 0" gives 0 here plus 1 later. A text that is not a
            // number throws FormatException out of Run.
            for (int i = (int)Math.Round(float.Parse(line.Substring(5), CultureInfo.InvariantCulture) / frameTime); i > 1; i--)
            {
                PlayerLoop.Frame(frameTime);
            }
        }
        else if (equals > 0)
        {
            // The field name is everything before the first '='. A line starting with '=' has
            // equals 0, so it falls through to the button case instead.
            InputField field = PlayerLoop.objects.Find(o => o.name == line.Substring(0, equals))?.GetComponent<InputField>();
            // Each character is typed in a frame of its own. A disabled field drops the character,
            // but its frame still runs. An unknown field types nothing and runs no frames.
            foreach (char key in field == null ? "" : line.Substring(equals + 1))
            {
                if (field.enabled)
                {
                    field.text += key;
                }
                PlayerLoop.Frame(frameTime);
            }
            if (field == null)
            {
                Console.WriteLine("No input field named " + line.Substring(0, equals));
            }
        }
        else if (line != "Escape")
        {
            // Only the first MonoBehaviour on each active object is checked, in creation order.
            // Only a public method with no parameters and the same name as the line counts as a
            // button.
            MonoBehaviour target = PlayerLoop.objects.Where(o => o.activeSelf).Select(o => o.GetComponent<MonoBehaviour>())
                .FirstOrDefault(b => b != null && b.GetType().GetMethod(line, Type.EmptyTypes) != null);
            if (target == null)
            {
                Console.WriteLine("No button for " + line);
            }
            else
            {
                // Call logs an exception thrown by the button and carries on, so Run still
                // finishes its frame and Print.
                PlayerLoop.Call(target, line);
            }
        }
        // Every line ends with one more frame. Escape exists only in this frame's key set, and
        // Frame clears that set, so GetKeyDown sees it for exactly one frame.
        PlayerLoop.Frame(frameTime, line == "Escape" ? new[] { KeyCode.Escape } : new KeyCode[0]);
        Print();
    }

    private static void Print()
    {
        foreach (GameObject gameObject in PlayerLoop.objects)
        {
            // Because the first-time default is "shown", an active object is not reported until it
            // is hidden. A hidden object is reported at once.
            Show(gameObject, gameObject.name, gameObject.activeSelf ? "shown" : "hidden", "shown");
            Text text = gameObject.GetComponent<Text>();
            if (text != null)
            {
                // Texts longer than 60 characters are cut to 60 and marked with "...".
                Show(text, gameObject.name, text.text.Length > 60 ? text.text.Substring(0, 60) + "..." : text.text, "");
            }
        }
        GameManager game = UnityEngine.Object.FindFirstObjectByType<GameManager>();
        if (game != null)
        {
            // Lists Content's children in order. Each child gives the first character of its name
            // plus the mark of its Image colour, e.g. "3+ 7- 1".
            Show(game, "Keys", string.Join(" ", game.content.transform.Cast<Transform>().Select(key => key.name[0] + Mark(key.GetComponent<Image>().color, game))), "");
        }
    }

    private static string Mark(Color color, GameManager game)
    {
        // Color compares all four channels exactly; any colour other than the two set in Build
        // gets no mark.
        return color.Equals(game.successColor) ? "+" : color.Equals(game.failureColor) ? "-" : "";
    }

    private static void Show(object thing, string label, string now, string before)
    {
        // The comparison is against the last printed text, or against the default in before when
        // this thing has never been shown.
        if ((printed.TryGetValue(thing, out string was) ? was : before) != now)
        {
            Console.WriteLine($"{label}: {now}");
        }
        printed[thing] = now;
    }

    private static T Add<T>(string name) where T : Component, new()
    {
        // The GameObject constructor registers the object in PlayerLoop.objects, so everything Add
        // makes is part of the running scene.
        return new GameObject(name).AddComponent<T>();
    }

    private static GameObject Hidden(string name)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        return gameObject;
    }

    // Scene 0 is the menu, scene 1 the game.
    private static void Build(int scene)
    {
        // Both scenes get a Volume with a DepthOfField. The profile must be made here because a
        // Volume starts with none.
        Volume volume = Add<Volume>("Volume");
        volume.profile = new VolumeProfile();
        volume.profile.Add<DepthOfField>();
        if (scene == 0)
        {
            Add<MainBackground>("MainBackground").randomNumberText = Add<Text>("Background");
            // One plain Id Form object is shared by SimpleZalmezaID, DefaultDatas and
            // GameControlManager, which show or hide it.
            GameObject idForm = new GameObject("Id Form");
            InputField displayname = Add<InputField>("displayname");
            SimpleZalmezaID zalmezaID = Add<SimpleZalmezaID>("SimpleZalmezaID");
            zalmezaID.displaynameField = displayname;
            zalmezaID.volume = volume;
            zalmezaID.idForm = idForm;
            DefaultDatas defaultDatas = Add<DefaultDatas>("DefaultDatas");
            defaultDatas.volume = volume;
            defaultDatas.displaynameField = displayname;
            defaultDatas.passwordField = Add<InputField>("password");
            defaultDatas.confirmPasswordField = Add<InputField>("confirmPassword");
            defaultDatas.log = Add<Text>("Log");
            defaultDatas.idForm = idForm;
            defaultDatas.helpForm = Hidden("Help Form");
            Add<SimpleID>("SimpleID").webAppUrl = webAppUrl;
            GameControlManager control = Add<GameControlManager>("GameControlManager");
            control.howToPlay = new GameObject("How To Play");
            control.idForm = idForm;
            control.volume = volume;
            ShowUserData user = Add<ShowUserData>("ShowUserData");
            user.nameText = Add<Text>("Name");
            user.scoreText = Add<Text>("Score");
            user.historyText = Add<Text>("History");
            return;
        }
        GameManager game = Add<GameManager>("GameManager");
        game.content = new GameObject("Content");
        // The ten key objects are named "0" to "9", each with an Image and an Animator. They are
        // made here but not placed under Content.
        game.keys = new GameObject[10];
        for (int i = 0; i < 10; i++)
        {
            game.keys[i] = new GameObject(i.ToString());
            game.keys[i].AddComponent<Image>();
            game.keys[i].AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
        }
        game.nextValueText = Add<Text>("Next Value");
        game.userInput = Add<InputField>("input");
        game.startTimeText = Add<Text>("Start Time");
        game.userText = Add<Text>("User");
        game.pauseUserText = Add<Text>("Pause User");
        game.displayText = Add<Text>("Display");
        game.timeText = Add<Text>("Time");
        game.menuUserStateText = Add<Text>("Menu User State");
        game.timeBar = Add<Slider>("Time Bar");
        game.volume = volume;
        game.menuObject = Hidden("Pause Menu");
        game.over = Hidden("Over");
        game.resultText = Add<Text>("Result");
        game.inputAudio = Add<AudioSource>("Input Audio");
        // These two colours are the ones Mark and the tests compare key colours against.
        game.successColor = new Color(0, 1, 0, 1);
        game.failureColor = new Color(1, 0, 0, 1);
        // Camera.main finds this camera through FindFirstObjectByType, and it carries its own
        // Animator.
        Add<Camera>("Main Camera").gameObject.AddComponent<Animator>();
        // The game scene's GameControlManager gets no fields.
        Add<GameControlManager>("GameControlManager");
    }
}
