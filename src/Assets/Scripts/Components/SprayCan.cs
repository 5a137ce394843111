/*
 * A Colorable subclass whose only member is an empty Start method.
 */
using Assets.Scripts.Enums;

namespace Assets.Scripts.Components
{
	public class SprayCan : Colorable
	{
		private void Start()
		{
		}
	}
}
