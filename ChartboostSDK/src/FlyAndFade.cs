/*
 * Floating label effect. It moves its image up 300 units per second and fades the image and text
 * by 4 alpha steps per frame, reaching 0 after 64 frames.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlyAndFade : MonoBehaviour
{
	private Image img;
	private Text label;
	private float a;

	private void Start()
	{
		this.img = GetComponent<Image>();
		this.label = GetComponentInChildren<Text>();
		this.a = 255;
		this.label.color = new Color32(255, 255, 255, (byte)this.a);
	}

	private void Update()
	{
		this.img.rectTransform.anchoredPosition += new Vector2(0, 5f) * 60 * Time.deltaTime;
		this.a = Mathf.MoveTowards(this.a, 0, 4);
		this.img.color = new Color32(255, 255, 255, (byte)this.a);
		this.label.color = new Color32(255, 255, 255, (byte)this.a);
	}

	private void OnDisable()
	{
		// Removes only this component, so the reused panel can take a fresh one.
		Destroy(this);
	}
}
