/*
 * Smooths the frame time every frame and shows it on a label once a second, both as milliseconds
 * and as frames per second.
 */
using UnityEngine;
using System.Collections;

public class FPSRender : MonoBehaviour {
    [SerializeField]
    UILabel fpsLabel;

    float deltaTime = 0.0f;
    float msec = 0.0f;
    float fps = 0.0f;
    // Use this for initialization
    void Start () {
        StartCoroutine(C_Render());
    }

    IEnumerator C_Render() {
        while (true) {
            string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
            fpsLabel.text = text;
            yield return new WaitForSeconds(1);
        }
    }
    // Update is called once per frame
    void Update ()
    {
        // This is a moving average: each frame moves the estimate 10% toward the latest delta. For
        // example, 0.02 followed by a 0.03 frame gives 0.021.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        msec = deltaTime * 1000.0f;
        fps = 1.0f / deltaTime;
    }
}
