// Stand-in for the engine's player: loads scene 0, then reads typed commands from standard input
// and runs frames; the game's log lines are printed as they come.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program {
    public static void Main () {
        Scene.Load();
        string line;
        while ((line = System.Console.ReadLine()) != null) {
            string output = Run(line);
            if (output != "") {
                System.Console.WriteLine(output);
            }
        }
    }

    // Runs one typed command and at least one frame; returns what the command has to say.
    public static string Run (string line) {
        string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) {
            return "";
        }
        string output = "";
        int frames = 1;
        GameObject target = words.Length > 1 ? Lookup(words[1], true) : null;
        switch (words[0]) {
            case "click":
                if (target == null) {
                    return "no active object " + words[1];
                }
                Button button = target.GetComponent<Button>();
                Toggle toggle = target.GetComponent<Toggle>();
                if (button != null && button.interactable) {
                    button.onClick.Invoke();
                }
                else if (toggle != null) {
                    toggle.isOn = !toggle.isOn;
                    toggle.onValueChanged.Invoke(toggle.isOn);
                }
                break;
            case "tap":
                // Here the host writes the pointer position and the button flags directly, unlike
                // Unity, where Input.mousePosition is read-only and comes from the real mouse.
                Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0f);
                Input.buttonDown = true;
                Engine.Frame();
                Input.buttonUp = true;
                break;
            case "hover":
            case "leave":
                EventTriggerType type = words[0] == "hover" ? EventTriggerType.PointerEnter : EventTriggerType.PointerExit;
                EventTrigger trigger = target == null ? null : target.GetComponent<EventTrigger>();
                if (trigger == null) {
                    return "no event trigger on " + words[1];
                }
                foreach (EventTrigger.Entry entry in trigger.triggers.Where(entry => entry.eventID == type)) {
                    // Each matching entry gets a bare BaseEventData with no pointer details,
                    // unlike Unity, whose EventTrigger passes a PointerEventData that carries the
                    // pointer's position.
                    entry.callback.Invoke(new BaseEventData());
                }
                break;
            case "frames":
                frames = System.Math.Max(1, int.Parse(words[1]));
                break;
            case "show":
                output = Show(words[1]);
                break;
            default:
                return "commands: click NAME, tap X Y, hover NAME, leave NAME, frames N, show NAME";
        }
        for (int i = 0; i < frames; i++) {
            Engine.Frame();
        }
        return output;
    }

    // NAME, or a path such as MasterSpearBox/Plus from it down to a child.
    private static GameObject Lookup (string path, bool activeOnly) {
        string[] names = path.Split('/');
        GameObject obj = Engine.objects.FirstOrDefault(candidate => candidate.name == names[0] && (candidate.activeInHierarchy || !activeOnly));
        foreach (string name in names.Skip(1)) {
            Transform child = obj == null ? null : obj.transform.FindChild(name);
            obj = child == null || (activeOnly && !child.gameObject.activeInHierarchy) ? null : child.gameObject;
        }
        return obj;
    }

    // The text of NAME (its Text, or its children's), whether it is active or, for a button,
    // interactable, and its height on screen.
    public static string Show (string name) {
        GameObject obj = Lookup(name, false);
        if (obj == null) {
            return "no object " + name;
        }
        Button button = obj.GetComponent<Button>();
        string state = button != null ? (button.interactable ? "interactable" : "not interactable") : (obj.activeInHierarchy ? "active" : "inactive");
        Text text = obj.GetComponent<Text>();
        string shown = text != null ? text.text : string.Join("\n", obj.transform.children.Select(child => child.GetComponentInChildren<Text>()).Where(childText => childText != null).Select(childText => childText.text));
        return name + " [" + state + ", y " + obj.transform.position.y + "]\n" + shown;
    }
}
