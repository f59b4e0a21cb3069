/*
 * Screen base that reports itself as a panel, not a popup.
 */
using UnityEngine;

namespace Dordevel.UI
{
	public class AbstractPanel: AbstractScreen
	{
		public override bool IsPopup() { return false; }
		public override bool IsPanel() { return true; }
	}
}
