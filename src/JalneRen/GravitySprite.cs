/*
 * Moves a sprite along a ballistic path. Move sets horizontal, vertical and rotation speeds plus
 * an optional delay. Update runs each frame once the sprite is on stage and applies gravity and
 * velocity. The sprite removes itself after falling its own height below the screen's bottom edge.
 */
using UnityEngine;

namespace JalneRen
{
    public class GravitySprite : FSprite
    {
        private float _xSpeed;
        private float _ySpeed;
        private float _rotationSpeed;
        private bool _moving;
        private float _moveDelay;

        public float gravity = 500f;

        public float ySpeed
        {
            get { return _ySpeed; }
        }

        public GravitySprite(string elementName) : base(elementName)
        {

        }

        public void Move(float xSpeed, float ySpeed, float rotationSpeed, float delay = 0f)
        {
            _moving = true;
            _xSpeed = xSpeed;
            _ySpeed = ySpeed;
            _rotationSpeed = rotationSpeed;
            _moveDelay = delay;
        }

        public override void HandleAddedToStage()
        {
            ListenForUpdate(Update);
            base.HandleAddedToStage();
        }

        public virtual void Update()
        {
            float delta = Core.time;
            if (_moving)
            {
                // During the delay the sprite stays still, and so it does on the frame that uses
                // up the delay.
                if(_moveDelay>0f){
                    _moveDelay -= delta;
                }else {
                    // With the default gravity of 500, an upward speed of 1000 falls to zero after
                    // 2 units of delta.
                    _ySpeed -= gravity * delta;
                    x += _xSpeed * delta;
                    y += _ySpeed * delta;
                    rotation += _rotationSpeed * delta;
                }
                // Also checked while the delay is running.
                if(y<(-Futile.screen.halfHeight) - height)
                {
                    RemoveFromContainer();
                }
            }
        }
    }
}
