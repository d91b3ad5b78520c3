/*
 * Builds a sprite that shows only part of a named atlas element, with the part given as fractions
 * of the element's source size. A clone of the element gets a new source rect, UV rect, corner UVs
 * and sizes, and the sprite is then set up as one quad from that clone. The rectangle math runs in
 * texture pixels, allowing for trimmed borders, and is converted back to points and normalised UVs
 * at the end.
 */
using UnityEngine;

public class FSubSprite : FSprite {

	public FSubSprite(string elementName, Rect subRec) {

		// Cloning leaves the shared atlas element untouched, since the fields below are
		// overwritten.
		FAtlasElement element = Futile.atlasManager.GetElementWithName(elementName).Clone();

		// Output size in points, e.g. a 100x50 source with subRec width 0.5 and height 1 gives
		// 50x50.
		Vector2 size = new Vector2(element.sourceSize.x * subRec.width, element.sourceSize.y * subRec.height);
		
		Vector2 textureSize = element.atlas.textureSize;
		Rect trimmedUVRect = new Rect(element.uvRect.x * textureSize.x, element.uvRect.y * textureSize.y, element.uvRect.width * textureSize.x, element.uvRect.height * textureSize.y);
		// Steps back from the trimmed pixel region by the trim offset, to where the full untrimmed
		// source would sit in the texture.
		Rect untrimmedRect = new Rect(trimmedUVRect.x - (element.sourceRect.x * Futile.resourceScale), trimmedUVRect.y - (element.sourceRect.y * Futile.resourceScale), (element.sourceSize.x) * Futile.resourceScale, (element.sourceSize.y) * Futile.resourceScale);

		Rect subRect = new Rect(untrimmedRect.x + untrimmedRect.width * subRec.x, untrimmedRect.y + untrimmedRect.height * subRec.y, untrimmedRect.width * subRec.width, untrimmedRect.height * subRec.height);
		Rect fullClampedTrimmed = new Rect(untrimmedRect.x + element.sourceRect.x * Futile.resourceScale, untrimmedRect.y + element.sourceRect.y * Futile.resourceScale, element.sourceRect.width * Futile.resourceScale, element.sourceRect.height * Futile.resourceScale);

		// These four checks intersect the trimmed pixels with the selected region, so only texture
		// pixels inside the sub-rectangle remain.
		if(fullClampedTrimmed.xMin < subRect.xMin) fullClampedTrimmed.xMin = subRect.xMin;
		if(fullClampedTrimmed.yMin < subRect.yMin) fullClampedTrimmed.yMin = subRect.yMin;
		if(fullClampedTrimmed.xMax > subRect.xMax) fullClampedTrimmed.xMax = subRect.xMax;
		if(fullClampedTrimmed.yMax > subRect.yMax) fullClampedTrimmed.yMax = subRect.yMax;

		// New trim offset, relative to the sub-rectangle, and size, both converted back to points.
		element.sourceRect = new Rect((fullClampedTrimmed.x - subRect.x) * Futile.resourceScaleInverse, (fullClampedTrimmed.y - subRect.y) * Futile.resourceScaleInverse, fullClampedTrimmed.width * Futile.resourceScaleInverse, fullClampedTrimmed.height * Futile.resourceScaleInverse);

		element.uvRect = new Rect(fullClampedTrimmed.x/textureSize.x, fullClampedTrimmed.y/textureSize.y, fullClampedTrimmed.width/textureSize.x, fullClampedTrimmed.height/textureSize.y);
		
		// Corner UVs are stored apart from uvRect, so they must be set again or rendering would
		// keep sampling the whole element.
		element.uvTopLeft.Set(element.uvRect.xMin, element.uvRect.yMax);
		element.uvTopRight.Set(element.uvRect.xMax, element.uvRect.yMax);
		element.uvBottomRight.Set(element.uvRect.xMax, element.uvRect.yMin);
		element.uvBottomLeft.Set(element.uvRect.xMin, element.uvRect.yMin);

		element.sourceSize = size;
		element.sourcePixelSize.Set(element.sourcePixelSize.x * subRec.width, element.sourcePixelSize.y * subRec.height);

        // Allocated before Init so UpdateLocalVertices has four corners to fill.
        _localVertices = new Vector2[4];
        Init(FFacetType.Quad, element, 1);
        _isAlphaDirty = true;
        UpdateLocalVertices();
    }
}
