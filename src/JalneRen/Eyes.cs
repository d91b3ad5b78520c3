/*
 * Draws eyes from an eye sprite and a pupil sprite inside an inner container, and animates them
 * while on stage. LookAt sets a pupil target on an ellipse toward a stage point and holds it
 * briefly. Update eases the pupils toward that target, returns them to centre when the hold
 * expires, and plays a blink by squashing the container vertically. BlinkOn and BlinkOff swap both
 * sprites between solid-coloured and basic shaders.
 */
using UnityEngine;
using System;

namespace JalneRen {
    public class Eyes : FContainer {
        FContainer eyeContainer;
        FSprite eyes;
        FSprite pupils;
        string elementNameEyes;

        /// <summary>
        /// Target the pupils ease toward, in eyeContainer space; zero means centred.
        /// </summary>
        Vector2 _pupilsPosDest;

        float lookTimer = 0;
        float viewRadiusX;
        float viewRadiusY;

        public float lookAngle;

        /// <summary>
        /// Starts at 0, so the first Update begins a blink unless nextBlinkTime was set first.
        /// </summary>
        float _nextBlinkTime;
        float blinkProgress;
        bool blinking;


        public Eyes (string elementNameEyes, string elementNamePupils, string elementNameShines, string elementNameLids, float viewRadiusX, float viewRadiusY) : base () {
            this.elementNameEyes = elementNameEyes;

            AddChild(eyeContainer = new FContainer());
            
            eyes = new FSprite (elementNameEyes);
            eyeContainer.AddChild (eyes);

            pupils = new FSprite (elementNamePupils);
            eyeContainer.AddChild (pupils);

            _pupilsPosDest = pupils.GetPosition();

            this.viewRadiusX = viewRadiusX;
            this.viewRadiusY = viewRadiusY;
        }



        /// <summary>
        /// Update runs only while the eyes are on stage; removal unregisters it.
        /// </summary>
        public override void HandleAddedToStage() {
            ListenForUpdate(this.Update);
            base.HandleAddedToStage();
        }

        public override void HandleRemovedFromStage() {
            RemoveListenForUpdate();
            base.HandleRemovedFromStage();
        }

        public void LookAt(float lookX, float lookY) {
            Vector2 localTarget = StageToLocal(new Vector2(lookX, lookY));

            float angle = RXUtils.GetAngle(localTarget);
            lookAngle = angle;
            
            angle = -NMMath.DegreesToRadians(angle);

            // The target lies on an ellipse with radii viewRadiusX and viewRadiusY; an angle of 0
            // gives (viewRadiusX, 0).
            _pupilsPosDest.x = Mathf.Cos(angle) * viewRadiusX;
            _pupilsPosDest.y = Mathf.Sin(angle) * viewRadiusY;

            // Each LookAt call renews the 0.2 s hold; after it expires Update recentres the
            // target.
            lookTimer = .2f;
        }

        public float nextBlinkTime {
            set {
                _nextBlinkTime = value;
            }
        }

        public void Reset() {
            pupils.x = 0;
            pupils.y = 0;
            _pupilsPosDest = Vector2.zero;

            BlinkOff();
        }

        public void BlinkOn() {
            eyes.shader = FShader.SolidColored;
            pupils.shader = FShader.SolidColored;
        }

        public void BlinkOff() {
            eyes.shader = FShader.Basic;
            pupils.shader = FShader.Basic;
        }

        public void Update() {
            if (blinking) {
                // Progress rises 6 per second, so a blink lasts about 1/6 s; scaleY is forced back
                // to exactly 1 at the end.
                blinkProgress += Core.time*6;
                eyeContainer.scaleY = 1 - NMMath.C_curve (NMMath.EaseOutSine(blinkProgress));

                if (blinkProgress >= 1) {
                    eyeContainer.scaleY = 1;
                    blinking = false;
                    _nextBlinkTime = NMRandom.Range (1.5f, 4);
                }
            } else {
                _nextBlinkTime -= Core.time;
                if (_nextBlinkTime <= 0) {
                    blinkProgress = 0;
                    blinking = true;
                }
            }
            
            if (lookTimer > 0) {
                lookTimer -= Core.time;
                
                if (lookTimer <= 0) {
                    _pupilsPosDest = Vector2.zero;
                }
            }

            // Skips easing once the pupils sit exactly on the target.
            if (pupils.x != _pupilsPosDest.x || pupils.y != _pupilsPosDest.y) {
                pupils.x = NMMath.Merge (pupils.x, _pupilsPosDest.x, 25*Core.time);
                pupils.y = NMMath.Merge (pupils.y, _pupilsPosDest.y, 25*Core.time);
            }
        }
    }
}
