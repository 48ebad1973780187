/*
 * Shows one shop item either as a lock price (currency icon and amount) or as a level bar with
 * "Lvl N" text; SetLock and SetLevel each hide the other view's elements.
 */
using UnityEngine;

public class ShopItemLevelController : MonoBehaviour
{
	private const string LEVEL_PREFIX = "Lvl ";
	public GUITexture moneyTypeTexture;
	public GUIText money;
	public GUITexture levelBackground;
	public GUITexture[] levelTexture;
	public GUIText levelText;
	
	public Texture2D[] moneyType;
	
	public void SetLock(int type, int amount)
	{
		moneyTypeTexture.texture = moneyType[type];
		moneyTypeTexture.enabled = true;
		money.text = amount.ToString();
		money.enabled = true;
		levelBackground.enabled = false;
		for(int i = 0; i < levelTexture.Length; i++)
		{
			levelTexture[i].enabled = false;
		}
		levelText.enabled = false;
	}
	
	/// <summary>
	/// Negative levels are ignored; level 0 lights levelTexture[0] and reads "Lvl 1", level 5
	/// lights entries 0 to 5.
	/// </summary>
	public void SetLevel(int level)
	{
		if(level < 0)
		{
			return;
		}
		moneyTypeTexture.enabled = false;
		money.enabled = false;
		levelBackground.enabled = true;
		for(int i = 0; i < levelTexture.Length; i++)
		{
			if(i <= level)
			{
				levelTexture[i].enabled = true;
			}
			else
			{
				levelTexture[i].enabled = false;
			}
		}
		levelText.text = LEVEL_PREFIX + (level + 1).ToString();
		levelText.enabled = true;
	}

    public void SetFontColor()
    {
        money.material = UIController.GetInstance().redFontMat;
    }

    public void ResetFontColor()
    {
        money.material = null;
    }
}
