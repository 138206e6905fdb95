using UnityEngine;

namespace Survival
{
	/// <summary>
	/// Marks a placement preview; Building tints these renderers green where the piece may go and
	/// red where it may not.
	/// </summary>
	public class TempBuildingItem : MonoBehaviour
	{
		public Renderer[] renderers;
	}
}
