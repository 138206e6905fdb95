/*
 * Pulses the alpha or the size of a set of UI Texts while Enabled is true. A phase value advances
 * each physics step and wraps from 1 to -1. Its absolute value gives a triangle wave for the
 * pulse. Turning Enabled off restores full alpha or the sizes recorded in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextTween : MonoBehaviour {

	public enum Type{
		alpha,
		size
	}

	public Type type;

	[Range(0,1)]
	public float tweeningMinValue;
	public Text[] texts;

	/// <summary>
	/// Filled in Start only for size mode. It holds each text's sizeDelta so the pulse scales from
	/// the originals.
	/// </summary>
	private Vector2[] originalSizes;

	private bool _enabled = false;
	public bool Enabled
	{
		get{return this._enabled;}
		set{ 
			if (this._enabled != value) {
				switch (this.type) {
				case Type.alpha:
					if (!value) {
						// Resets the phase to 1, so a later re-enable starts at full pulse.
						this.alpha = 1;
						foreach (Text text in texts) {
							var tempColor = text.color;
							tempColor.a = 1;
							text.color = tempColor;
						}
					}
					break;
				case Type.size:
					if (!value && originalSizes != null) {
						for (int i = 0; i < texts.Length; i++) {
							texts [i].rectTransform.sizeDelta = originalSizes [i];
						}
					}
					break;
				}
				// Set last, and only when the value changes, so repeated assignments do nothing.
				this._enabled = value;
			}
		}
	}

	// Use this for initialization
	void Start () {
		if (type == Type.size) {
			originalSizes = new Vector2[texts.Length];
			for (int i = 0; i < texts.Length; i++) {
				originalSizes[i] = texts [i].rectTransform.sizeDelta;
			}
		}
	}

	private float alpha;

	public float speed;

	void FixedUpdate () {
		if (this._enabled) {
			alpha += Time.fixedDeltaTime * this.speed;
			if (alpha > 1) {
				// Wrapping by 2 keeps the phase in -1..1. For example, at speed 2 and a 0.02 step,
				// one full cycle takes 50 steps, which is one second.
				alpha -= 2;
			}
			var pulse = Mathf.Clamp01 (Mathf.Abs(alpha));
			switch (type) {
			case Type.alpha:
				foreach (Text text in texts) {
					var tempColor = text.color;
					// Maps the pulse onto the range from tweeningMinValue to 1. With a minimum of
					// 0.4 and a pulse of 0.5, alpha is 0.7.
					tempColor.a = this.tweeningMinValue + pulse * (1f-tweeningMinValue);
					text.color = tempColor;
				}
				break;
			case Type.size:
				// A pulse of 0 gives a scale of 1.25 and a pulse of 1 gives 0.75.
				float tweenValue = 1.25f - pulse * 0.5f;
				for (int i = 0; i < texts.Length; i++) {
					texts [i].rectTransform.sizeDelta = originalSizes [i] * tweenValue;
				}
				break;
			}
		}
	}
}
