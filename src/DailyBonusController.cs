using UnityEngine;

/// <summary>
/// Daily bonus controller.
/// </summary>
public class DailyBonusController : MonoBehaviour 
{
	/// <summary>
	/// Title of this date.
	/// </summary>
	public GUIText title;
	
	/// <summary>
	/// How many money\jewels to earn in this date.
	/// </summary>
	public GUIText bonusText;
	
	/// <summary>
	/// The background GUI texture.
	/// </summary>
	public GUITexture background;
	
	/// <summary>
	/// The foreground GUI texture.
	/// </summary>
	public GUITexture foreground;
	
	/// <summary>
	/// The check show when daily bonus is earned.
	/// </summary>
	public GUITexture check;

	public GUITexture next;
	
	/// <summary>
	/// Dark material which title and bonus text use.
	/// </summary>
	public Material darkCustomFontMaterial;
	
	/// <summary>
	/// Is this date award jewels.
	/// </summary>
	public bool bonusIsJewel;
	
	/// <summary>
	/// How many money\jewels to award.
	/// </summary>
	public int bonusAmount;
	
	/// <summary>
	/// Set this date's to darker color (Use this if the daily bonus is not earned yet).
	/// </summary>
	public void SetDark()
	{
		title.material = darkCustomFontMaterial;
		bonusText.material = darkCustomFontMaterial;
		
		background.color = Color.gray / 2;
		foreground.color = Color.gray / 2;
		if(next)
		{
			next.color = Color.gray / 2;
		}
		
		check.enabled = false;
	}
	
	private void SetLight()
	{
		title.material = null;
		bonusText.material = null;
		
		background.color = Color.gray;
		foreground.color = Color.gray;
		
		check.enabled = true;
	}
	
	/// <summary>
	/// Adds the daily bonus.
	/// </summary>
	public void AddDailyBonus()
	{
		GlobalManager.AddDailyBonus(bonusAmount, bonusIsJewel);
	}
}
