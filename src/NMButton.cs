/*
 * A button that can carry a label and an optional badge, laid out in a horizontal spacer. When
 * that content plus padding is wider than the base sprite, a sliced sprite takes over as the
 * background. AddSliceSprite and UpdateWidth hide the base sprite, size it to match the slice and
 * take the hit area from the slice. While the button is on stage, HandleUpdateScale runs every
 * update: it eases the scale toward 0.9 while the button is touched and back to 1 otherwise, and
 * plays a sound once per press.
 */
using UnityEngine;
using JalneRen;

public class NMButton : FButton
{
    public FSpacer content;
    /// <summary>
    /// Seconds the button has been held, reset to 0 on release.
    /// </summary>
    public float downTime;
    public bool scaleOnPress = true;
    /// <summary>
    /// Padding added on each side of the content when the sliced background is sized.
    /// </summary>
    public float innerPaddingWhenScaled = 10f;

    public NMLabel label;
    public FSprite badge;

    private FSliceSprite _sliceSprite;
    /// <summary>
    /// Limits the press sound to one play per touch.
    /// </summary>
    private bool _soundPlayed = false;
    public bool makeSound = true;

    public NMButton(string elementName) : base(elementName)
    {
        
    }

    public static NMButton Create(string elementName)
    {
        return new NMButton(elementName);
    }

    public static NMButton CreateWithLabel(string elementName, Font font, int fontSize, Color textColor, string text, Vector2 labelOffset, bool destroyLabelOnRemove = true, float innerPadding = 10f)
    {
        NMButton result = Create(elementName);
        result.innerPaddingWhenScaled = innerPadding;

        FSpacer spacer = new FSpacer(FSpacerType.Horizontal);

        result.label = new NMLabel(font, text, fontSize);
        result.label.shouldDestroyOnRemoveFromStage = destroyLabelOnRemove;
        result.label.color = textColor;
        spacer.AddChild(result.label);

        // Lays the label out before the offsets below, so the offsets are relative to its laid-out
        // position.
        spacer.UpdatePositions();

        result.label.x += labelOffset.x;
        result.label.y += labelOffset.y;

        result.AddChild(spacer);
    
        result.content = spacer;

        // E.g. content 190 wide with padding 10 needs 210, which on a 200-wide sprite switches to
        // a sliced background.
        if (spacer.width + result.innerPaddingWhenScaled * 2f > result.sprite.width)
        {
            result.AddSliceSprite();
        }


        return result;
    }

    public static NMButton CreateWithLabelAndBadge(string elementName, Font font, int fontSize, Color textColor, string text, string badgeElementName, Vector2 labelOffset, Vector2 badgeOffset, float spacing)
    {

        NMButton result = Create(elementName);

        FSpacer spacer = new FSpacer(FSpacerType.Horizontal);
        spacer.spacing = spacing;

        // The badge is added to the spacer before the label.
        result.badge = new FSprite(badgeElementName);         
        spacer.AddChild(result.badge);

        result.label = new NMLabel(font, text, fontSize);
        result.label.color = textColor;
        spacer.AddChild(result.label);

        spacer.UpdatePositions();

        result.label.x += labelOffset.x;
        result.label.y += labelOffset.y;

        result.badge.x += badgeOffset.x;
        result.badge.y += badgeOffset.y;

        result.AddChild(spacer);
   
        result.content = spacer;

        // Uses the default padding of 10, since this factory takes no padding argument.
        if (spacer.width + result.innerPaddingWhenScaled * 2f > result.sprite.width)
        {
            result.AddSliceSprite();
        }


        return result;
    }

    public FSprite AddBadge(string badgeElementName)
    {
        // Builds a new spacer holding only the badge and makes it the content.
        content = new FSpacer(FSpacerType.Horizontal);
        badge = new FSprite(badgeElementName);
        content.AddChild(badge);
        content.UpdatePositions();
        AddChild(content);
        return badge;
    }

    public override void HandleAddedToStage()
    {
        base.HandleAddedToStage();
        // Registered here and removed in HandleRemovedFromStage, so the scale animation runs only
        // while on stage.
        ListenForUpdate(HandleUpdateScale);
    }

    public override void HandleRemovedFromStage()
    {
        RemoveListenForUpdate();
        base.HandleRemovedFromStage();
    }

