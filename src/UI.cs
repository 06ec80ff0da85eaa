/*
 * Drives the on-screen interface and turns clicks on settlers, grid squares and craft controls
 * into orders for GameManager, whose stage, supply and flags it reads and writes directly. Setup
 * must run first: it finds the scene objects by name, caches their components and attaches every
 * button listener. During the Setup stage, clicking a portrait records currentSettler and turns on
 * squareSelect; Update then waits for a mouse release and calls ShowSetup, which places the action
 * bar over the square and enables only the actions that square allows. The Gather and Hunt buttons
 * then call AddTask, and Craft opens a modal whose counts reserve supply until DoCraft hands them
 * to AddCraftTasks. The Execute button moves the game into the Execute stage, and ShowStats and
 * the Next Day button bring it back to Setup.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI : MonoBehaviour {
    /// <summary>
    /// Filled in by Setup from the "Grid" scene object; it is static, so every UI instance shares
    /// the last value found.
    /// </summary>
    [HideInInspector]public static GameObject grid;
    /// <summary>
    /// mouse is the normal cursor and mouseSelect the one shown while a grid square is being
    /// picked; both must be assigned before Awake uses them.
    /// </summary>
    [HideInInspector]public Texture2D mouse, mouseSelect;
    /// <summary>
    /// Id of the settler whose portrait was clicked last, in the form "Settler" + number;
    /// ShowSetup, AddTask and AddCraftTasks all act on this settler.
    /// </summary>
    [HideInInspector]public string currentSettler;
    /// <summary>
    /// True while the player is choosing a square for currentSettler; Update ignores the mouse
    /// entirely while this is false.
    /// </summary>
    [HideInInspector]public bool squareSelect;

    /// <summary>
    /// All five maps are keyed by the same settler ids and are filled together in the Setup loop,
    /// so a key found in one is present in all of them.
    /// </summary>
    private Dictionary<string, GameObject> settlers = new Dictionary<string, GameObject>();
    private Dictionary<string, GameObject> settlerStats = new Dictionary<string, GameObject>();
    private Dictionary<string, Text> settlerStatName = new Dictionary<string, Text>();
    private Dictionary<string, Text> settlerStatStats = new Dictionary<string, Text>();
    private Dictionary<string, Button> settlerButtons = new Dictionary<string, Button>();

    /// <summary>
    /// settlerColor marks a portrait with no submitted order, and submittedSettlerColor marks one
    /// that has received a task from AddTask or AddCraftTasks.
    /// </summary>
    private static Color settlerColor = new Color(1f, 1f, 1f);
    private static Color submittedSettlerColor = new Color(0f, 1f, 23f/255f);

    /// <summary>
    /// A two-flag press/release tracker: touchEnded is true for exactly one Update after a release
    /// that followed a press.
    /// </summary>
    private bool touchStarted, touchEnded;
    private Vector2 inputPosition;

    private GameObject actionBar, statsBar, craftModal, executeModal;
    private Button craftButton, 
                   gatherButton, 
                   huntButton;

    private Text spearCountText, 
                 masterSpearCountText, 
                 basketCountText, 
                 masterBasketCountText;

    /// <summary>
    /// Numbers of each tool queued in the craft modal. Their cost has already been taken out of
    /// supply, so a count may only fall by refunding that cost, as Minus and Cancel do.
    /// </summary>
    private int spearCount, 
                masterSpearCount, 
                basketCount, 
                masterBasketCount;

    private Text resourceStats1, 
                 resourceStats2,
                 tick;
     
    private Button executeButton;

    private Toggle autoplayToggle;

    private Button nextDayButton;

    /// <summary>
    /// Grid cell chosen by the last ShowSetup that got past its known-space check; AddTask sends
    /// these coordinates with the task.
    /// </summary>
    private int positionX, 
                positionY;

    /// <summary>
    /// Makes sure the victory text and sound in ShowStats appear only once.
    /// </summary>
    private bool victoryShown;

    [HideInInspector]public ScrollRect logScroll;
    private Text logText;

    /// <summary>
    /// Whether the log panel has been slid out of view by the TickButton listener.
    /// </summary>
    private bool logWindowHidden;

    public void Awake () {
        Cursor.SetCursor(mouse, Vector2.zero, CursorMode.Auto);
    }

    public void Update () {
        // Clicks count only while a portrait has put the UI into square selection.
        if (this.squareSelect == false) return;
        if (Input.GetMouseButtonDown(0) && this.touchStarted == false) {
			this.touchStarted = true;
			this.touchEnded = false;
		}
		else if (Input.GetMouseButtonUp(0) && this.touchStarted == true) {
			this.touchStarted = false;
			this.touchEnded = true;
		}
		
		// Assigning the Vector3 from ScreenToWorldPoint to a Vector2 drops z, which leaves the x/y
		// plane the grid is laid out on.
		this.inputPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition); 

		// touchEnded is cleared at once so that a single release triggers ShowSetup only once.
		if (this.touchEnded == true) {
			this.touchEnded = false;
            // squareSelect can be turned off by a button listener during the same frame, so it is
            // checked again here.
            if (this.currentSettler != string.Empty && this.squareSelect == true) {
                this.ShowSetup(this.currentSettler, inputPosition);
            }
        }
    } 
    
    public void Setup () {
        // GameObject.Find only returns active objects, so every lookup here has to happen before
        // the later SetActive(false) calls hide those objects.
        grid = GameObject.Find("Grid");
        actionBar = GameObject.Find("Actions");
        statsBar = GameObject.Find("StatsModal");
        craftModal = GameObject.Find("CraftModal");
        logScroll = GameObject.Find("Log").GetComponent<ScrollRect>();
        logText = GameObject.Find("LogContent").GetComponent<Text>();
        resourceStats1 = GameObject.Find("ResourceStats1").GetComponentInChildren<Text>();
        resourceStats2 = GameObject.Find("ResourceStats2").GetComponentInChildren<Text>();
        tick = GameObject.Find("Tick").GetComponentInChildren<Text>();

        Button tickButton = GameObject.Find("TickButton").GetComponent<Button>();
        // Each control has its listeners cleared before a new one is added, so calling Setup again
        // replaces handlers instead of stacking them.
        tickButton.onClick.RemoveAllListeners();
        tickButton.onClick.AddListener(delegate () {
            // The tween moves the log's world Y to 200 or -200 over half a second, and the flag is
            // flipped afterwards so the next click reverses the move.
            GameObject logHandle = GameObject.Find("Log");

            if (this.logWindowHidden) {
                logHandle.transform.DOMoveY(200f, 0.5f);
            }
            else {
                logHandle.transform.DOMoveY(-200f, 0.5f);
            }
            
            this.logWindowHidden = !this.logWindowHidden;
        });


        this.executeButton = GameObject.Find("ExecuteButton").GetComponent<Button>();
        this.executeButton.onClick.RemoveAllListeners();
        this.executeButton.onClick.AddListener(delegate () {
            // The first click outside the Execute stage starts execution, and every click after
            // that only sets the next flag until ShowStats sets the label back to "Execute".
            if (GameManager.instance.stage != Stage.Execute) {
                // All portraits go back to the unsubmitted color, because their orders are about
                // to run.
                foreach (KeyValuePair<string, Button> settlerButton in settlerButtons) {
                    Image settlerPanel = settlerButton.Value.GetComponent<Image>();
                    settlerPanel.color = settlerColor;
                }
                GameManager.instance.RoundUpIdle();
                GameManager.instance.stage = Stage.Execute;
                GameManager.instance.start = true;
                this.executeButton.GetComponentInChildren<Text>().text = "Next";
            }
            else {
                GameManager.instance.next = true;
            }
        });

        autoplayToggle = GameObject.Find("Autoplay").GetComponent<Toggle>();
        autoplayToggle.onValueChanged.RemoveAllListeners();
        // The toggle's value is copied straight into GameManager.autoPlay every time it changes.
        autoplayToggle.onValueChanged.AddListener(delegate (bool toggleValue) {
            GameManager.instance.autoPlay = toggleValue;
        });
        

        this.nextDayButton = statsBar.GetComponentInChildren<Button>();
        this.nextDayButton.onClick.RemoveAllListeners();
        // The stats panel slides away and the game returns to the Setup stage after the world is
        // refreshed. ToggleKnownPlaces runs as a coroutine on this component, so it stops if this
        // object is disabled.
        this.nextDayButton.onClick.AddListener(delegate () {
            statsBar.transform.DOMoveY(-110, 0.5f);
            GameManager.instance.stage = Stage.Setup;
            GameManager.instance.SpawnAnimals();
            GameManager.instance.ReplenishSquare();
            this.StartCoroutine(GameManager.instance.ToggleKnownPlaces(true));
        });
        

        this.craftButton = GameObject.Find("CraftButton").GetComponent<Button>();
        this.craftButton.onClick.RemoveAllListeners();
        this.craftButton.onClick.AddListener(delegate () {
            Debug.Log("Craft");
            // The action bar is hidden and square selection ends before the craft modal opens, so
            // a stray click cannot start a second order while the modal is shown.
            this.actionBar.SetActive(false);
            this.ExitSquareSelect();
            this.ShowCraftMenu();
        });
        

        this.gatherButton = GameObject.Find("GatherButton").GetComponent<Button>();
        this.gatherButton.onClick.RemoveAllListeners();
        this.gatherButton.onClick.AddListener(delegate () {
            // Each action button hides the bar and adds the task for the square chosen in
            // ShowSetup, then ends selection and restores the normal cursor.
            this.actionBar.SetActive(false);
            this.AddTask(TaskType.Gather);
            this.ExitSquareSelect();
        });
        

        this.huntButton = GameObject.Find("HuntButton").GetComponent<Button>();
        this.huntButton.onClick.RemoveAllListeners();
        this.huntButton.onClick.AddListener(delegate () {
            this.actionBar.SetActive(false);
            this.AddTask(TaskType.Hunt);
            this.ExitSquareSelect();
        });
        
        actionBar.SetActive(false);

        // Settlers are numbered from 1 to GameData.settlerSize, and each one needs scene objects
        // named "SettlerN_Handle" and "SettlerN_Stats".
        for (int i = 1; i <= GameData.settlerSize; i++) {
            GameObject settlerHandle = GameObject.Find("Settler" + i + "_Handle");

            Button portraitButton = settlerHandle.GetComponentInChildren<Button>();
            portraitButton.onClick.RemoveAllListeners();
            // settlerId is declared inside the loop so each listener captures its own copy. A for
            // loop's i is one shared variable, so closures that used it would all see its final
            // value.
            string settlerId = "Settler" + i;
            // The click marks this settler as current and resets its color. Square picking only
            // starts in the Setup stage; in other stages the click just changes currentSettler.
            portraitButton.onClick.AddListener(delegate () {
                Image settlerPanel = portraitButton.GetComponent<Image>();
                settlerPanel.color = settlerColor;
                this.currentSettler = settlerId;
                if (GameManager.instance.stage == Stage.Setup) {
                    this.squareSelect = true;
                    Cursor.SetCursor(mouseSelect, Vector2.zero, CursorMode.Auto);
                }
            });

            // Hovering a portrait shows the settler's stats panel and leaving it hides that panel
            // again.
            EventTrigger.Entry eventEnter = new EventTrigger.Entry();
            eventEnter.eventID = EventTriggerType.PointerEnter;
            eventEnter.callback.AddListener((eventData) => { ShowSettlerStats(eventData, settlerId); });

            EventTrigger.Entry eventExit = new EventTrigger.Entry();
            eventExit.eventID = EventTriggerType.PointerExit;
            eventExit.callback.AddListener((eventData) => { HideSettlerStats(eventData, settlerId); });

            portraitButton.gameObject.AddComponent<EventTrigger>();
            EventTrigger trigger = portraitButton.gameObject.GetComponent<EventTrigger>();
            trigger.triggers.Add(eventEnter);
            trigger.triggers.Add(eventExit);

            // Dictionary.Add throws on a key that is already present, so this registration expects
            // the maps to be empty when Setup runs.
            this.settlers.Add(settlerId, settlerHandle);
            this.settlerButtons.Add(settlerId, portraitButton);

            GameObject settlerStatHandle = GameObject.Find(settlerId + "_Stats");
            this.settlerStats.Add(settlerId, settlerStatHandle);
            Transform settlerStatNameTransform = settlerStatHandle.transform.FindChild("Name");
            Transform settlerStatStatTransform = settlerStatHandle.transform.FindChild("Stats");
            this.settlerStatName.Add(settlerId, settlerStatNameTransform.GetComponent<Text>());
            this.settlerStatStats.Add(settlerId, settlerStatStatTransform.GetComponent<Text>());
            // Each stats panel is hidden only after its Name and Stats texts have been cached,
            // because Find would no longer see it once it is inactive.
            settlerStatHandle.SetActive(false);
        }

        /* Spears */

        GameObject spearBox = GameObject.Find("SpearBox");
        Transform spearStats = spearBox.transform.FindChild("Stats");
        // The four tool boxes below are wired in the same way for the keys "spear", "masterspear",
        // "basket" and "masterbasket"; each one shows the tool's stats, its queued count and its
        // per-resource cost, and has Plus and Minus buttons.
        spearStats.GetComponent<Text>().text = Util.PrintUtil.StatsToString(GameManager.data.tools["spear"].attributes);

        Transform spearCountTransform = spearBox.transform.FindChild("ItemCount");
        this.spearCountText = spearCountTransform.GetComponentInChildren<Text>();
        this.spearCountText.text = this.spearCount.ToString();

        Button spearPlus = spearBox.transform.FindChild("Plus").GetComponent<Button>();
        spearPlus.onClick.RemoveAllListeners();
        spearPlus.onClick.AddListener(delegate () {
            // All costs are checked before any are deducted, so a tool that cannot be afforded
            // leaves supply untouched instead of being partly paid. For example, with a cost of
            // Wood 3 and Stone 1, and a supply of Wood 5 and Stone 0, nothing changes.
            bool valid = true;
            // check if craftable
            foreach (KeyValuePair<ResourceType, int> cost in GameManager.data.tools["spear"].cost) {
                if (GameManager.instance.supply[cost.Key] < cost.Value) {
                    valid = false;
                }
            }

            if (valid) {
                // Paying here reserves the resources at once, so the resource panel refreshed by
                // UpdateStats already shows the reduced supply.
                foreach (KeyValuePair<ResourceType, int> cost in GameManager.data.tools["spear"].cost) {
                    GameManager.instance.supply[cost.Key] -= cost.Value;
                }
                UpdateStats();
                this.spearCount++;
                this.spearCountText.text = this.spearCount.ToString();
            }
        });
        Transform spearWoodCountTransform = spearBox.transform.FindChild("WoodCount");
        // GetCost is asked for Wood, Stone and Reed only, so the labels cover those three
        // resources whatever else the cost dictionary holds.
        spearWoodCountTransform.GetComponent<Text>().text = GameManager.data.tools["spear"].GetCost(ResourceType.Wood).ToString();
        Transform spearStoneCountTransform = spearBox.transform.FindChild("StoneCount");
        spearStoneCountTransform.GetComponent<Text>().text = GameManager.data.tools["spear"].GetCost(ResourceType.Stone).ToString();
        Transform spearReedCountTransform = spearBox.transform.FindChild("ReedCount");
        spearReedCountTransform.GetComponent<Text>().text = GameManager.data.tools["spear"].GetCost(ResourceType.Reed).ToString();

        Button spearMinus = spearBox.transform.FindChild("Minus").GetComponent<Button>();
        spearMinus.onClick.RemoveAllListeners();
        spearMinus.onClick.AddListener(delegate () {
            // The count cannot drop below zero, and each step down refunds exactly one tool's
            // cost, which undoes one Plus.
            if (this.spearCount > 0) {
                this.spearCount--;
                this.spearCountText.text = this.spearCount.ToString();
                // add back to storage
                foreach (KeyValuePair<ResourceType, int> cost in GameManager.data.tools["spear"].cost) {
                    GameManager.instance.supply[cost.Key] += cost.Value;
                }
                UpdateStats();
            }
        });

        /* Master Spears */

        GameObject masterSpearBox = GameObject.Find("MasterSpearBox");
        Transform masterSpearStats = masterSpearBox.transform.FindChild("Stats");
        masterSpearStats.GetComponent<Text>().text = Util.PrintUtil.StatsToString(GameManager.data.tools["masterspear"].attributes);

        Transform masterSpearCountTransform = masterSpearBox.transform.FindChild("ItemCount");
        this.masterSpearCountText = masterSpearCountTransform.GetComponentInChildren<Text>();
        this.masterSpearCountText.text = this.masterSpearCount.ToString();

        Button masterSpearPlus = masterSpearBox.transform.FindChild("Plus").GetComponent<Button>();
        masterSpearPlus.onClick.RemoveAllListeners();
        masterSpearPlus.onClick.AddListener(delegate () {
            // This check runs the same way as the spear's: no deduction happens unless every
            // masterspear cost is covered.
            bool valid = true;
            // check if craftable
            foreach (KeyValuePair<ResourceType, int> cost in GameManager.data.tools["masterspear"].cost) {
                if (GameManager.instance.supply[cost.Key] < cost.Value) {
                    valid = false;
                }
            }

            if (valid) {
                foreach (KeyValuePair<ResourceType, int> cost in GameManager.data.tools["masterspear"].cost) {
                    GameManager.instance.supply[cost.Key] -= cost.Value;
                }
                UpdateStats();
                this.masterSpearCount++;
                this.masterSpearCountText.text = this.masterSpearCount.ToString();
            }
        });
        Transform masterSpearWoodCountTransform = masterSpearBox.transform.FindChild("WoodCount");
        masterSpearWoodCountTransform.GetComponent<Text>().text = GameManager.data.tools["masterspear"].GetCost(ResourceType.Wood).ToString();
        Transform masterSpearStoneCountTransform = masterSpearBox.transform.FindChild("StoneCount");
        masterSpearStoneCountTransform.GetComponent<Text>().text = GameManager.data.tools["masterspear"].GetCost(ResourceType.Stone).ToString();
        Transform masterSpearReedCountTransform = masterSpearBox.transform.FindChild("ReedCount");
        masterSpearReedCountTransform.GetComponent<Text>().text = GameManager.data.tools["masterspear"].GetCost(ResourceType.Reed).ToString();

        Button masterSpearMinus = masterSpearBox.transform.FindChild("Minus").GetComponent<Button>();
        masterSpearMinus.onClick.RemoveAllListeners();
        masterSpearMinus.onClick.AddListener(delegate () {
            // This refund mirrors one masterspear Plus.
            if (this.masterSpearCount > 0) {
                this.masterSpearCount--;
                this.masterSpearCountText.text = this.masterSpearCount.ToString();
                // add back to storage
                foreach (KeyValuePair<ResourceType, int> cost in GameManager.data.tools["masterspear"].cost) {
                    GameManager.instance.supply[cost.Key] += cost.Value;
                }
                UpdateStats();
            }
        });

        /* Baskets */
        
        GameObject basketBox = GameObject.Find("BasketBox");
        Transform basketStats = basketBox.transform.FindChild("Stats");
        basketStats.GetComponent<Text>().text = Util.PrintUtil.StatsToString(GameManager.data.tools["basket"].attributes);

        Transform basketCountTransform = basketBox.transform.FindChild("ItemCount");
        this.basketCountText = basketCountTransform.GetComponentInChildren<Text>();
        this.basketCountText.text = this.basketCount.ToString();

        Button basketPlus = basketBox.transform.FindChild("Plus").GetComponent<Button>();
        basketPlus.onClick.RemoveAllListeners();
        basketPlus.onClick.AddListener(delegate () {
            // This check runs the same way as the spear's: no deduction happens unless every
            // basket cost is covered.
            bool valid = true;
            // check if craftable
            foreach (KeyValuePair<ResourceType, int> cost in GameManager.data.tools["basket"].cost) {
                if (GameManager.instance.supply[cost.Key] < cost.Value) {
                    valid = false;
                }
            }

            if (valid) {
                foreach (KeyValuePair<ResourceType, int> cost in GameManager.data.tools["basket"].cost) {
                    GameManager.instance.supply[cost.Key] -= cost.Value;
                }
                UpdateStats();
                this.basketCount++;
                this.basketCountText.text = this.basketCount.ToString();
            }
        });
        Transform basketWoodCountTransform = basketBox.transform.FindChild("WoodCount");
        basketWoodCountTransform.GetComponent<Text>().text = GameManager.data.tools["basket"].GetCost(ResourceType.Wood).ToString();
        Transform basketStoneCountTransform = basketBox.transform.FindChild("StoneCount");
        basketStoneCountTransform.GetComponent<Text>().text = GameManager.data.tools["basket"].GetCost(ResourceType.Stone).ToString();
        Transform basketReedCountTransform = basketBox.transform.FindChild("ReedCount");
        basketReedCountTransform.GetComponent<Text>().text = GameManager.data.tools["basket"].GetCost(ResourceType.Reed).ToString();

        Button basketMinus = basketBox.transform.FindChild("Minus").GetComponent<Button>();
        basketMinus.onClick.RemoveAllListeners();
        basketMinus.onClick.AddListener(delegate () {
            // This refund mirrors one basket Plus.
            if (this.basketCount > 0) {
                this.basketCount--;
                this.basketCountText.text = this.basketCount.ToString();
                // add back to storage
                foreach (KeyValuePair<ResourceType, int> cost in GameManager.data.tools["basket"].cost) {
                    GameManager.instance.supply[cost.Key] += cost.Value;
                }
                UpdateStats();
            }
        });

        /* Master Baskets */

        GameObject masterBasketBox = GameObject.Find("MasterBasketBox");
        Transform masterBasketStats = masterBasketBox.transform.FindChild("Stats");
        masterBasketStats.GetComponent<Text>().text = Util.PrintUtil.StatsToString(GameManager.data.tools["masterbasket"].attributes);

        Transform masterBasketCountTransform = masterBasketBox.transform.FindChild("ItemCount");
        this.masterBasketCountText = masterBasketCountTransform.GetComponentInChildren<Text>();
        this.masterBasketCountText.text = this.masterBasketCount.ToString();

        Button masterBasketPlus = masterBasketBox.transform.FindChild("Plus").GetComponent<Button>();
        masterBasketPlus.onClick.RemoveAllListeners();
        masterBasketPlus.onClick.AddListener(delegate () {
            // This check runs the same way as the spear's: no deduction happens unless every
            // masterbasket cost is covered.
            bool valid = true;
            // check if craftable
            foreach (KeyValuePair<ResourceType, int> cost in GameManager.data.tools["masterbasket"].cost) {
                if (GameManager.instance.supply[cost.Key] < cost.Value) {
                    valid = false;
                }
            }

            if (valid) {
                foreach (KeyValuePair<ResourceType, int> cost in GameManager.data.tools["masterbasket"].cost) {
                    GameManager.instance.supply[cost.Key] -= cost.Value;
                }
                UpdateStats();
                this.masterBasketCount++;
                this.masterBasketCountText.text = this.masterBasketCount.ToString();
            }
        });
        Transform masterBasketWoodCountTransform = masterBasketBox.transform.FindChild("WoodCount");
        masterBasketWoodCountTransform.GetComponent<Text>().text = GameManager.data.tools["masterbasket"].GetCost(ResourceType.Wood).ToString();
        Transform masterBasketStoneCountTransform = masterBasketBox.transform.FindChild("StoneCount");
        masterBasketStoneCountTransform.GetComponent<Text>().text = GameManager.data.tools["masterbasket"].GetCost(ResourceType.Stone).ToString();
        Transform masterBasketReedCountTransform = masterBasketBox.transform.FindChild("ReedCount");
        masterBasketReedCountTransform.GetComponent<Text>().text = GameManager.data.tools["masterbasket"].GetCost(ResourceType.Reed).ToString();

        Button masterBasketMinus = masterBasketBox.transform.FindChild("Minus").GetComponent<Button>();
        masterBasketMinus.onClick.RemoveAllListeners();
        masterBasketMinus.onClick.AddListener(delegate () {
            // This refund mirrors one masterbasket Plus.
            if (this.masterBasketCount > 0) {
                this.masterBasketCount--;
                this.masterBasketCountText.text = this.masterBasketCount.ToString();
                // add back to storage
                foreach (KeyValuePair<ResourceType, int> cost in GameManager.data.tools["masterbasket"].cost) {
                    GameManager.instance.supply[cost.Key] += cost.Value;
                }
                UpdateStats();
            }
        });

        Button doCraftButton = GameObject.Find("DoCraft").GetComponent<Button>();
        doCraftButton.onClick.RemoveAllListeners();
        doCraftButton.onClick.AddListener(delegate() {
            this.HideCraftMenu();
            // The counts are passed on without any refund, so the reserved resources stay spent on
            // the craft task. The counts are then zeroed so that the next time the modal opens it
            // starts empty.
            Dictionary<string, int> tools = new Dictionary<string, int> { {"spear", spearCount},
                                                                          {"masterspear", masterSpearCount},
                                                                          {"basket", basketCount},
                                                                          {"masterbasket", masterBasketCount}
                                                                        };
            this.AddCraftTasks(tools);
            this.spearCount = 0;
            this.masterSpearCount = 0;
            this.basketCount = 0;
            this.masterBasketCount = 0;
        });

        Button craftCancelButton = GameObject.Find("CraftCancel").GetComponent<Button>();
        craftCancelButton.onClick.RemoveAllListeners();
        // Cancel gives back to supply what Plus reserved, as Minus does, then zeroes the counts.
        craftCancelButton.onClick.AddListener(delegate() {
            Dictionary<string, int> reserved = new Dictionary<string, int> { {"spear", spearCount},
                                                                             {"masterspear", masterSpearCount},
                                                                             {"basket", basketCount},
                                                                             {"masterbasket", masterBasketCount}
                                                                           };
            // Each tool's refund is its cost times its queued count. For example, two spears
            // costing 3 Wood each give back 6 Wood. A count of zero adds nothing.
            foreach (KeyValuePair<string, int> count in reserved) {
                foreach (KeyValuePair<ResourceType, int> cost in GameManager.data.tools[count.Key].cost) {
                    GameManager.instance.supply[cost.Key] += cost.Value * count.Value;
                }
            }
            UpdateStats();
            this.spearCount = 0;
            this.masterSpearCount = 0;
            this.basketCount = 0;
            this.masterBasketCount = 0;
            this.HideCraftMenu();
        });
    }

    public void UpdateSettlerPortrait (Settler settler) {
        // Looks up the settler's handle by id and hands it to the two-argument overload.
        UpdateSettlerPortrait(settler, this.settlers[settler.id]);
    }

    public void UpdateSettlerPortrait (Settler settler, GameObject settlerStat) {
        // Tool bonuses come only from the tool on the settler's first task, and a settler with no
        // tasks gets no tool bonus.
        Tool tool = settler.tasks.Count > 0 ? settler.tasks[0].taskTool : null;
        string statString = "";

        // HP
        statString += "HP: " + settler.GetAttribute("HP");
        // HP shows GetAttribute alone, and the bracket shows the settler's HP bonus plus
        // GameManager.hpBonus. The bracket is left out when that sum is 0, and a plus sign is
        // added only for positive sums, because negative numbers print their own minus.
        if (settler.GetBonusAttribute("HP") + GameManager.instance.hpBonus != 0) statString += " (" + (settler.GetBonusAttribute("HP") + GameManager.instance.hpBonus > 0 ? "<color=#0B8C0B>+" : "<color=#ff0000>") + (settler.GetBonusAttribute("HP") + GameManager.instance.hpBonus) + "</color>)";
        statString += "\n";

        // For Attack, Craft and Gather, the main number is the attribute plus the tool bonus, and
        // the bracket is the settler bonus plus the tool bonus. For example, an attribute of 5, a
        // tool bonus of 2 and a settler bonus of 1 give "Attack: 7 (+3)".
        int attackBonus = (tool != null ? tool.GetAttribute("Attack") : 0);
        int totalAttack = settler.GetBonusAttribute("Attack") + attackBonus;
        statString += "Attack: " + (settler.GetAttribute("Attack") + attackBonus);
        if (totalAttack != 0) statString += " (" + (totalAttack > 0 ? "<color=#0B8C0B>+" : "<color=#ff0000>") + totalAttack + "</color>)";
        statString += "\n";
        
        int craftBonus = (tool != null ? tool.GetAttribute("Craft") : 0);
        int totalCraft = settler.GetBonusAttribute("Craft") + craftBonus;
        statString += "Craft: " + (settler.GetAttribute("Craft") + craftBonus);
        if (totalCraft != 0) statString += " (" + (totalCraft > 0 ? "<color=#0B8C0B>+" : "<color=#ff0000>") + totalCraft + "</color>)";
        statString += "\n";

        int gatherBonus = (tool != null ? tool.GetAttribute("Gather") : 0);
        int totalGather = settler.GetBonusAttribute("Gather") + gatherBonus;
        statString += "Gather: " + (settler.GetAttribute("Gather") + gatherBonus);
        if (totalGather != 0) statString += " (" + (totalGather > 0 ? "<color=#0B8C0B>+" : "<color=#ff0000>") + totalGather + "</color>)";
        statString += "\n";

        // The texts are written through the dictionaries keyed by settler.id.
        settlerStatName[settler.id].text = settler.name + "\n<size=9>" + settler.description + "</size>";
        settlerStatStats[settler.id].text = statString;

        // Dead settlers have their portrait button disabled, so they can no longer be picked for
        // orders.
        if (settler.state == State.Dead) {
            Button button = settlers[settler.id].transform.FindChild(settler.id + "_Button").GetComponent<Button>();
            button.interactable = false;
        }
    }

    public void UpdateSettlers () {
        // Refreshes every registered settler, looking each one up in GameManager by the same id.
        foreach (KeyValuePair<string, GameObject> settlerStat in settlerStats) {
            Settler settler = GameManager.instance.settlers[settlerStat.Key];
            UpdateSettlerPortrait(settler, settlerStat.Value);
        }
    }

    public void ShowSettlerStats (BaseEventData eventData, string settlerId) {
        // The text is rebuilt on every hover so the panel shows current values, but a dead
        // settler's panel is never opened.
        Settler settler = GameManager.instance.settlers[settlerId];
        this.UpdateSettlerPortrait(settler);
        if (settler.state != State.Dead) {
            this.settlerStats[settlerId].SetActive(true);
        }
    }

    public void HideSettlerStats (BaseEventData eventData, string settlerId) {
        this.settlerStats[settlerId].SetActive(false);
    }

    public void ShowSetup (string settlerId, Vector2 position) {
        // The normal cursor comes back first, and the select cursor is restored below if the click
        // is rejected.
        Cursor.SetCursor(mouse, Vector2.zero, CursorMode.Auto);
        // World coordinates are rounded to the nearest cell. For example, (3.4, 6.6) becomes cell
        // (3, 7).
        int x = Mathf.RoundToInt(position.x);
        int y = Mathf.RoundToInt(position.y);
        this.positionX = x;
        this.positionY = y;

        // A cell is accepted only if it is a known space or the camp. On rejection the bar is
        // hidden and squareSelect stays on, so the player can click again.
        if (!GameManager.instance.knownSpaces.Contains(new Position(x, y))) {
            if (x != GameManager.instance.campX || y != GameManager.instance.campY) {
                this.actionBar.SetActive(false);
                Cursor.SetCursor(mouseSelect, Vector2.zero, CursorMode.Auto);
                return;
            }
        }

        // grid is indexed by [x, y] with no bounds check here, so a click outside the grid's range
        // depends on knownSpaces or the camp check having already rejected it.
        Square squareType = GameManager.instance.grid[x,y];
        GameObject square = squareType.gameObject;
        
        RectTransform actionRect = actionBar.GetComponent<RectTransform>();
        RectTransform ui = GameObject.Find("UI").GetComponent<RectTransform>();
        Vector2 viewportPosition = Camera.main.WorldToViewportPoint(square.transform.position);
        // Viewport coordinates from 0 to 1 are mapped onto the UI canvas size, with the origin at
        // the canvas center. For example, with a viewport x of 0.75 and a width of 800, the result
        // is 0.75 * 800 - 400 = 200.
        Vector2 screenPosition = new Vector2(((viewportPosition.x * ui.sizeDelta.x) - ui.sizeDelta.x * 0.5f), ((viewportPosition.y * ui.sizeDelta.y) - ui.sizeDelta.y * 0.5f));
        actionRect.anchoredPosition = screenPosition;

        // All three actions start disabled, and each one is enabled only by the square-type and
        // animal checks below.
        this.craftButton.interactable = false;
        this.gatherButton.interactable = false;
        this.huntButton.interactable = false;

        // The camp only allows crafting, and the listed terrain types allow gathering only while
        // their resource is above 0. Any other square type enables nothing from this switch.
        switch(squareType.squareType) {
            case SquareType.Camp:
                this.craftButton.interactable = true;
                break;
            case SquareType.Grass:
            case SquareType.Water:
            case SquareType.Tree:
            case SquareType.Stone:
            case SquareType.Grain:
            case SquareType.Berry:
                if (squareType.resource.Value > 0) {
                    this.gatherButton.interactable = true;
                }
                break;
        }

        // An animal with resource left enables Hunt on any square type. A dead animal relabels the
        // button "Collect\nMeat".
        if (squareType.animal != null && squareType.animal.resource.Value > 0) {
            this.huntButton.interactable = true;
            if (squareType.animal.state == State.Dead) {
                this.huntButton.GetComponentInChildren<Text>().text = "Collect\nMeat";
            }
            else {
                this.huntButton.GetComponentInChildren<Text>().text = "Hunt";
            }
        }

        // The label is set back to "Hunt" when hunting is unavailable, so a "Collect" label from
        // an earlier square does not linger.
        if (!this.huntButton.interactable) {
            this.huntButton.GetComponentInChildren<Text>().text = "Hunt";
        }

        actionBar.SetActive(true);
    }

    public void ShowCraftMenu () {
        // Count texts are refreshed from the fields because DoCraft and Cancel zero the counts
        // without updating their texts.
        spearCountText.text = this.spearCount.ToString();
        masterSpearCountText.text = this.masterSpearCount.ToString();
        basketCountText.text = this.basketCount.ToString();
        masterBasketCountText.text = this.masterBasketCount.ToString();
        // The modal slides into place at local Y 0, and HideCraftMenu moves it back to local Y
        // 420.
        craftModal.transform.DOLocalMoveY(0f, 0.5f);
    }

    public void HideCraftMenu () {
        craftModal.transform.DOLocalMoveY(420f, 0.5f);
    }

    public void AddTask (TaskType taskType) {
        // Any submitted task makes Execute clickable again after ShowStats disabled it.
        if (!this.executeButton.interactable) {
            this.executeButton.interactable = true;
        }
        // Portrait colors are looked up through the child named "<id>_Button" under the settler's
        // handle.
        Image settlerPanel = settlers[currentSettler].transform.FindChild(currentSettler + "_Button").GetComponent<Image>();
        settlerPanel.color = submittedSettlerColor;
        // The task uses the cell stored by the last accepted ShowSetup.
        GameManager.instance.AddTask(this.currentSettler, taskType, this.positionX, this.positionY);
        this.UpdateStats();
    }

    public void AddCraftTasks (Dictionary<string, int> tools) {
        if (!this.executeButton.interactable) {
            this.executeButton.interactable = true;
        }
        Image settlerPanel = settlers[currentSettler].transform.FindChild(currentSettler + "_Button").GetComponent<Image>();
        settlerPanel.color = submittedSettlerColor;        
        // Craft tasks carry no cell, only the tool counts keyed by tool name.
        GameManager.instance.AddCraftTask(this.currentSettler, tools);
        this.UpdateStats();
    }

    public void ExitSquareSelect () {
        Cursor.SetCursor(mouse, Vector2.zero, CursorMode.Auto);
        this.squareSelect = false;
    }

    /// <summary>
    /// Both panels are read straight from GameManager. Tool counts are looked up by the tool data
    /// objects rather than by their names.
    /// </summary>
    public void UpdateStats () {
        resourceStats1.text = "Food: " + GameManager.instance.supply[ResourceType.Food] + 
                              "\nStone: " + GameManager.instance.supply[ResourceType.Stone] + 
                              "\nWood: " + GameManager.instance.supply[ResourceType.Wood] +
                              "\nReed: " + GameManager.instance.supply[ResourceType.Reed];

        resourceStats2.text = "Spear: " + GameManager.instance.tools[GameManager.data.tools["spear"]] +
                              "\nMaster Spear: " + GameManager.instance.tools[GameManager.data.tools["masterspear"]] +
                              "\nBasket: " + GameManager.instance.tools[GameManager.data.tools["basket"]] +
                              "\nMaster Basket: " + GameManager.instance.tools[GameManager.data.tools["masterbasket"]];
    }

    public void ShowStats() {
        // Relabeling and disabling the button resets the Execute/Next cycle until AddTask or
        // AddCraftTasks enables it again.
        this.executeButton.GetComponentInChildren<Text>().text = "Execute";
        this.executeButton.interactable = false;
        this.UpdateStats();
        Text statsText = GameObject.Find("StatsText").GetComponent<Text>();

        var resourceStatString = GameManager.instance.resourceStatString;
        // Food consumed by settlers is appended to GameManager's own summary for the day.
        resourceStatString += "\n\nFood consumed by Settlers: " + GameManager.instance.energyConsumed;

        // On game over the summary is replaced by the game-over text, and the Next Day listener is
        // swapped for one that destroys the GameManager object and reloads scene 0.
        if (GameManager.instance.gameover) {
            resourceStatString = "<size=30>GAME OVER</size>\n<size=18>All your friends are dead.</size>";

            this.nextDayButton.GetComponentInChildren<Text>().text = "New\nGame";
            this.nextDayButton.onClick.RemoveAllListeners();
            this.nextDayButton.onClick.AddListener(delegate() {
                Destroy(GameManager.instance.gameObject);
                UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            });
        }
        else if (GameManager.instance.mammothVictory && !this.victoryShown) {
            resourceStatString = "<size=30>Victory</size>\n<size=18>You killed the Mammoth!\nYour tribe will have food until the end of days.</size>";
            this.victoryShown = true;
            this.nextDayButton.GetComponentInChildren<Text>().text = "Continue\nPlaying";
            statsBar.GetComponent<AudioSource>().Play();
        } else if (GameManager.instance.mammothVictory && this.victoryShown) {
            this.nextDayButton.GetComponentInChildren<Text>().text = "Next\nDay";
        }
        statsText.text = resourceStatString;
        // The stats panel slides in to world Y 75, and the Next Day listener slides it back to
        // -110.
        statsBar.transform.DOMoveY(75, 0.5f);
    }

    public void UpdateTick () {
        // Ten ticks make one day. For example, tick 23 shows "Day 2" and "Tick 3".
        this.tick.text = "Day " + Mathf.FloorToInt(GameManager.instance.tick / 10f) + "\nTick " + (GameManager.instance.tick % 10);
    }

    public void Log (string log) {
        Debug.Log(log);
        // New entries are appended, so the log text keeps growing for the whole session.
        this.logText.text += "\n" + log;
        // Setting a value below 0, the bottom end of the normalized range, scrolls to the end so
        // the newest line is in view.
        this.logScroll.verticalNormalizedPosition = -100000;
    }
}
