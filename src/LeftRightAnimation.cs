/*
 * Rocks the object back and forth along local x at 60 units per second.
 */
using UnityEngine;

public class LeftRightAnimation : MonoBehaviour {
    private int speed = 60;
    private bool left;
    private float addition;
    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        Vector3 v = transform.localPosition;
        // addition tracks the offset from the start; passing ±20 reverses direction, so the object
        // swings about 40 units, roughly 0.67 s each way, moving toward negative x first.
        if (left) {
            addition += Time.deltaTime * speed;
            v.x += Time.deltaTime * speed;
        }
        else {
            addition -= Time.deltaTime * speed;
            v.x -= Time.deltaTime * speed;
        }
        if (addition > 20) {
            left = false;
        }
        if (addition < -20) {
            left = true;
        }

        transform.localPosition = v;
    }
}
