/*
 * Static helpers: checking whether a font can draw any character of a string, logging a node tree
 * to the console with dashes marking depth, and formatting an int with thousands grouping.
 */
using UnityEngine;

public class NMUtils  {

	public NMUtils()
	{
	}

	public static bool HasPrintableCharacters(FFont font, string text){
		// A null font gives false, and so does empty text, since the loop never runs.
		if(font == null){
			return false;
		}

		char[] chars = text.ToCharArray();
		for (int i = 0, l = chars.Length; i < l; i++) {
			char c = chars[i];
			// Returns on the first character the font has a glyph for.
			if(font.GetElementForChar(c) != null ){
				return true;
			}
		}	

		return false;
	}


    public static void LogNode(FNode node, int depth = 1){
        // An exact type match, so subclasses of FSprite or FLabel get the generic line.
        if (node.GetType() == typeof(FSprite))
        {
            FSprite sprite = (node as FSprite);
            Debug.Log(string.Empty + '-'.Repeat(depth) + sprite + ", (" + sprite.x + ", " + sprite.y + "), " + sprite.element.name);
        }else if(node.GetType() == typeof(FLabel)){
            FLabel label = (node as FLabel);
            Debug.Log(string.Empty + '-'.Repeat(depth) + label + ", (" + label.x + ", " + label.y + "), " + label.text);
        }else{
            Debug.Log(string.Empty + '-'.Repeat(depth) + node);
        }
       
    }

    public static void LogContainer(FContainer container, int depth = 1)
    {
        LogNode(container, depth);
        for (int i = 0; i < container.GetChildCount(); i++)
        {
            FNode c = container.GetChildAt(i);
            if (c is FContainer)
            {
                // Nested containers recurse one level deeper, adding one dash each.
                LogContainer(c as FContainer, depth + 1);
            }
            else
            {
                LogNode(c, depth + 1);
            }

        }
    }

    public static string GetFormattedValue(int distance)
    {
        // E.g. 1234567 gives "1,234,567" in a culture that groups with commas.
        return distance.ToString("#,##0");
    }
}
