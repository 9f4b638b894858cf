/// <summary>
/// Fills one inventory category entry: new marker, localisation ID, icon and count. Each setter
/// except SetNew does nothing when its element is missing, and the icon is chosen by the texture's
/// name.
/// </summary>
public class InventoryCategoryModule : ModuleContext
{
    public void SetNew(bool isNew)
    {
        SetElementActive("new", isNew);
    }

	public void SetCategoryName(string nameID)
	{
		LocaliseLabel label = GetLocaliseLabel("label_category");
		if (label != null)
		{
			label.locID = nameID;
		}
	}

    public void SetCategoryIcon(UnityEngine.Texture icon)
    {
        UISprite sprite = GetElement<UISprite>("img_category");
        if (sprite != null)
        {
			sprite.spriteName = icon.name;
        }
    }

    public void SetCategoryQuantity(int quantity)
    {
        UILabel label = GetElement<UILabel>("label_quantity");
        if (label != null)
        {
            label.text = quantity.ToString();
        }
    }
}
