/*
 * Describes one purchase option: AddMoney passes skuId and jewelAddAmount to Platform.Purchase,
 * and Initialize loads the option's background and foreground textures from Resources.
 */
using System;
using UnityEngine;

public class SaveMeInnerPurchaseMoneySwitcher : MonoBehaviour
{
    public GUITexture background;

    public GUITexture foreground;

    public GUITexture dollarPicture;

    public String backgroundResourceName;

    public String foregroundResourceName;

    public float dollarMinusAmount;

    public int jewelAddAmount;

    public int skuId;

    public void AddMoney()
    {
        Platform.Purchase(skuId, jewelAddAmount);
    }

    public void Initialize()
    {
        Texture2D texture = null;
        // When GlobalManager.useEffects is false, a "_low" suffix is added to the resource name,
        // so "x" loads "x_low"; a missing resource leaves a null texture.
        if (GlobalManager.useEffects)
        {
            texture = (Texture2D)Resources.Load(this.backgroundResourceName);
        }
        else
        {
            texture = (Texture2D)Resources.Load(this.backgroundResourceName + "_low");
        }
        this.background.texture = texture;
        if (GlobalManager.useEffects)
        {
            texture = (Texture2D)Resources.Load(this.foregroundResourceName);
        }
        else
        {
            texture = (Texture2D)Resources.Load(this.foregroundResourceName + "_low");
        }
        this.foreground.texture = texture;
    }
}
