/*
 * Keeps the menu tabs; when one is pressed, every other tab gets TabClosed and the coin and heart
 * bars are lifted above the newly fronted page.
 */
using System.Collections.Generic;

namespace JalneRen
{						
	public class TabManager
	{
		List<Tab> _tabs = new List<Tab>();

		public TabManager()
		{
		}

		public void AddTab(Tab newTab)
		{
			_tabs.Add(newTab);
			newTab.TabPressed += (tab) =>
			{
				foreach (Tab currentTab in _tabs)
				{
					if (currentTab != newTab)
					{
						currentTab.TabClosed();
					}
				}

				CoinBar.instance.MoveToFront();
				HeartBar.instance.MoveToFront();
			};
		}

		public void UpdateContents()
		{
			foreach (Tab currentTab in _tabs)
			{
				currentTab.UpdateContents();
			}
		}

		public void SwitchToTab(Tab newTab)
		{
			// Goes through the same path as a tap, so a disabled tab is not opened.
			newTab.TabButtonPressed(null);
		}
	}
}
