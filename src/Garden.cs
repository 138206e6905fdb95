/*
 * Grows one crop on a plot. Assigning Type = Pumpkin resets the timers and replaces the model.
 * While the game is in its Game state, FixedUpdate advances the timer and enlarges the model in
 * steps. IsEnd reports when growth has finished, and Reset reapplies the scale for the current
 * timer at once. Only the Pumpkin case of the setter resets the timers or creates a model.
 */
using UnityEngine;

public class Garden : MonoBehaviour 
{
	public enum PlantType
	{
		None,
		Pumpkin,
		Wheat,
	}

	PlantType type;

	public float growthTime = 600;
	public float timer;

	public float deltaScaleTime = 30.0f;
	float deltaScaleTimer;

	public PlantType Type
	{
		get
		{
			return type;
		}
		set
		{
			type = value;
			switch (type)
			{
			case PlantType.Pumpkin:
			
				growthTime = 60;
				timer = 0.0f;

				deltaScaleTime = 5.0f;
				deltaScaleTimer = 0.0f;

				if (plant != null)
				{
					Destroy(plant.gameObject);
				}

				GameObject plantGO = Instantiate(Resources.Load<GameObject>("Farming/Pumpkin"));

				plantGO.name = "Pumpkin";
				plant = plantGO.transform;
				plant.parent = transform;
				plant.localPosition = new Vector3(Random.Range(-0.25f, 0.25f), 
				                                  0.2f, Random.Range(-0.25f, 0.25f));
				plant.localRotation = Quaternion.Euler(0, Random.Range(0.0f, 360.0f), 0);
				// The model starts at 0.01 scale, and FixedUpdate enlarges it as the timer grows.
				plant.localScale = new Vector3(0.01f, 0.01f, 0.01f);
				break;
			}
		}
	}

	bool end;

	public bool IsEnd
	{
		get
		{
			return end;
		}
	}

	public Transform plant;

	// Use this for initialization
	void Start () 
	{
	}
	
	void FixedUpdate () 
	{
		if (Game.Instance.state == Game.GameState.Game)
		{
		if (type == PlantType.None || plant == null)
		{
			return;
		}

		if (timer < growthTime)
		{
			timer += Time.fixedDeltaTime;

			deltaScaleTimer += Time.fixedDeltaTime;
			// The scale changes only every deltaScaleTime seconds, so growth looks stepped. For a
			// pumpkin (60 s growth, 5 s step), the first rescale comes just after 5 s at about
			// 0.08, and at 30 s the scale is about 0.5.
			if (deltaScaleTimer > deltaScaleTime)
			{
				deltaScaleTimer = 0.0f;
				if (type == PlantType.Pumpkin)
				{
					plant.localScale = Vector3.one*timer/growthTime;
				}
			}

			// Clears IsEnd once timer is back below growthTime, for example after Type is assigned
			// again.
			if (end)
			{
				end = false;
			}
		}
		else
		{
			if (!end)
			{
				// The final snap to full size happens once, when the timer first reaches
				// growthTime.
				plant.localScale = Vector3.one;
				end = true;
			}
		}
		}
	}

	public void Reset()
	{
		if (type == PlantType.None || plant == null)
		{
			return;
		}
		
		if (timer < growthTime)
		{
			plant.localScale = Vector3.one*timer/growthTime;
		}
		else
		{
			plant.localScale = Vector3.one;
		}
	}
}
