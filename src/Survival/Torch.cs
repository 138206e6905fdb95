/*
 * Drives a torch's light and flame from its ITEM_TORCH burn time. In the Game state the time
 * counts down while any remains. Once it runs out, or when no item is set, the light fades and the
 * flame thins until both are off. ResetTorch restarts at full brightness, and Extinguish zeroes
 * the time.
 */
using UnityEngine;

namespace Survival
{
	public class Torch : MonoBehaviour 
	{
		public float maxLightIntensity = 2.0f;

		ITEM_TORCH torchItem;
		public Light light;
		float lightIntensity;
		float lightIntensitySpeed;
		public ParticleSystem flame;
		public float flameRate;
		bool off;

		// Use this for initialization
		void Start () 
		{
		}
		
		void FixedUpdate () 
		{
			if (Game.Instance.state == Game.GameState.Game)
			{
			if (torchItem != null && torchItem.time > 0.0f)
			{
				torchItem.time -= Time.fixedDeltaTime;
			}
			else if (!off)
			{
				lightIntensity = Mathf.SmoothDamp(lightIntensity, 0.0f, ref lightIntensitySpeed, 0.5f);
				// Flame emission follows the light's fraction of full, so intensity 1 of 2 gives
				// half of flameRate. Below 0.2 both drop to zero.
				float fraction = lightIntensity/maxLightIntensity;
				if (lightIntensity < 0.2f)
				{
					lightIntensity = 0.0f;
					fraction = 0;
					off = true;
				}
				light.intensity = lightIntensity;
				flame.emissionRate = fraction*flameRate;
			}
			}
		}

		public void ResetTorch(ITEM_TORCH _torch)
		{
			torchItem = _torch;
			if (_torch == null)
			{
				light.intensity = 0.0f;
				flame.emissionRate = 0.0f;
				lightIntensitySpeed = 0.0f;
				off = true;
			}
			else
			{
				light.intensity = lightIntensity = maxLightIntensity;
				flame.emissionRate = flameRate;
				lightIntensitySpeed = 0.0f;
				off = false;
			}
		}

		public void Extinguish()
		{
			if (torchItem != null)
			{
				if(torchItem.time > 0.0f)
				{
					torchItem.time = 0.0f;
				}
			}
		}

		public float TimeValue()
		{
			if (torchItem == null)
			{
				return 0.0f;
			}

			// For example, 30 of 60 seconds left gives 0.5, and Clamp01 keeps the result within
			// 0–1.
			return Mathf.Clamp01(torchItem.time/torchItem.maxTime);
		}
	}
}
