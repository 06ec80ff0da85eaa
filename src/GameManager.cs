/*
 * Runs the game: Start builds the square grid from the map data, marks the area around the camp as
 * known, and sets up supply, tool stock, settlers and animals. Between days, callers queue tasks
 * through AddTask, AddCraftTask and RoundUpIdle, which lend tools from stock. Setting start
 * snapshots supply and begins a day, after which Update calls Step on each press of next, or every
 * frame under autoPlay. Step works each living settler's first task for one tick and reveals the
 * squares around it, and every tenth tick EndDay feeds the band, returns lent tools and stops the
 * day until start is set again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameManager : MonoBehaviour {
    public static GameManager instance;
    public static GameData data = new GameData();

    public UI ui;
    public Stage stage;
    /// <summary>
    /// Indexed [x, y]: the first dimension is the map's row length, the second its row count.
    /// </summary>
    public Square[,] grid;
    public int campX, campY;
    public List<Position> knownSpaces = new List<Position>();
    public Dictionary<ResourceType, int> supply;
    // Counts keyed by the data's own Tool objects; a tool lent to a task is out until the day ends.
    public Dictionary<Tool, int> tools;
    public Dictionary<string, Settler> settlers = new Dictionary<string, Settler>();

    // Set by the UI: start begins the day, next asks for one step, autoPlay steps every frame.
    public bool start, next, autoPlay;
    /// <summary>
    /// hpBonus stays 0 or below: EndDay lowers it after each short meal, and CheckDeath adds it to
    /// every settler's HP.
    /// </summary>
    public int tick, hpBonus, energyConsumed;
    public string resourceStatString;
    public bool gameover, mammothVictory;

    private List<Tool> lentTools = new List<Tool>();
    private bool dayRunning;
    private Dictionary<ResourceType, int> supplyAtDawn;

    public void Awake () {
        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    public void Start () {
        this.ui = GameObject.Find("UI").GetComponent<UI>();
        this.ui.Setup();

        // Width comes from the first row, so every row is taken to be that long; data.map[y][x]
        // fills grid[x, y].
        this.grid = new Square[data.map[0].Length, data.map.Length];
        for (int y = 0; y < data.map.Length; y++) {
            for (int x = 0; x < data.map[y].Length; x++) {
                GameObject squareObject = new GameObject("Square" + x + "_" + y);
                squareObject.transform.SetParent(UI.grid.transform);
                squareObject.transform.position = new Vector3(x, y, 0f);
                GameObject known = new GameObject("Known");
                known.transform.SetParent(squareObject.transform);
                known.SetActive(false);

                Square square = squareObject.AddComponent<Square>();
                square.squareType = data.squareTypes[data.map[y][x]];
                square.resource = data.yields[square.squareType];
                if (square.squareType == SquareType.Camp) {
                    this.campX = x;
                    this.campY = y;
                }
                this.grid[x, y] = square;
            }
        }
        // With the shown map the camp is (2, 2), so the nine squares from (1, 1) to (3, 3) are
        // known before the markers show below.
        this.Explore(this.campX, this.campY);

        this.supply = new Dictionary<ResourceType, int>(data.supply);
        // Every data tool starts at 0; the keys are the very Tool objects in data.tools, so Work's
        // lookup tools[data.tools[name]] finds them.
        this.tools = data.tools.Values.ToDictionary(tool => tool, tool => 0);
        Settler[] band = data.NewSettlers();
        for (int i = 0; i < GameData.settlerSize; i++) {
            band[i].id = "Settler" + (i + 1);
            this.settlers.Add(band[i].id, band[i]);
        }
        this.SpawnAnimals();
        this.StartCoroutine(this.ToggleKnownPlaces(true));

        this.ui.UpdateStats();
        this.ui.UpdateTick();
        this.ui.UpdateSettlers();
    }

    public void Update () {
        if (this.start) {
            this.start = false;
            this.dayRunning = true;
            this.supplyAtDawn = new Dictionary<ResourceType, int>(this.supply);
            this.StartCoroutine(this.ToggleKnownPlaces(false));
        }
        else if (this.dayRunning && (this.next || this.autoPlay)) {
            this.Step();
        }
        // Cleared every frame, so one press of next gives at most one step.
        this.next = false;
    }

    // One tick: each living settler works its current task, which gives way to the next when done.
    private void Step () {
        this.tick++;
        foreach (Settler settler in this.settlers.Values) {
            // Only the first task is worked; the next starts on a later tick, after this one is
            // removed.
            if (settler.state == State.Dead || settler.tasks.Count == 0) continue;
            Task task = settler.tasks[0];
            if (this.Work(settler, task)) {
                settler.tasks.Remove(task);
            }
            this.Explore(task.x, task.y);
        }
        this.ui.UpdateTick();
        this.ui.UpdateStats();
        this.ui.UpdateSettlers();
        // Days are ten ticks long: EndDay at ticks 10, 20, 30 and so on clears dayRunning, so Step
        // waits for the next start.
        if (this.tick % 10 == 0) {
            this.EndDay();
        }
    }

    // Works one tick of the task; true when it is done.
    private bool Work (Settler settler, Task task) {
        Square square = this.grid[task.x, task.y];
        switch (task.taskType) {
            case TaskType.Gather:
                // ref because KeyValuePair is a struct: the new amount must land in the square's
                // field, not in a copy.
                return this.Collect(settler, task, ref square.resource);
            case TaskType.Hunt:
                Animal animal = square.animal;
                if (animal == null) return true;
                // A dead animal's meat is gathered like a square's yield, at the settler's Gather
                // rate.
                if (animal.state == State.Dead) return this.Collect(settler, task, ref animal.resource);
                // Example: Ugg's Attack 3, his bonus 1 and a spear's 2 make 6, which kills a 6 HP
                // Boar in one tick without his being hurt.
                animal.hp -= this.Power(settler, task, "Attack");
                if (animal.hp <= 0) {
                    animal.state = State.Dead;
                    this.ui.Log(settler.name + " killed the " + animal.name);
                    this.mammothVictory |= animal.name == "Mammoth";
                    return false;
                }
                // Only an animal that survives the blow hurts the settler, by its full attack.
                settler.attributes["HP"] -= animal.attack;
                this.ui.Log(settler.name + " hits the " + animal.name + " and is hurt by " + animal.attack);
                this.CheckDeath(settler);
                return false;
            case TaskType.Craft:
                int made = 0;
                // Keys are copied with ToList so the counts can change inside the loop.
                foreach (string toolName in task.craftCounts.Keys.ToList()) {
                    // made spans all tools, so Craft power caps a tick's total: with power 4 and 3
                    // spears then 2 baskets to make, tick one makes 3 spears and 1 basket, tick
                    // two makes the last basket, and the task ends.
                    while (task.craftCounts[toolName] > 0 && made < this.Power(settler, task, "Craft")) {
                        task.craftCounts[toolName]--;
                        this.tools[data.tools[toolName]]++;
                        made++;
                        this.ui.Log(settler.name + " made a " + data.tools[toolName].name);
                    }
                }
                return task.craftCounts.Values.All(count => count == 0);
            default:
                return false;
        }
    }

    // Moves Gather from a square's or a dead animal's resource into supply; true once none is left.
    private bool Collect (Settler settler, Task task, ref KeyValuePair<ResourceType, int> resource) {
        // Example: Ayla's Gather 3, her bonus 1 and a master basket's 4 make 8, which empties a
        // full berry square of 8 in one tick, so the task ends.
        int amount = System.Math.Min(this.Power(settler, task, "Gather"), resource.Value);
        resource = new KeyValuePair<ResourceType, int>(resource.Key, resource.Value - amount);
        this.supply[resource.Key] += amount;
        this.ui.Log(settler.name + " gathered " + amount + " " + resource.Key);
        return resource.Value == 0;
    }

    // The settler's value with its task's tool.
    private int Power (Settler settler, Task task, string attribute) {
        return settler.GetAttribute(attribute) + (task.taskTool != null ? task.taskTool.GetAttribute(attribute) : 0);
    }

    private void CheckDeath (Settler settler) {
        // Mira's HP 9 with her bonus 2 and an hpBonus of -2 leaves 9, so she lives; 0 or below
        // means death.
        if (settler.GetAttribute("HP") + this.hpBonus > 0) return;
        settler.state = State.Dead;
        settler.tasks.Clear();
        this.ui.Log(settler.name + " died");
    }

    // Every tenth tick: the day's gains, a meal for each living settler (a short one lowers
    // hpBonus, a full one sets it back to 0), lent tools come back, and the summary shows.
    private void EndDay () {
        this.dayRunning = false;
        this.resourceStatString = string.Join("\n", this.supply.Select(resource => resource.Key + " gained: " + (resource.Value - this.supplyAtDawn[resource.Key])));
        List<Settler> living = this.settlers.Values.Where(settler => settler.state != State.Dead).ToList();
        int needed = living.Count * data.foodPerSettler;
        // With four alive, 8 food is needed; with 5 in supply all 5 are eaten and hpBonus drops by
        // 1, and it drops again on each further short day.
        this.energyConsumed = System.Math.Min(needed, this.supply[ResourceType.Food]);
        this.supply[ResourceType.Food] -= this.energyConsumed;
        this.hpBonus = this.energyConsumed < needed ? this.hpBonus - 1 : 0;
        foreach (Settler settler in living) {
            // Every living settler's tasks end with the day, finished or not. The death check
            // comes after the meal, so a lowered hpBonus counts at once.
            settler.tasks.Clear();
            this.CheckDeath(settler);
        }
        foreach (Tool tool in this.lentTools) {
            this.tools[tool]++;
        }
        this.lentTools.Clear();
        // living was taken before the checks above; if it was empty, All gives true.
        this.gameover = living.All(settler => settler.state == State.Dead);
        this.ui.UpdateSettlers();
        this.ui.ShowStats();
    }

    // The square and its neighbours inside the grid become known.
    private void Explore (int x, int y) {
        for (int nx = x - 1; nx <= x + 1; nx++) {
            for (int ny = y - 1; ny <= y + 1; ny++) {
                Position position = new Position(nx, ny);
                // Position is a struct, so Contains compares x and y and each square is listed
                // once; squares past an edge are skipped.
                if (nx >= 0 && ny >= 0 && nx < this.grid.GetLength(0) && ny < this.grid.GetLength(1) && !this.knownSpaces.Contains(position)) {
                    this.knownSpaces.Add(position);
                }
            }
        }
    }

    // A spawn square whose animal is gone, or has no meat left, gets a fresh one.
    public void SpawnAnimals () {
        foreach (KeyValuePair<Position, Animal> spawn in data.animals) {
            Square square = this.grid[spawn.Key.x, spawn.Key.y];
            if (square.animal == null || square.animal.resource.Value == 0) {
                // Built from the template's values, so the data's own Animal is never hurt.
                square.animal = new Animal(spawn.Value.name, spawn.Value.hp, spawn.Value.attack, spawn.Value.resource.Value);
            }
        }
    }

    public void ReplenishSquare () {
        foreach (Square square in this.grid) {
            int full = data.yields[square.squareType].Value;
            // Regrowth of 3, capped at full: a tree left with 4 goes to 7, then 10, then stays
            // there; the camp stays at 0.
            square.resource = new KeyValuePair<ResourceType, int>(square.resource.Key, System.Math.Min(full, square.resource.Value + data.regrowth));
        }
    }

    // Shows or hides the known marker of each known square, one a frame.
    public IEnumerator ToggleKnownPlaces (bool show) {
        foreach (Position position in this.knownSpaces.ToList()) {
            this.grid[position.x, position.y].transform.FindChild("Known").gameObject.SetActive(show);
            yield return null;
        }
    }

    // Hunters take the best spear in stock and gatherers the best basket.
    public void AddTask (string settlerId, TaskType type, int x, int y) {
        Settler settler = this.settlers[settlerId];
        Task task = new Task(type, x, y);
        string attribute = type == TaskType.Hunt ? "Attack" : "Gather";
        // Tools in stock with that attribute above 0, highest first, or null if none. With one
        // spear and one master spear, the first hunter gets the master spear and the second the
        // spear.
        task.taskTool = this.tools.Keys.Where(tool => this.tools[tool] > 0 && tool.GetAttribute(attribute) > 0).OrderByDescending(tool => tool.GetAttribute(attribute)).FirstOrDefault();
        if (task.taskTool != null) {
            this.tools[task.taskTool]--;
            this.lentTools.Add(task.taskTool);
        }
        settler.tasks.Add(task);
        this.ui.Log(settler.name + ": " + type + " at (" + x + ", " + y + ")" + (task.taskTool != null ? " with " + task.taskTool.name : ""));
    }

    // The counts' cost is already paid from supply.
    public void AddCraftTask (string settlerId, Dictionary<string, int> counts) {
        Settler settler = this.settlers[settlerId];
        Task task = new Task(TaskType.Craft, this.campX, this.campY);
        // Stored, not copied, so Work counts the caller's dictionary down.
        task.craftCounts = counts;
        settler.tasks.Add(task);
        this.ui.Log(settler.name + ": Craft " + string.Join(", ", counts.Where(count => count.Value > 0).Select(count => count.Value + " " + data.tools[count.Key].name)));
    }

    public void RoundUpIdle () {
        foreach (Settler settler in this.settlers.Values) {
            if (settler.state != State.Dead && settler.tasks.Count == 0) {
                settler.tasks.Add(new Task(TaskType.Idle, this.campX, this.campY));
            }
        }
    }
}
