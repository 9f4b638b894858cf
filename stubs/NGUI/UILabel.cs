// Stands in for NGUI 2.x UILabel: a text widget; keeps its text and colour.
public class UILabel : UIWidget
{
	public string text = "";
}
