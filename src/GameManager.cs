using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameManager : MonoBehaviour {
    public static GameManager instance;
    public static GameData data = new GameData();

    public UI ui;
    public Stage stage;
    public Square[,] grid;
    public int campX, campY;
    public List<Position> knownSpaces = new List<Position>();
    public Dictionary<ResourceType, int> supply;
    // Counts keyed by the data's own Tool objects; a tool lent to a task is out until the day ends.
    public Dictionary<Tool, int> tools;
    public Dictionary<string, Settler> settlers = new Dictionary<string, Settler>();

    // Set by the UI: start begins the day, next asks for one step, autoPlay steps every frame.
    public bool start, next, autoPlay;
    public int tick, hpBonus, energyConsumed;
    public string resourceStatString;
    public bool gameover, mammothVictory;

    private List<Tool> lentTools = new List<Tool>();

    public void Awake () {
        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    public void Start () {
        this.ui = GameObject.Find("UI").GetComponent<UI>();
        this.ui.Setup();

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
        this.Explore(this.campX, this.campY);

        this.supply = new Dictionary<ResourceType, int>(data.supply);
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

    // The square and its neighbours inside the grid become known.
    private void Explore (int x, int y) {
        for (int nx = x - 1; nx <= x + 1; nx++) {
            for (int ny = y - 1; ny <= y + 1; ny++) {
                Position position = new Position(nx, ny);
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
                square.animal = new Animal(spawn.Value.name, spawn.Value.hp, spawn.Value.attack, spawn.Value.resource.Value);
            }
        }
    }

    public void ReplenishSquare () {
        foreach (Square square in this.grid) {
            int full = data.yields[square.squareType].Value;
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
