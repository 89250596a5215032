/*
 * Spins its object about one local axis chosen in the Inspector, turning angularSpeed times
 * Time.deltaTime degrees each frame, so the speed does not depend on frame rate.
 */
using UnityEngine;

#pragma warning disable 618,612

public class AutoRotate : MonoBehaviour {

    public enum Axis {
        X,
        Y,
        Z,
    }
    public Axis axis = Axis.Y;
    /// <summary>
    /// Degrees per second; for example, 100 at 50 fps turns 2 degrees per frame.
    /// </summary>
    public float angularSpeed = 100;
    Transform trans;

    void Awake() {
        trans = transform;
    }

    // Update is called once per frame
    void Update() {
        switch (axis) {
            case Axis.X:
                trans.Rotate(angularSpeed * Time.deltaTime, 0, 0, Space.Self);
                break;
            case Axis.Y:
                trans.Rotate( 0, angularSpeed * Time.deltaTime, 0, Space.Self);
                break;
            case Axis.Z:
                trans.Rotate(0, 0, angularSpeed * Time.deltaTime, Space.Self);
                break;
        }
    }
}
