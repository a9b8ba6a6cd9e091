public enum ConstraintAxis {X, Y, Z};
/// <summary>
/// Touch control states, running from level start with no fingers down through waiting for every
/// finger to lift.
/// </summary>
public enum ControlState {
    // Initial State:  After level start.  No fingers touching yet.
    WaitingForFirstTouch,
    // A finger has been seen on screen.
    WaitingForSecondTouch,
    // When system is just moving the character.
    MovingCharacter,
    // When system is just waiting for finger to move.
    WaitingForMovement,
    // Two fingers are being used to zoom camera.
    ZoomingCamera,
    // Player is rotating the camera
    RotatingCamera,
    // System is waiting for all fingers to be removed.
    WaitingForNoFingers
}
