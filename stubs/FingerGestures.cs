// Stand-in for FingerGestures (touch gesture library): the gesture event types the game's handlers take.

public class TapGesture
{
}

public class DragGesture
{
}

public class PinchGesture
{
}