    public override void SetColors(Color upColor, Color downColor)
    {
        // The base call stores the colours, which are then applied to the base or sliced sprite to
        // match the current touch state.
        base.SetColors(upColor, downColor);

        if(_sprite != null)
        {
            if (_isTouchDown)
            {
                _sprite.color = _downColor;
            }
            else
            {
                _sprite.color = _upColor;
            }
        }

        if (_sliceSprite != null)
        {
            if (_isTouchDown)
            {
                _sliceSprite.color = _downColor;
            }
            else
            {
                _sliceSprite.color = _upColor;
            }
        }
       
    }

    public void SetTextColor(Color textColor)
    {
        if(label != null) label.color = textColor;
        if(badge != null) badge.color = textColor;
    }

    public void AddSliceSprite(){
        // Width is the content width plus padding on both sides; the height stays the base
        // sprite's.
        _sliceSprite = new FSliceSprite(_sprite.element, content.width + innerPaddingWhenScaled * 2f, _sprite.height,0,20,20,20);
        AddChild(_sliceSprite);
        // The slice goes to the back first and the base sprite then goes behind it, so the content
        // stays on top.
        _sliceSprite.MoveToBack();
        _sprite.MoveToBack();

        // The base sprite is hidden but sized to the slice, and hitRect comes from the slice so
        // touches cover the widened area.
        _sprite.alpha =0;

        _sprite.width = _sliceSprite.width;
        _sprite.height = _sliceSprite.height;

        hitRect = _sliceSprite.textureRect;
    }

    public void UpdateWidth(float newWidth){
        // After a rebuild _sprite.width equals the slice width, so this only grows: with padding
        // 10 and a 210-wide slice, a newWidth of 185 needs 205 and changes nothing.
        if (newWidth + innerPaddingWhenScaled * 2f > _sprite.width)
        {
            if(_sliceSprite!=null){
                _sliceSprite.RemoveFromContainer();
                _sliceSprite = null;
            }
            // The previous slice is removed first, so only one is attached.
            _sliceSprite = new FSliceSprite(_sprite.element, newWidth + innerPaddingWhenScaled * 2f, _sprite.height,0,20,20,20);
            AddChild(_sliceSprite);
            _sliceSprite.MoveToBack();
            _sprite.MoveToBack();

            _sprite.alpha =0;

            _sprite.width = _sliceSprite.width;
            _sprite.height = _sliceSprite.height;

            hitRect = _sliceSprite.textureRect;
        }
    }

    protected virtual void HandleUpdateScale()
    {
        if (!scaleOnPress) return;
        if (_isTouchDown)
        {
            downTime += Time.deltaTime;
            if (_sliceSprite != null)
            {
                // Eases toward 0.9 with NMMath.Merge at a rate of 5 times the fixed time step.
                _sliceSprite.scale = NMMath.Merge(_sliceSprite.scale, 0.9f, 5f * Time.fixedDeltaTime);
            }
            else
            {
                _sprite.scale = NMMath.Merge(_sprite.scale, 0.9f, 5f * Time.fixedDeltaTime);
            }

            if (label != null)
            {
                // Label and content copy the background's scale so they shrink together.
                label.scale = _sliceSprite != null ? _sliceSprite.scale : _sprite.scale;
            }
            if (content != null)
            {
                content.scale = _sliceSprite != null ? _sliceSprite.scale : _sprite.scale;
            }
            if (makeSound && !_soundPlayed)
            {
                JalneRen.SoundPlayer.instance.PlaySound("Button");
                _soundPlayed = true;
            }
        }
        else
        {
            // On release the hold time resets, the scale eases back to 1, and the sound flag
            // clears so the next press plays again.
            downTime = 0;
            if (_sliceSprite != null)
            {
                _sliceSprite.scale = NMMath.Merge(_sliceSprite.scale, 1f, 5f * Time.fixedDeltaTime);
            }
            else
            {
                _sprite.scale = NMMath.Merge(_sprite.scale, 1f, 5f * Time.fixedDeltaTime);
            }

            if (label != null) label.scale = _sliceSprite != null ? _sliceSprite.scale : _sprite.scale;
            if (content != null) content.scale = _sliceSprite != null ? _sliceSprite.scale : _sprite.scale;
            
            _soundPlayed = false;

        }


    }

}
