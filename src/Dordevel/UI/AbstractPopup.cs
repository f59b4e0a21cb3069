/*
 * Screen base that reports itself as a popup, not a panel.
 */
using UnityEngine;

namespace Dordevel.UI
{
	public class AbstractPopup: AbstractScreen
	{
		public override bool IsPopup() { return true; }
		public override bool IsPanel() { return false; }
	}
}
