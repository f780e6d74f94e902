/*
 * Measures frames per second over windows of real time and shows the rate in a UI text panel that
 * it opens on Start.
 */
using UnityEngine;
using UnityEngine.UI;
using GameKit.Base;

public class FPSDetect : MonoBehaviour {

    private float lastInterval;
    private int frames = 0;
    public float fps = 0;
    [SerializeField]
    private float updateInterval = 0.5f;
    public Text ui;

	// Use this for initialization
	void Start () {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;

        ui = Singleton<UnityGuiManager>.Instance.OpenPanel("FPS", false).GetComponent<Text>();
        ui.rectTransform.anchoredPosition = new Vector2(0, 0);
	}
	
	// Update is called once per frame
	void Update () {
        ++frames;
        float time = Time.realtimeSinceStartup;

        // The counter resets once more than updateInterval seconds have passed. For example, 31
        // frames over 0.51 s displays "60.78".
        if (time > lastInterval + updateInterval) {
            fps = (float)frames / (Time.realtimeSinceStartup - lastInterval);
            frames = 0;
            lastInterval = time;
            ui.text = fps.ToString("f2");
        }
	}
}
