/*
 * Pulses the alpha or the size of a set of UI Images while Enabled is true. The phase and wave
 * work the same way as in UITextTween. In alpha mode, the alpha runs the full range from 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITween : MonoBehaviour {

	public enum Type{
		alpha,
		size
	}

	public Type type;

	public Image[] sprites;

	/// <summary>
	/// Recorded in Start for size mode only, so the size pulse and the reset on disable use the
	/// starting sizes.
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
						// Puts the phase back at 1 and makes the images fully opaque again when
						// disabled.
						this.alpha = 1;
						foreach (Image sprite in sprites) {
							var tempColor = sprite.color;
							tempColor.a = 1;
							sprite.color = tempColor;
						}
					}
					break;
				case Type.size:
					if (!value && originalSizes != null) {
						for (int i = 0; i < sprites.Length; i++) {
							sprites [i].rectTransform.sizeDelta = originalSizes [i];
						}
					}
					break;
				}
				// Changes only when the value differs, so assigning the same value twice is
				// ignored.
				this._enabled = value;
			}
		}
	}

	// Use this for initialization
	void Start () {
		if (type == Type.size) {
			originalSizes = new Vector2[sprites.Length];
			for (int i = 0; i < sprites.Length; i++) {
				originalSizes[i] = sprites [i].rectTransform.sizeDelta;
			}
		}
	}

	private float alpha;

	public float speed;

	void FixedUpdate () {
		if (this._enabled) {
			alpha += Time.fixedDeltaTime * this.speed;
			if (alpha > 1) {
				// The phase moves from 1 to -1, and its absolute value falls to 0 and rises back
				// to 1.
				alpha -= 2;
			}
			var pulse = Mathf.Clamp01 (Mathf.Abs(alpha));
			switch (type) {
			case Type.alpha:
				foreach (Image sprite in sprites) {
					var tempColor = sprite.color;
					// The pulse is used directly, so the images fade fully out at phase 0.
					tempColor.a = pulse;
					sprite.color = tempColor;
				}
				break;
			case Type.size:
				// The images scale from 1.25 times their size at pulse 0 down to 0.75 times at
				// pulse 1.
				float tweenValue = 1.25f - pulse * 0.5f;
				for (int i = 0; i < sprites.Length; i++) {
					sprites [i].rectTransform.sizeDelta = originalSizes [i] * tweenValue;
				}
				break;
			}
		}
	}
}
