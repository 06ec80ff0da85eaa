/*
 * Plain data the game manager works on: grid positions, tools with a resource cost and attribute
 * boosts, queued tasks, animals and settlers. A tool's cost and attribute lookups give 0 for a
 * name it lacks, while a settler's attribute lookup adds its single bonus.
 */
using System.Collections.Generic;

/// <summary>
/// A struct, so two Positions with the same x and y are equal, which the known list and the spawn
/// keys rely on.
/// </summary>
public struct Position {
    public int x, y;

    public Position (int x, int y) {
        this.x = x;
        this.y = y;
    }
}

public class Tool {
    public string name;
    public Dictionary<ResourceType, int> cost;
    public Dictionary<string, int> attributes;

    public Tool (string name, Dictionary<ResourceType, int> cost, Dictionary<string, int> attributes) {
        this.name = name;
        this.cost = cost;
        this.attributes = attributes;
    }

    public int GetCost (ResourceType type) {
        return this.cost.ContainsKey(type) ? this.cost[type] : 0;
    }

    public int GetAttribute (string name) {
        return this.attributes.ContainsKey(name) ? this.attributes[name] : 0;
    }
}

public class Task {
    public TaskType taskType;
    public int x, y;
    /// <summary>
    /// null means the task works without a tool.
    /// </summary>
    public Tool taskTool;
    // Craft only: how many of each tool, by its data name, are still to be made.
    public Dictionary<string, int> craftCounts;

    public Task (TaskType taskType, int x, int y) {
        this.taskType = taskType;
        this.x = x;
        this.y = y;
    }
}

public class Animal {
    public string name;
    public int hp, attack;
    /// <summary>
    /// Meat, as Food, is gathered after death until it reaches 0.
    /// </summary>
    public KeyValuePair<ResourceType, int> resource;
    public State state;

    public Animal (string name, int hp, int attack, int meat) {
        this.name = name;
        this.hp = hp;
        this.attack = attack;
        this.resource = new KeyValuePair<ResourceType, int>(ResourceType.Food, meat);
    }
}

public class Settler {
    public string id, name, description;
    public State state;
    public List<Task> tasks = new List<Task>();
    public Dictionary<string, int> attributes;
    public string bonusName;
    public int bonus;

    public Settler (string name, string description, int hp, int attack, int craft, int gather, string bonusName, int bonus) {
        this.name = name;
        this.description = description;
        // Base values only; GetAttribute adds the bonus, which is not stored here.
        this.attributes = new Dictionary<string, int> { {"HP", hp}, {"Attack", attack}, {"Craft", craft}, {"Gather", gather} };
        this.bonusName = bonusName;
        this.bonus = bonus;
    }

    // The value in effect: the settler's own value with its bonus.
    public int GetAttribute (string name) {
        // Example: Bork's Craft 3 with his Craft bonus 1 gives 4; a name other than the four keys
        // throws KeyNotFoundException.
        return this.attributes[name] + this.GetBonusAttribute(name);
    }

    public int GetBonusAttribute (string name) {
        return name == this.bonusName ? this.bonus : 0;
    }
}
