/*
 * A debug label that shows, each frame, a body's z angular velocity, its z angle normalized the
 * same way as BottleControl's, and its vertical velocity.
 */
using UnityEngine;
using UnityEngine.UI;

public class RigidBodyInfoUI : MonoBehaviour
{
    [SerializeField] private Text label;
    [SerializeField] private Rigidbody body;



    void Start()
    {
        
    }

    private float NormalizeAngle(float a)
    {
        a = a % 360f;
        while (a < 0) a += 360f;
        return a;
    }

    void Update()
    {
        string txt = "";
        txt += "avZ:" + body.angularVelocity.z + "\n";
        // Negated and wrapped into [0, 360), so clockwise turns read as positive.
        txt += "naZ:" + NormalizeAngle(-body.rotation.eulerAngles.z) + "\n";
        txt += "vY:" + body.velocity.y;

        label.text = txt;
    }
}
