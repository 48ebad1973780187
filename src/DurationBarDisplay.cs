/*
 * Switches a bar between two stored durations: SetWeapon fills slots 0 and 1, and Change picks one
 * and swaps the bar texture.
 */
using UnityEngine;

public class DurationBarDisplay : BarDisplay 
{
	public DurationBarTypeSwitcher typeSwitcher;

	public void Change(int changeMode)
	{
		curHealth = health[changeMode];
		typeSwitcher.ChangeType(changeMode);
	}
	
	public void SetWeapon(Health duration0, Health duration1)
	{
		health[0] = duration0;
		health[1] = duration1;
	}
}
