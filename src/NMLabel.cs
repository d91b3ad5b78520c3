/*
 * A text node that puts a Unity TextMesh in its own GameObject and exposes its text, colour,
 * alignment and line spacing through properties. Width and height come from the renderer's bounds.
 * FitToWidth and TruncateToWidth wrap text word by word. Each character is measured once, by
 * rendering it alone in the mesh, and its width is cached. SizeToLabel uses the same bounds to fit
 * a sprite behind the text.
 */
using UnityEngine;
using System;
using System.Collections;

public class NMLabel : FGameObjectNode
{
    public static TextAlignment defaultAlignment = TextAlignment.Center;
    public static TextAnchor defaultAnchor = TextAnchor.MiddleCenter;
    /// <summary>
    /// Per-instance cache of measured character widths, keyed by char.
    /// </summary>
    private Hashtable charWidths;
    private TextMesh textMesh;
    private Renderer textMeshRenderer;
    private Font _font;
    private Material _fontMaterial;

    public TextAlignment textAlignment
    {
        get
        {
            return textMesh.alignment;
        }
        set
        {
            textMesh.alignment = value;
        }
    }
    public float lineSpacing
    {
        get
        {
            return textMesh.lineSpacing;
        }
        set
        {
            textMesh.lineSpacing = value;
        }
    }
    public float lineHeight { get { return textMesh.font.lineHeight; } }
    public string text
    {
        get { return textMesh.text; }
        set { textMesh.text = value; }
    }

    public Color color
    {
        get
        {
            return textMesh.color;
        }
        set { textMesh.color = value; }
    }

    public float boundsX { get { return x; } }
    /// <summary>
    /// Shifted up by half a line height, the same shift SizeToLabel applies.
    /// </summary>
    public float boundsY { get { return y + lineHeight * .5f; } }
    public float width { get { return textMeshRenderer.bounds.size.x; } }
    public float height { get { return textMeshRenderer.bounds.size.y -lineHeight*.5f; } }

    public float alpha
    {
        get
        {
            return base.alpha;
        }
        set
        {
            base.alpha = value;
            // Alpha goes both to the node and to the material's colour, keeping the material's
            // RGB.
            Color col = textMeshRenderer.material.color;
            textMeshRenderer.material.color = new Color(col.r, col.g, col.b, value);
        }
    }

    public NMLabel(Font font, string text, int fontSize, int labelWidth = -1, int labelHeight = -1)
    {
        _font = font;
        _fontMaterial = font.material;
        if (charWidths == null) charWidths = new Hashtable();
        SetupTextMesh(text, fontSize, labelWidth, labelHeight);
    }

    public override void HandleAddedToStage()
    {
        if (gameObject != null)
        {
            // Base setup and activation happen only when the GameObject exists.
            base.HandleAddedToStage();
            gameObject.SetActive(true);
        }
    }

    public override void HandleRemovedFromStage()
    {
        if (gameObject != null) gameObject.SetActive(false);
        base.HandleRemovedFromStage();

    }

    private void SetupTextMesh(string text, int fontSize, int labelWidth, int labelHeight)
    {
        GameObject gameObject = new GameObject("NMLabel");
        textMesh = gameObject.AddComponent<TextMesh>();

        textMesh.font = _font;
        textMesh.text = text;
        textMesh.fontSize = fontSize;

        textMesh.alignment = defaultAlignment;
        textMesh.anchor = defaultAnchor;

        textMeshRenderer = textMesh.GetComponent<Renderer>();
        // sharedMaterial assigns the font's material without creating a per-renderer copy.
        textMeshRenderer.sharedMaterial = _fontMaterial;
        textMeshRenderer.receiveShadows = false;
        textMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
 

        Init(gameObject, true, true, true);
    }

    public void Split(float wantedWidth)
    {
        string text = textMesh.text;
        // Inserts one break at the middle character, ignoring word boundaries, e.g. a
        // ten-character text breaks after its fifth character.
        if (width > wantedWidth)
        {
            textMesh.text = text.Insert(text.Length / 2, "\n");
        }
    }

