using System.Collections.Generic;
using UnityEngine;

public class Square : MonoBehaviour {
    public SquareType squareType;
    // What the square yields and how much of it is left.
    public KeyValuePair<ResourceType, int> resource;
    public Animal animal;
}
