/*
 * Shows a cost with its currency icon: Display writes the number to VALUE_TEXT, hides both icons,
 * then shows only the one matching the given type.
 */
using UnityEngine;

public class InventoryCostDisplayModule : ModuleContext
{
    public enum CurrencyType
    {
        Loot,
        Gold,
    }

	public InventoryCostDisplayModule()
	{

	}

    public void Display(CurrencyType type, int value)
    {
        GetElement<UILabel>("VALUE_TEXT").text = value.ToString();

        // Clearing both first means a reused module never shows two icons.
        SetElementActive("LOOT_ICON", false);
        SetElementActive("GOLD_ICON", false);
        switch (type)
        {
            case CurrencyType.Gold:
                SetElementActive("GOLD_ICON", true);
                break;
            case CurrencyType.Loot:
                SetElementActive("LOOT_ICON", true);
                break;

            default:
                break;
        }
    }
}
