// Stand-in for the engine's scene 0: builds by code the objects that UI.cs and GameManager look
// up, by the names they use, with blank placeholder cursors.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scene {
    // Registers scene 0, loads it and runs its first frame.
    public static void Load () {
        SceneManager.scenes.Clear();
        SceneManager.scenes.Add(Build);
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    private static GameObject Make (string name, GameObject parent) {
        GameObject obj = new GameObject(name);
        if (parent != null) {
            obj.transform.SetParent(parent.transform);
        }
        return obj;
    }

    private static Text Label (string name, GameObject parent, string text) {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    private static Button Press (string name, GameObject parent, string label) {
        GameObject obj = Make(name, parent);
        obj.AddComponent<Image>();
        if (label != null) {
            Label("Text", obj, label);
        }
        return obj.AddComponent<Button>();
    }

    public static void Build () {
        Make("Main Camera", null).AddComponent<Camera>();
        GameObject ui = Make("UI", null);
        ui.AddComponent<RectTransform>().sizeDelta = new Vector2(800f, 600f);
        UI script = ui.AddComponent<UI>();
        script.mouse = new Texture2D();
        script.mouseSelect = new Texture2D();
        script.currentSettler = "";
        Make("GameManager", null).AddComponent<GameManager>();
        Make("Grid", null);

        GameObject actions = Make("Actions", ui);
        actions.AddComponent<RectTransform>();
        Press("CraftButton", actions, "Craft");
        Press("GatherButton", actions, "Gather");
        Press("HuntButton", actions, "Hunt");

        GameObject stats = Make("StatsModal", ui);
        stats.transform.localPosition = new Vector3(0f, -110f, 0f);
        stats.AddComponent<AudioSource>();
        Press("NextDayButton", stats, "Next\nDay");
        Label("StatsText", stats, "");

        GameObject craft = Make("CraftModal", ui);
        craft.transform.localPosition = new Vector3(0f, 420f, 0f);
        foreach (string boxName in new string[] { "SpearBox", "MasterSpearBox", "BasketBox", "MasterBasketBox" }) {
            GameObject box = Make(boxName, craft);
            Label("Stats", box, "");
            Label("Text", Make("ItemCount", box), "0");
            Press("Plus", box, "+");
            Press("Minus", box, "-");
            Label("WoodCount", box, "");
            Label("StoneCount", box, "");
            Label("ReedCount", box, "");
        }
        Press("DoCraft", craft, "Craft");
        Press("CraftCancel", craft, "Cancel");

        GameObject log = Make("Log", ui);
        log.transform.position = new Vector3(0f, 200f, 0f);
        log.AddComponent<ScrollRect>();
        Label("LogContent", log, "");
        foreach (string panel in new string[] { "ResourceStats1", "ResourceStats2", "Tick" }) {
            Label("Text", Make(panel, ui), "");
        }
        Press("TickButton", ui, null);
        Press("ExecuteButton", ui, "Execute").interactable = false;
        Make("Autoplay", ui).AddComponent<Toggle>();

        for (int i = 1; i <= GameData.settlerSize; i++) {
            Press("Settler" + i + "_Button", Make("Settler" + i + "_Handle", ui), null);
            GameObject settlerStats = Make("Settler" + i + "_Stats", ui);
            Label("Name", settlerStats, "");
            Label("Stats", settlerStats, "");
        }
    }
}
