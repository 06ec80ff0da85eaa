/// <summary>
/// Game stage, life state, task kinds, the four resources and the seven map square kinds.
/// </summary>
public enum Stage {
    Setup,
    Execute
}

public enum State {
    Alive,
    Dead
}

public enum TaskType {
    Gather,
    Hunt,
    Craft,
    Idle
}

public enum ResourceType {
    Food,
    Wood,
    Stone,
    Reed
}

public enum SquareType {
    Camp,
    Grass,
    Water,
    Tree,
    Stone,
    Grain,
    Berry
}
