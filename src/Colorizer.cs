/*
 * Applies one colour to every active UISprite under this object and then refreshes every active
 * UIPanel below it. It runs on Awake and on OnValidate, and ExecuteInEditMode is set, so inspector
 * edits show up in the editor.
 */
using UnityEngine;

[AddComponentMenu("Studio/NGUI Helper/Colorizer")]
[ExecuteInEditMode]
public class Colorizer : MonoBehaviour 
{
	public Color	color				= new Color(1f,1f,1f,1f);
	
	void Awake ()
	{
		Colorize ();
	}
	
	void OnValidate ()
	{
		Colorize ();
	}	
	
	void Colorize ()
	{
		UISprite[]	sprites	= gameObject.GetComponentsInChildren<UISprite>(false);		
		for ( int i=sprites.Length-1;i>-1;i-- )
		{
			sprites[i].color = color;
		}
		
		UIPanel[]	panels	= gameObject.GetComponentsInChildren<UIPanel>(false);		
		for ( int i=panels.Length-1;i>-1;i-- )
		{
			panels[i].Refresh();
		}
	}
}
