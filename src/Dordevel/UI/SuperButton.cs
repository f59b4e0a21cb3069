/*
 * Panel whose Show does nothing beyond the base screen's Show.
 */
using UnityEngine;

namespace Dordevel.UI
{
	public class SuperButton: AbstractPanel
	{
		public override void Show(object[] args = null)
		{
			base.Show(args);
		}
	}
}
