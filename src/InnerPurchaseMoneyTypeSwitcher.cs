/// <summary>
/// Holds one purchasable offer that can be shown in dollar or jewel mode. ChangeMoneyType picks
/// that mode's artwork and amount label and remembers the choice. AddMoney then sends the matching
/// product id and amount to Platform.Purchase, and Initialize loads the textures that
/// ChangeMoneyType displays.
/// </summary>
public class InnerPurchaseMoneyTypeSwitcher : UnityEngine.MonoBehaviour
{
	public UnityEngine.GUITexture background;
	public UnityEngine.GUITexture foreground;
	public UnityEngine.GUITexture dollarPicture;
	
	public string[] backgroundResourceName;
	public UnityEngine.Texture2D[] backgroundTexture;
	public string[] foregroundResourceName;
	public UnityEngine.Texture2D[] foregroundTexture; 
	
	public UnityEngine.GUIText times;
	
	//Money information
	public float dollarMinusAmount;
	public int jewelAddAmount;
	public int jewelMinusAmount;
	public int coinAddAmount;
	public int skuId;
	
	/// <summary>
	/// Starts as false, so AddMoney requests the coin product until ChangeMoneyType(true) is
	/// called.
	/// </summary>
	bool isDollarType;
	
	public void ChangeMoneyType(bool isDollar)
	{
		if(isDollar)
		{
			background.texture = backgroundTexture[0];
			foreground.texture = foregroundTexture[0];
			// In dollar mode the label shows the jewel amount; for example, a jewelAddAmount of 50
			// gives "x 50".
			times.text = "x " + jewelAddAmount;
		}
		else
		{
			background.texture = backgroundTexture[1];
			foreground.texture = foregroundTexture[1];
			times.text = "x " + coinAddAmount;
		}
		isDollarType = isDollar;
	}
	
	public void AddMoney()
	{
		if(isDollarType)
		{
			Platform.Purchase(skuId, jewelAddAmount);
		}
		else
		{
			// Coin products use an id offset by 6; for example, a skuId of 2 requests product 8.
			Platform.Purchase(skuId + 6, coinAddAmount);
		}
	}
	
	public void Initialize()
	{
		UnityEngine.Texture2D temp = null;
		for(int i=0;i<backgroundResourceName.Length;i++)
		{
			if(GlobalManager.useEffects)
			{
				temp = (UnityEngine.Texture2D)UnityEngine.Resources.Load(backgroundResourceName[i]);
			}
			else
			{
				// Without effects the low variant is loaded, so a name of "bg" becomes "bg_low".
				// backgroundTexture must be at least as long as the name array.
				temp = (UnityEngine.Texture2D)UnityEngine.Resources.Load(backgroundResourceName[i] + "_low");
			}
			backgroundTexture[i] = temp;
			
		}
		
		for(int i=0;i<foregroundResourceName.Length;i++)
		{
			if(GlobalManager.useEffects)
			{
				temp = (UnityEngine.Texture2D)UnityEngine.Resources.Load(foregroundResourceName[i]);
			}
			else
			{
				temp = (UnityEngine.Texture2D)UnityEngine.Resources.Load(foregroundResourceName[i] + "_low");
			}
			foregroundTexture[i] = temp;
		}
		
	}
}
