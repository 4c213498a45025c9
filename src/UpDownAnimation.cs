/*
 * Bobs the object up and down along local y at 60 units per second.
 */
using UnityEngine;

public class UpDownAnimation : MonoBehaviour {
    private int speed = 60;
    private bool up;
    private float addition;
    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        Vector3 v = transform.localPosition;
        // addition tracks the offset from the start; passing ±20 reverses direction, giving a
        // swing of about 40 units that moves downward first.
        if (up) {
            addition += Time.deltaTime * speed;
            v.y += Time.deltaTime * speed;
        }
        else {
            addition -= Time.deltaTime * speed;
            v.y -= Time.deltaTime * speed;
        }
        if (addition > 20) {
            up = false;
        }
        if (addition < -20) {
            up = true;
        }

        transform.localPosition = v;
    }
}
