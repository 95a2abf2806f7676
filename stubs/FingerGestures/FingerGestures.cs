// Plain stand-in for the FingerGestures library: the gesture objects that the player sends as
// messages (OnTap to the object with CustomCameraController, OnPinch and OnDrag to the AR camera).
using UnityEngine;

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public struct RaycastHit { public Vector3 point; }

public class TapGesture
{
	/// <summary>The object under the finger, or null.</summary>
	public GameObject Selection;
	public RaycastHit Hit;
}

public class PinchGesture
{
	public ContinuousGesturePhase Phase;
	public float Delta;
}

public class DragGesture
{
	public ContinuousGesturePhase Phase;
	public Vector2 DeltaMove;
}
