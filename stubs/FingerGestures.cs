// Stand-in for FingerGestures (touch gesture library): the gesture events the host fills and hands to the game.
using UnityEngine;

public class Gesture
{
    public Vector2 Position { get; set; }
    public GameObject Selection { get; set; }
}

public class TapGesture : Gesture
{
}

public class DragGesture : Gesture
{
    public Vector2 DeltaMove { get; set; }
}

public class PinchGesture : Gesture
{
    public float Delta { get; set; }
}
