/*
 * Spins targetRotate about its local Z axis every frame while autoMove is true.
 */
using UnityEngine;

public class RotateControl : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        // Wraps the angle across the ends: past -360 it jumps to 360, and past 360 it jumps to
        // -360.
        if (displacement < -360)
        {
            displacement = 360;
        }
        if (displacement > 360)
        {
            displacement = -360;
        }

        targetRotate.localEulerAngles = new Vector3(1, 1, displacement);

        if (autoMove)
        {
            // With direction left at 0, the else branch runs and lowers the angle by speedY, which
            // is 50 degrees per second.
            if (direction > 0)
            {
                displacement += Time.deltaTime * speedY;
            }
            else
            {
                displacement -= Time.deltaTime * speedY;

            }
        }

	}
    public Transform targetRotate;
    private Vector2 saveTargetRotate;
    private float displacement = 0;
    private float displacementS = 0;
    private float saveTime = 0;
    private float direction = 0;
    private float speed = 0;
    private float speedY = 50;
    private bool autoMove = true;

}
