/*
 * Static entry points for the fatigue timer that forward to the registered fs_UI; ToCity respawns
 * the player through EventBehaviorCharRespawn.
 */
using UnityEngine;
using FatigueSystem;
using TimelapseSystem.Bahaviors;
using InventorySystem;
using Characters;

namespace FatigueSystem
{
	public class fs_Main
	{
		public static fs_UI UIElement;

		public static void ToCity()
		{
			EventBehaviorCharRespawn.Respawn(false);
		}

		public static void AddTimer(float value)
		{
			if (UIElement != null)
			{
				UIElement.AddTimer(value);
			}
		}

		public static void Restore()
		{
			// Consumes one inventory item with ID 27 to reset the timer; without one, nothing
			// happens.
			if (CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems.ContainsKey(27) && CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems[27].ItemCount > 0)
			{
				InventoryMain.DropItem(27, 1);
				UIElement.RestoreTimer();
			}
		}
	}
}
