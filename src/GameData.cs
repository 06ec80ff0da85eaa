using System.Collections.Generic;

public class GameData {
    public static int settlerSize = 4;

    public Dictionary<string, Tool> tools = new Dictionary<string, Tool> {
        {"spear", new Tool("Spear", new Dictionary<ResourceType, int> { {ResourceType.Wood, 2}, {ResourceType.Stone, 1} }, new Dictionary<string, int> { {"Attack", 2} })},
        {"masterspear", new Tool("Master Spear", new Dictionary<ResourceType, int> { {ResourceType.Wood, 3}, {ResourceType.Stone, 3}, {ResourceType.Reed, 1} }, new Dictionary<string, int> { {"Attack", 4} })},
        {"basket", new Tool("Basket", new Dictionary<ResourceType, int> { {ResourceType.Reed, 3} }, new Dictionary<string, int> { {"Gather", 2} })},
        {"masterbasket", new Tool("Master Basket", new Dictionary<ResourceType, int> { {ResourceType.Wood, 2}, {ResourceType.Reed, 4} }, new Dictionary<string, int> { {"Gather", 4} })}
    };

    // The map by rows from y = 0, one letter a square: C camp, G grass, W water, T tree, S stone,
    // R grain, B berry.
    public string[] map = {
        "TTGWWS",
        "TRGTWS",
        "TBCSTG",
        "GGWBBG",
        "TGGSRT",
        "SSGGTG"
    };

    public Dictionary<char, SquareType> squareTypes = new Dictionary<char, SquareType> {
        {'C', SquareType.Camp}, {'G', SquareType.Grass}, {'W', SquareType.Water}, {'T', SquareType.Tree},
        {'S', SquareType.Stone}, {'R', SquareType.Grain}, {'B', SquareType.Berry}
    };

    // What each square type yields, and how much when full; the camp yields nothing.
    public Dictionary<SquareType, KeyValuePair<ResourceType, int>> yields = new Dictionary<SquareType, KeyValuePair<ResourceType, int>> {
        {SquareType.Camp, new KeyValuePair<ResourceType, int>(ResourceType.Food, 0)},
        {SquareType.Grass, new KeyValuePair<ResourceType, int>(ResourceType.Reed, 6)},
        {SquareType.Water, new KeyValuePair<ResourceType, int>(ResourceType.Reed, 6)},
        {SquareType.Tree, new KeyValuePair<ResourceType, int>(ResourceType.Wood, 10)},
        {SquareType.Stone, new KeyValuePair<ResourceType, int>(ResourceType.Stone, 10)},
        {SquareType.Grain, new KeyValuePair<ResourceType, int>(ResourceType.Food, 10)},
        {SquareType.Berry, new KeyValuePair<ResourceType, int>(ResourceType.Food, 8)}
    };

    // How much a square grows back each day.
    public int regrowth = 3;

    // Enough to craft one spear, and some food.
    public Dictionary<ResourceType, int> supply = new Dictionary<ResourceType, int> {
        {ResourceType.Food, 8}, {ResourceType.Wood, 2}, {ResourceType.Stone, 1}, {ResourceType.Reed, 0}
    };

    public int foodPerSettler = 2;

    // Each spawn square and the animal that lives there: name, HP, Attack, meat.
    public Dictionary<Position, Animal> animals = new Dictionary<Position, Animal> {
        {new Position(3, 3), new Animal("Boar", 6, 2, 6)},
        {new Position(0, 5), new Animal("Deer", 8, 1, 8)},
        {new Position(5, 5), new Animal("Mammoth", 30, 3, 40)}
    };

    // A fresh band for each game: name, description, HP, Attack, Craft, Gather, and one bonus.
    public Settler[] NewSettlers () {
        return new Settler[] {
            new Settler("Ugg", "Strong, and first to the hunt.", 10, 3, 1, 2, "Attack", 1),
            new Settler("Ayla", "Quick hands, full baskets.", 8, 2, 2, 3, "Gather", 1),
            new Settler("Bork", "Old, and wise with tools.", 7, 1, 3, 2, "Craft", 1),
            new Settler("Mira", "Tough as a rock.", 9, 2, 1, 2, "HP", 2)
        };
    }
}