    public void FitToWidth(float wantedWidth, int maxLines = -1)
    {
        string text = textMesh.text;
        // The text is cleared and rebuilt from its newline-separated parts, each wrapped on its
        // own.
        textMesh.text = string.Empty;
        string[] lines = text.Split('\n');
        int currentLine = 0;
        bool eol = false;
        foreach (string line in lines)
        {
            if (eol) textMesh.text += "\n";
            // Each part may add only the lines left after it, e.g. with maxLines 3 the first part
            // may add 2 wrapped lines and the second 1.
            textMesh.text += wrapLine(line, wantedWidth, maxLines == -1 ? -1 : maxLines - currentLine - 1);
            currentLine++;
            // Stops once maxLines parts are written; later parts are dropped.
            if (maxLines != -1 && currentLine >= maxLines) return;
            eol = true;
        }
    }

    public void TruncateToWidth(float wantedWidth)
    {
        // With maxLines 0 the text is cut at the first word that doesn't fit, and no newline is
        // inserted.
        textMesh.text = wrapLine(textMesh.text, wantedWidth, 0);
    }

    private string wrapLine(string s, float w, int maxLines = -1)
    {
        // A zero width or an empty string is returned unchanged.
        if (w == 0f || s.Length <= 0)
            return s;

        char[] chars = s.ToCharArray();
        char c;
        float wordWidth = 0;
        float lineWidth = 0;
        string region = string.Empty;
        string result = string.Empty;
        // Measuring overwrites textMesh.text, so the current text is put back before returning.
        string originalText = textMesh.text;

        int line = 0;
        bool ignoreCharacter = false;
        for (int i = 0; i < chars.Length; i++)
        {
            c = chars[i];
            float cWidth = 0;
            if (charWidths.ContainsKey(c))
            {
                cWidth = (float)charWidths[c];
            }
            else
            {
                // A new character is measured with rotation set to identity, so a rotated label
                // still reports its unrotated width.
                textMesh.text = string.Empty + c;
                Quaternion r = textMeshRenderer.transform.rotation;
                textMeshRenderer.transform.rotation = Quaternion.identity;
                cWidth = textMeshRenderer.bounds.size.x;
                textMeshRenderer.transform.rotation = r;
                charWidths.Add(c, cWidth);
            }
            // At a space or the last character the pending word is committed; region holds the
            // word with its leading space, which turns into a newline when the word doesn't fit.
            // If maxLines is set and no lines are left, the loop stops.
            if (c == ' ' || i == chars.Length - 1)
            {
                if (c != ' ')
                {
                    region += c.ToString();
                    wordWidth += cWidth;
                }
                if (lineWidth + wordWidth < w)
                {
                    lineWidth += wordWidth;
                    result += region;
                }
                else
                {
                    if (maxLines != -1 && line >= maxLines) break;
                    lineWidth = wordWidth;
                    result += region.Replace(" ", "\n");
                    line++;

                }
                region = string.Empty;
                wordWidth = 0;
            }

            //ignore tag region
            if (c == '<') ignoreCharacter = true;
            if (c == '>') ignoreCharacter = false;
            // From a '<' up to the next '>', characters count as zero width so markup tags don't
            // push text onto a new line; the '>' itself keeps its width.
            if (ignoreCharacter)
            {
                cWidth = 0;
            }

            // A single word wider than w is broken here, and the current character starts a new
            // region; with maxLines 0 no newline is added.
            if ((wordWidth + cWidth) >= w)
            {
                lineWidth = wordWidth;
                if (maxLines != 0) result += region + "\n";
                else result += region;
                line++;
                region = c.ToString();
                wordWidth = cWidth;
            }
            else
            {
                region += c.ToString();
                wordWidth += cWidth;
            }
        }
        textMesh.text = originalText;
        return result;
    }

    public void SizeToLabel(FSprite sprite, float padding = 0)
    {
        // Places and sizes the sprite from the label's bounds, spreading the padding around it.
        sprite.x = x - (padding * .5f);
        sprite.y = y + lineHeight * .5f - (padding * .5f);
        sprite.width = width + padding * 2;
        sprite.height = height + padding * .5f;
    }



}
