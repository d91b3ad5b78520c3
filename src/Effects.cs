/*
 * Holds static helpers in two groups. One group builds or fits UI text, buttons, sprites and
 * spacers, taking colours from JalneRen.ThemeManager. The other group loads a fixed preset into a
 * ParticleEmitter that the caller supplies. Each preset returns at once on a null emitter.
 * Otherwise it overwrites a set of fields, derives emissionRate as the larger of maxParticles
 * divided by particleLifespan and maxParticles divided by duration, and then zeroes emitCounter,
 * elapsedTime and particleCount. If one emitter is passed to several presets, any field a preset
 * does not write keeps the value the previous preset left. The class holds no state of its own.
 */
using UnityEngine;
using System;


/// <summary>
/// This class provides a number of helper methods designed to simplify creation of commonly used effects.
/// </summary>
public class Effects {

  /// <summary>
  /// Create a header with the proper style, centered vertically.
  /// </summary>
  public static FLabel CreateHeader(string text){
    // Uses the "Font_Big" font with anchorY 0.5. The theme's headerColor is read once, when this
    // call runs.
    return new FLabel("Font_Big", text){anchorY=0.5f, color=JalneRen.ThemeManager.instance.headerColor};
  }

  /// <summary>
  /// Create a big button with the proper style.
  /// </summary>
  public static FButtonScale CreateBigButton(string element, string text, string badgeElementName = null){
    FButtonScale button = new FButtonScale(element, 10);
    // When text is null, no label method runs and button.label is never touched here, so
    // badgeElementName is ignored and the button is returned without text.
    if(text != null){
      // Both branches use the "Font" font and the current theme's buttonTextColor. A non-null
      // badge name only switches the call to AddLabelAndBadge.
      if(badgeElementName == null){
        button.AddLabel("Font", text, JalneRen.ThemeManager.instance.buttonTextColor);
      } else {
        button.AddLabelAndBadge("Font", text, badgeElementName, JalneRen.ThemeManager.instance.buttonTextColor);
      }
      // Set after whichever label method ran, so the plain and badged variants both get anchorY
      // 0.55, not the 0.5 that CreateHeader uses.
      button.label.anchorY = 0.55f;
    }
    return button;
  }

  /// <summary>
  /// Scale down the label, if necessary to fit it to the given width.
  /// </summary>
  public static void ScaleToFitWidth(FLabel label, float maxWidth){
    // Only ever shrinks. When textRect.width is at or under maxWidth, scale is left as it was,
    // including any reduction from an earlier call. Example: text 300 wide with maxWidth 200 gets
    // scale 200 / 300 ≈ 0.67. A maxWidth of 0 gives scale 0 for any text of positive width.
    if(label.textRect.width > maxWidth){
      label.scale = maxWidth / label.textRect.width;
    }
  }

  /// <summary>
  /// Unlike the FLabel, FSprite and FSpacer overloads, this one first puts scale back to 1. A label
  /// that now fits therefore ends at scale 1 instead of keeping an earlier reduction.
  /// </summary>
  public static void ScaleToFitWidth(NMLabel label, float maxWidth){
    label.scale = 1;
    // A too-wide label is shrunk by maxWidth / width. For example, width 250 with maxWidth 200
    // gives scale 0.8.
    if(label.width > maxWidth){
      label.scale = maxWidth / label.width;
    }
  }

  /// <summary>
  /// Scale down the sprite, if necessary to fit it to the given width.
  /// </summary>
  public static void ScaleToFitWidth(FSprite sprite, float maxWidth){
    // Follows the same rule as the FLabel overload, measured by sprite.width: shrink only, and
    // scale is untouched when the sprite already fits. For example, width 400 into 100 gives scale
    // 0.25.
    if(sprite.width > maxWidth){
      sprite.scale = maxWidth / sprite.width;
    }
  }
  /// <summary>
  /// Scale down the spacer, if necessary to fit it to the given width.
  /// </summary>
  public static void ScaleToFitWidth(FSpacer spacer, float maxWidth){
    // Same shrink-only rule, using spacer.width. For example, width 120 into 90 gives scale 0.75.
    if(spacer.width > maxWidth){
      spacer.scale = maxWidth / spacer.width;
    }
  }

  /// <summary>
  /// Split the label on whitespace, if necessary to fit it to the given width.
  /// </summary>
  public static void WrapToFitWidth(NMLabel label, float maxWidth){
    // The wrapping method depends on the current language name. An exact, case-sensitive match of
    // "ChineseSimplified" calls NMLabel.Split with maxWidth. Every other language calls FitToWidth
    // with maxWidth and -1.
    if(TextManager.GetInstance().language.Equals("ChineseSimplified")){
      label.Split(maxWidth);
    } else {
      label.FitToWidth(maxWidth, -1);
    }
  }


  /// <summary>
  /// Setup the hit emitter for fruit hits.
  /// </summary>
  public static void InitEmitter_Fruit_Hit(ParticleEmitter e, Vector2 pos, Color color, float angle) {
    // A null emitter is ignored silently. Nothing else is checked, so pos, color and angle are
    // used as given.
    if(e == null)
      return;

    // The Gravity emitter type is paired with a gravity.y of -950, a strong pull toward negative
    // y. Only the Fruit_Hit, Fruit_Cut, Border_Hit, Line_Star_Blast and Freeze presets use
    // Gravity; the rest use Linear.
    e.emitterType = ParticleTypes.Gravity;

    e.particleLifespan = 0.5f;
    e.particleLifespanVariance = 0.2f;
        
    e.duration = 0.01f;
    e.maxParticles = 5;

    // The spray is centred 90 away from the passed angle, with a variance of 90. For example, an
    // angle of 0 gives a centre of 90.
    e.angle = angle + 90;
    e.angleVariance = 90;

    e.gravity.x = 0;
    e.gravity.y = -950;

    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = pos.x;
    e.sourcePosition.y = pos.y;
    e.sourcePositionVariance.x = 5;
    e.sourcePositionVariance.y = 5;
            
    e.moveEaseMethod = EaseMethods.easeMethodLinear;
    e.speed = 150;
    e.speedVariance = 50;
    
    e.startParticleSize = 0.85f;
    e.startParticleSizeVariance = 0.25f;
    e.finishParticleSize = 0.0f;
    e.finishParticleSizeVariance = 0.0f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInCirc;
        
    // Only the RGB of the color argument is used. Alpha is fixed at 0.7 at start and 0.5 at
    // finish, so the caller's alpha has no effect.
    e.startColor.a = 0.7f;
    e.startColor.r = color.r;
    e.startColor.g = color.g;
    e.startColor.b = color.b;
        
    // Zero variance on every channel keeps each particle exactly at the caller's RGB.
    e.startColorVariance.a = 0.0f;
    e.startColorVariance.b = 0.0f;
    e.startColorVariance.g = 0.0f;
    e.startColorVariance.r = 0.0f;
    
    e.finishColor.a = 0.5f;
    e.finishColor.r = color.r;
    e.finishColor.g = color.g;
    e.finishColor.b = color.b;
    
    e.finishColorVariance.a = 0.0f;
    e.finishColorVariance.b = 0.0f;
    e.finishColorVariance.g = 0.0f;
    e.finishColorVariance.r = 0.0f;
    
    e.fadeParticlesIn = true;
    e.colorEaseMethod = EaseMethods.easeMethodLinear;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 0;
    e.rotatePerSecondVariance = 0;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    // A radialAcceleration of -150 is written by most presets. Only the medal halo, blast flash
    // and freeze presets set it to 0.
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // emissionRate is the larger of two rates: 5 / 0.5 = 10 and 5 / 0.01 = 500, so it is 500. Then
    // 500 × 0.01 = 5, which equals maxParticles. A particleLifespan or duration of 0 would give an
    // infinite float here.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    // Zeroing these last restarts the emitter's bookkeeping, so a reused emitter begins the new
    // preset at elapsed time 0 with a particle count of 0.
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }

  /// <summary>
  /// Setup the cut emitter for successful fruit cutting.
  /// </summary>
  public static void InitEmitter_Fruit_Cut(ParticleEmitter e, Vector2 pos, Color color) {
    
    // A fuller version of the fruit hit burst: 15 particles in every direction, speed 300 ± 150,
    // and starting size 1 ± 0.5. It takes no angle argument.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Gravity;

    e.particleLifespan = 0.5f;
    e.particleLifespanVariance = 0.2f;
        
    e.duration = 0.01f;
    e.maxParticles = 15;

    // An angle of 360 with a variance of 360 covers the full circle, which is why this preset
    // needs no direction.
    e.angle = 360;
    e.angleVariance = 360;
        
    e.gravity.x = 0;
    e.gravity.y = -950;

    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = pos.x;
    e.sourcePosition.y = pos.y;
    e.sourcePositionVariance.x = 5;
    e.sourcePositionVariance.y = 5;
            
    e.moveEaseMethod = EaseMethods.easeMethodLinear;
    e.speed = 300;
    e.speedVariance = 150;
    
    e.startParticleSize = 1;
    e.startParticleSizeVariance = 0.5f;
    e.finishParticleSize = 0.0f;
    e.finishParticleSizeVariance = 0.0f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInCirc;
        
    // As in the hit preset, the colour's RGB is copied but alpha is fixed, going from 0.7 down to
    // 0.5.
    e.startColor.a = 0.7f;
    e.startColor.r = color.r;
    e.startColor.g = color.g;
    e.startColor.b = color.b;
        
    e.startColorVariance.a = 0.0f;
    e.startColorVariance.b = 0.0f;
    e.startColorVariance.g = 0.0f;
    e.startColorVariance.r = 0.0f;
    
    e.finishColor.a = 0.5f;
    e.finishColor.r = color.r;
    e.finishColor.g = color.g;
    e.finishColor.b = color.b;
    
    e.finishColorVariance.a = 0.0f;
    e.finishColorVariance.b = 0.0f;
    e.finishColorVariance.g = 0.0f;
    e.finishColorVariance.r = 0.0f;
    
    e.fadeParticlesIn = true;
    e.colorEaseMethod = EaseMethods.easeMethodLinear;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 0;
    e.rotatePerSecondVariance = 0;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // 15 / 0.5 = 30 against 15 / 0.01 = 1500, so emissionRate is 1500.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }


  /// <summary>
  /// Setup the border hit emitter.
  /// </summary>
  public static void InitEmitter_Border_Hit(ParticleEmitter e, Vector2 pos, Color color, float angle) {
    // Matches the fruit hit preset field for field, except that alpha stays 1.0 at both start and
    // finish, so the caller's RGB shows fully opaque throughout.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Gravity;

    e.particleLifespan = 0.5f;
    e.particleLifespanVariance = 0.2f;
        
    e.duration = 0.01f;
    e.maxParticles = 5;

    e.angle = angle + 90;
    e.angleVariance = 90;

    e.gravity.x = 0;
    e.gravity.y = -950;

    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = pos.x;
    e.sourcePosition.y = pos.y;
    e.sourcePositionVariance.x = 5;
    e.sourcePositionVariance.y = 5;
            
    e.moveEaseMethod = EaseMethods.easeMethodLinear;
    e.speed = 150;
    e.speedVariance = 50;
    
    e.startParticleSize = 0.85f;
    e.startParticleSizeVariance = 0.25f;
    e.finishParticleSize = 0.0f;
    e.finishParticleSizeVariance = 0.0f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInCirc;
        
    // This alpha of 1.0, and the same value at finish, is the only difference from
    // InitEmitter_Fruit_Hit.
    e.startColor.a = 1.0f;
    e.startColor.r = color.r;
    e.startColor.g = color.g;
    e.startColor.b = color.b;
        
    e.startColorVariance.a = 0.0f;
    e.startColorVariance.b = 0.0f;
    e.startColorVariance.g = 0.0f;
    e.startColorVariance.r = 0.0f;
    
    e.finishColor.a = 1.0f;
    e.finishColor.r = color.r;
    e.finishColor.g = color.g;
    e.finishColor.b = color.b;
    
    e.finishColorVariance.a = 0.0f;
    e.finishColorVariance.b = 0.0f;
    e.finishColorVariance.g = 0.0f;
    e.finishColorVariance.r = 0.0f;
    
    e.fadeParticlesIn = true;
    e.colorEaseMethod = EaseMethods.easeMethodLinear;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 0;
    e.rotatePerSecondVariance = 0;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // The figures match the fruit hit: max(10, 500) = 500.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }


  /// <summary>
  /// Setup the crash blast star emitter.
  /// </summary>
  public static void InitEmitter_Crash_Star_Blast(ParticleEmitter e, Vector2 pos, float size) {
    // A Linear burst with zero gravity. Five particles with RGB 1, 1, 0.38 move out in all
    // directions and shrink from 1.5 ± 0.25 to 0.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Linear;

    e.particleLifespan = 0.5f;
    e.particleLifespanVariance = 0.1f;
        
    e.duration = 0.01f;
    e.maxParticles = 5;

    e.angle = 360;
    e.angleVariance = 360;

    e.gravity.x = 0;
    e.gravity.y = 0;
            
    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = pos.x;
    e.sourcePosition.y = pos.y;
    // size * 0f is 0 for any finite size, so every particle starts exactly at pos.
    e.sourcePositionVariance.x = size*0f;
    e.sourcePositionVariance.y = size*0f;
            
    e.moveEaseMethod = EaseMethods.easeMethodOutSine;
    // size is used as the speed. For example, size 200 gives 200 ± 40, because the variance is 0.2
    // × size.
    e.speed = size;
    e.speedVariance = size*0.2f;
    
    e.startParticleSize = 1.5f;
    e.startParticleSizeVariance = 0.25f;
    e.finishParticleSize = 0.0f;
    e.finishParticleSizeVariance = 0.0f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInCirc;
        
    e.startColor.a = 1.0f;
    e.startColor.r = 1.0f;
    e.startColor.g = 1.0f;
    e.startColor.b = 0.38f;
    
    e.startColorVariance.a = 0.0f;
    e.startColorVariance.b = 0.0f;
    e.startColorVariance.g = 0.0f;
    e.startColorVariance.r = 0.0f;
    
    e.finishColor.a = 1.0f;
    e.finishColor.r = 1.0f;
    e.finishColor.g = 1.0f;
    e.finishColor.b = 0.38f;
    
    e.finishColorVariance.a = 0.0f;
    e.finishColorVariance.b = 0.0f;
    e.finishColorVariance.g = 0.0f;
    e.finishColorVariance.r = 0.0f;
    
    e.fadeParticlesIn = true;
    e.colorEaseMethod = EaseMethods.easeMethodLinear;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 0;
    e.rotatePerSecondVariance = 0;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // 5 / 0.5 = 10 against 5 / 0.01 = 500, so emissionRate is 500.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }


  /// <summary>
  /// Setup the medal blast star emitter.
  /// </summary>
  public static void InitEmitter_Medal_Star_Blast(ParticleEmitter e, Vector2 pos, float size) {
    // Ten white particles leave pos in all directions at exactly speed size, since the variance is
    // size * 0f. They use an OutQuint move ease and live 0.9 ± 0.4.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Linear;

    e.particleLifespan = 0.9f;
    e.particleLifespanVariance = 0.4f;
        
    e.duration = 0.01f;
    e.maxParticles = 10;

    e.angle = 360;
    e.angleVariance = 360;

    e.gravity.x = 0;
    e.gravity.y = 0;
            
    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = pos.x;
    e.sourcePosition.y = pos.y;
    e.sourcePositionVariance.x = size*0f;
    e.sourcePositionVariance.y = size*0f;
            
    e.moveEaseMethod = EaseMethods.easeMethodOutQuint;
    e.speed = size;
    e.speedVariance = size*0f;
    
    e.startParticleSize = 0.7f;
    e.startParticleSizeVariance = 0.2f;
    e.finishParticleSize = 0.0f;
    e.finishParticleSizeVariance = 0.0f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInCirc;
        
    e.startColor.a = 1.0f;
    e.startColor.b = 1.0f;
    e.startColor.g = 1.0f;
    e.startColor.r = 1.0f;
    
    e.startColorVariance.a = 0.0f;
    e.startColorVariance.b = 0.0f;
    e.startColorVariance.g = 0.0f;
    e.startColorVariance.r = 0.0f;
    
    // Alpha goes from 1 to 0 on an InCirc colour ease while RGB stays white.
    e.finishColor.a = 0.0f;
    e.finishColor.b = 1.0f;
    e.finishColor.g = 1.0f;
    e.finishColor.r = 1.0f;
    
    e.finishColorVariance.a = 0.0f;
    e.finishColorVariance.b = 0.0f;
    e.finishColorVariance.g = 0.0f;
    e.finishColorVariance.r = 0.0f;
    
    e.fadeParticlesIn = true;
    e.colorEaseMethod = EaseMethods.easeMethodInCirc;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 0;
    e.rotatePerSecondVariance = 0;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // 10 / 0.9 ≈ 11.1 against 10 / 0.01 = 1000, so emissionRate is 1000.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }


  /// <summary>
  /// Setup the mushroom blast star emitter.
  /// </summary>
  public static void InitEmitter_Mushroom_Star_Blast(ParticleEmitter e, Vector2 pos, float size) {
    // Like the medal star blast, but with 16 smaller particles (0.6 ± 0.2) that live 0.7 ± 0.3.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Linear;

    e.particleLifespan = 0.7f;
    e.particleLifespanVariance = 0.3f;
        
    e.duration = 0.01f;
    e.maxParticles = 16;

    e.angle = 360;
    e.angleVariance = 360;

    e.gravity.x = 0;
    e.gravity.y = 0;
            
    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = pos.x;
    e.sourcePosition.y = pos.y;
    e.sourcePositionVariance.x = size*0f;
    e.sourcePositionVariance.y = size*0f;
            
    e.moveEaseMethod = EaseMethods.easeMethodOutQuint;
    e.speed = size;
    e.speedVariance = size*0f;
    
    e.startParticleSize = 0.6f;
    e.startParticleSizeVariance = 0.2f;
    e.finishParticleSize = 0.0f;
    e.finishParticleSizeVariance = 0.0f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInCirc;
        
    e.startColor.a = 1.0f;
    e.startColor.b = 1.0f;
    e.startColor.g = 1.0f;
    e.startColor.r = 1.0f;
    
    e.startColorVariance.a = 0.0f;
    e.startColorVariance.b = 0.0f;
    e.startColorVariance.g = 0.0f;
    e.startColorVariance.r = 0.0f;
    
    // Finish blue is 0.5 while red and green stay 1, so colour shifts from white toward yellow as
    // alpha drops to 0.
    e.finishColor.a = 0.0f;
    e.finishColor.b = 0.5f;
    e.finishColor.g = 1.0f;
    e.finishColor.r = 1.0f;
    
    e.finishColorVariance.a = 0.0f;
    e.finishColorVariance.b = 0.0f;
    e.finishColorVariance.g = 0.0f;
    e.finishColorVariance.r = 0.0f;
    
    e.fadeParticlesIn = true;
    e.colorEaseMethod = EaseMethods.easeMethodInCirc;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 0;
    e.rotatePerSecondVariance = 0;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // 16 / 0.7 ≈ 22.9 against 16 / 0.01 = 1600, so emissionRate is 1600.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }


  /// <summary>
  /// Setup the medal blast halo emitter.
  /// </summary>
  public static void InitEmitter_Medal_Halo_Blast(ParticleEmitter e, Vector2 pos, float size) {
    // Three particles that stay at pos: speed 0, a Fixed move ease, and zero position and angle
    // variance. Each holds the size argument from start to finish and fades from opaque white to
    // transparent.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Linear;

    e.particleLifespan = 0.75f;
    e.particleLifespanVariance = 0f;
        
    e.duration = 0.01f;
    e.maxParticles = 3;

    e.angle = 0;
    e.angleVariance = 0;

    e.gravity.x = 0;
    e.gravity.y = 0;
            
    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = pos.x;
    e.sourcePosition.y = pos.y;
    e.sourcePositionVariance.x = 0;
    e.sourcePositionVariance.y = 0;
            
    e.moveEaseMethod = EaseMethods.easeMethodFixed;
    e.speed = 0;
    e.speedVariance = 0;
    
    // Start and finish size are both size with no variance, so size alone sets how large the halo
    // is.
    e.startParticleSize = size;
    e.startParticleSizeVariance = 0f;
    e.finishParticleSize = size;
    e.finishParticleSizeVariance = 0f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodLinear;
        
    e.startColor.a = 1.0f;
    e.startColor.b = 1.0f;
    e.startColor.g = 1.0f;
    e.startColor.r = 1.0f;
    
    e.startColorVariance.a = 0.0f;
    e.startColorVariance.b = 0.0f;
    e.startColorVariance.g = 0.0f;
    e.startColorVariance.r = 0.0f;
    
    e.finishColor.a = 0.0f;
    e.finishColor.b = 1.0f;
    e.finishColor.g = 1.0f;
    e.finishColor.r = 1.0f;
    
    e.finishColorVariance.a = 0.0f;
    e.finishColorVariance.b = 0.0f;
    e.finishColorVariance.g = 0.0f;
    e.finishColorVariance.r = 0.0f;
    
    e.fadeParticlesIn = true;
    e.colorEaseMethod = EaseMethods.easeMethodLinear;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    // Rotation is 5000 ± 2500 per second. This preset also writes rotationType = PerSecond. Every
    // preset that writes rotationType uses PerSecond, and many never write it, so a reused emitter
    // keeps PerSecond afterwards.
    e.rotatePerSecond = 5000;
    e.rotatePerSecondVariance = 2500;
    e.rotationEnd = 360;
    e.rotationEndVariance = 360;
    e.rotationStart = 360;
    e.rotationStartVariance = 360;
    e.rotationEaseMethod = EaseMethods.easeMethodFixed;
    e.rotationType = RotationTypes.PerSecond;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = 0;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // 3 / 0.75 = 4 against 3 / 0.01 = 300, so emissionRate is 300.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }

  /// <summary>
  /// Setup the line blast star emitter.
  /// </summary>
  public static void InitEmitter_Line_Star_Blast(ParticleEmitter e, Vector2 pos, float size) {
    // A wide shower. The x variance is the full Futile screen width and the y variance is 0, so
    // spawns spread along a horizontal band through pos. Particles start at 90 ± 90, speed 200 ±
    // 100, and are pulled by gravity.y of -500.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Gravity;

    e.particleLifespan = 1.25f;
    e.particleLifespanVariance = 0.25f;
        
    e.duration = 0.05f;
    // The quality setting is read at call time: 75 particles on QualityLevel.High, 25 otherwise. A
    // later quality change only affects the next call.
    e.maxParticles =  JalneRen.Settings.instance.qualityLevel == JalneRen.QualityLevel.High ? 75 : 25;

    e.angle = 90;
    e.angleVariance = 90;

    e.gravity.x = 0;
    e.gravity.y = -500;
            
    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = pos.x;
    e.sourcePosition.y = pos.y;
    e.sourcePositionVariance.x = Futile.screen.width;
    e.sourcePositionVariance.y = 0;
            
    e.moveEaseMethod = EaseMethods.easeMethodOutQuint;
    e.speed = 200;
    e.speedVariance = 100;

    e.startParticleSize = 2;
    e.startParticleSizeVariance = 0.1f;
    e.finishParticleSize = 0.0f;
    e.finishParticleSizeVariance = 0.0f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInCirc;
    
    e.fadeParticlesIn = true;
    e.colorEaseMethod = EaseMethods.easeMethodLinear;
    // Only this initializer sets colorType. The others leave it untouched, so an emitter reused
    // after this one keeps HSL mode.
    e.colorType = ColorTypes.HSL;
    // startColor and finishColor are never written by this preset, so they keep whatever an
    // earlier preset left. The colour comes from these hsl, saturation and lumination fields
    // instead.
    e.hslProgress = 0;
    e.hslProgressVariance = 1;
    e.hslSpeed = 0.5f;
    e.hslSpeedVariance = 0.5f;
    e.saturation = 0.8f;
    e.saturationVariance = 0;
    e.lumination = 0.7f;
    e.luminationVariance = 0;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 0;
    e.rotatePerSecondVariance = 0;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // On High, 75 / 1.25 = 60 against 75 / 0.05 = 1500, giving 1500. Otherwise, 25 / 1.25 = 20
    // against 500, giving 500. In both cases the rate × 0.05 equals the particle count.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }
  

  /// <summary>
  /// Setup the land dust emitter.
  /// </summary>
  public static void InitEmitter_Land_Dust(ParticleEmitter e, Vector2 pos, float size) {
    // Eight grey puffs (RGB 0.8) spread around pos by 0.5 × size in x and 0.25 × size in y. They
    // move at speed size ± 0.25 × size with an OutCubic ease and fade from alpha 1 to 0.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Linear;

    e.particleLifespan = 0.4f;
    e.particleLifespanVariance = 0.35f;
        
    e.duration = 0.01f;
    e.maxParticles = 8;

    e.angle = 90;
    e.angleVariance = 90;

    e.gravity.x = 0;
    e.gravity.y = 0;
            
    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = pos.x;
    e.sourcePosition.y = pos.y;
    e.sourcePositionVariance.x = size*0.5f;
    e.sourcePositionVariance.y = size*0.25f;
            
    e.moveEaseMethod = EaseMethods.easeMethodOutCubic;
    e.speed = size;
    e.speedVariance = size*0.25f;
    
    e.startParticleSize = 0.45f;
    e.startParticleSizeVariance = 0.25f;
    e.finishParticleSize = 0.0f;
    e.finishParticleSizeVariance = 0.0f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInCirc;
        
    e.startColor.a = 1.0f;
    e.startColor.b = 0.8f;
    e.startColor.g = 0.8f;
    e.startColor.r = 0.8f;
    
    e.startColorVariance.a = 0.0f;
    e.startColorVariance.b = 0.0f;
    e.startColorVariance.g = 0.0f;
    e.startColorVariance.r = 0.0f;
    
    e.finishColor.a = 0.0f;
    e.finishColor.b = 0.8f;
    e.finishColor.g = 0.8f;
    e.finishColor.r = 0.8f;
    
    e.finishColorVariance.a = 0.0f;
    e.finishColorVariance.b = 0.0f;
    e.finishColorVariance.g = 0.0f;
    e.finishColorVariance.r = 0.0f;
    
    // fadeParticlesIn is false here. The only other presets that set it false are the smash dust,
    // blast flash and spaceship engine presets.
    e.fadeParticlesIn = false;
    e.colorEaseMethod = EaseMethods.easeMethodInCirc;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 0;
    e.rotatePerSecondVariance = 0;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // 8 / 0.4 = 20 against 8 / 0.01 = 800, so emissionRate is 800.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }


  /// <summary>
  /// Setup the smash dust emitter.
  /// </summary>
  public static void InitEmitter_Smash_Dust(ParticleEmitter e, Vector2 pos, float size) {
    // Matches the land dust field for field, except for direction: angle 0 with a variance of 180
    // instead of 90 ± 90.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Linear;

    e.particleLifespan = 0.4f;
    e.particleLifespanVariance = 0.35f;
        
    e.duration = 0.01f;
    e.maxParticles = 8;

    e.angle = 0;
    e.angleVariance = 180;

    e.gravity.x = 0;
    e.gravity.y = 0;
            
    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = pos.x;
    e.sourcePosition.y = pos.y;
    e.sourcePositionVariance.x = size*0.5f;
    e.sourcePositionVariance.y = size*0.25f;
            
    e.moveEaseMethod = EaseMethods.easeMethodOutCubic;
    e.speed = size;
    e.speedVariance = size*0.25f;
    
    e.startParticleSize = 0.45f;
    e.startParticleSizeVariance = 0.25f;
    e.finishParticleSize = 0.0f;
    e.finishParticleSizeVariance = 0.0f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInCirc;
        
    e.startColor.a = 1.0f;
    e.startColor.b = 0.8f;
    e.startColor.g = 0.8f;
    e.startColor.r = 0.8f;
    
    e.startColorVariance.a = 0.0f;
    e.startColorVariance.b = 0.0f;
    e.startColorVariance.g = 0.0f;
    e.startColorVariance.r = 0.0f;
    
    e.finishColor.a = 0.0f;
    e.finishColor.b = 0.8f;
    e.finishColor.g = 0.8f;
    e.finishColor.r = 0.8f;
    
    e.finishColorVariance.a = 0.0f;
    e.finishColorVariance.b = 0.0f;
    e.finishColorVariance.g = 0.0f;
    e.finishColorVariance.r = 0.0f;
    
    e.fadeParticlesIn = false;
    e.colorEaseMethod = EaseMethods.easeMethodInCirc;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 0;
    e.rotatePerSecondVariance = 0;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // The rates match the land dust: max(20, 800) = 800.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }


  /// <summary>
  /// Setup the walk dust emitter.
  /// </summary>
  public static void InitEmitter_Walk_Dust(ParticleEmitter e, Vector2 pos, float size) {
    // A single white puff per call, since maxParticles is 1. It is placed and moved like the land
    // dust, but lives 0.7 ± 0.5, starts at size 0.5 ± 0.4, and has fadeParticlesIn set to true.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Linear;

    e.particleLifespan = 0.7f;
    e.particleLifespanVariance = 0.5f;
        
    e.duration = 0.01f;
    e.maxParticles = 1;

    e.angle = 90;
    e.angleVariance = 90;

    e.gravity.x = 0;
    e.gravity.y = 0;
            
    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = pos.x;
    e.sourcePosition.y = pos.y;
    e.sourcePositionVariance.x = size*0.5f;
    e.sourcePositionVariance.y = size*0.25f;
            
    e.moveEaseMethod = EaseMethods.easeMethodOutCubic;
    e.speed = size;
    e.speedVariance = size*0.25f;
    
    e.startParticleSize = 0.5f;
    e.startParticleSizeVariance = 0.4f;
    e.finishParticleSize = 0.0f;
    e.finishParticleSizeVariance = 0.0f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInCirc;
        
    e.startColor.a = 1.0f;
    e.startColor.b = 1.0f;
    e.startColor.g = 1.0f;
    e.startColor.r = 1.0f;
    
    e.startColorVariance.a = 0.0f;
    e.startColorVariance.b = 0.0f;
    e.startColorVariance.g = 0.0f;
    e.startColorVariance.r = 0.0f;
    
    e.finishColor.a = 0.0f;
    e.finishColor.b = 1.0f;
    e.finishColor.g = 1.0f;
    e.finishColor.r = 1.0f;
    
    e.finishColorVariance.a = 0.0f;
    e.finishColorVariance.b = 0.0f;
    e.finishColorVariance.g = 0.0f;
    e.finishColorVariance.r = 0.0f;
    
    e.fadeParticlesIn = true;
    e.colorEaseMethod = EaseMethods.easeMethodInCirc;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 0;
    e.rotatePerSecondVariance = 0;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // 1 / 0.7 ≈ 1.43 against 1 / 0.01 = 100, so emissionRate is 100.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }


  /// <summary>
  /// Setup the medal sparkle emitter.
  /// </summary>
  public static void InitEmitter_Medal_Sparkle(ParticleEmitter e, Vector2 pos, float size, int maxNrOfParticles) {
    // A continuous sparkle field. Particles are placed within 0.6 × size of pos and do not move
    // (speed 0, Fixed ease). They spin per second, shrink from 1 to 0, and fade from white to
    // transparent.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Linear;

    e.particleLifespan = 0.6f;
    e.particleLifespanVariance = 0.2f;
        
    e.duration = -1; // Forever
    // maxNrOfParticles is stored unchecked. With 0, both rates below are zero, so emissionRate is
    // zero.
    e.maxParticles = maxNrOfParticles;

    e.angle = 360;
    e.angleVariance = 360;

    e.gravity.x = 0;
    e.gravity.y = 0;
            
    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = pos.x;
    e.sourcePosition.y = pos.y;
    e.sourcePositionVariance.x = size*0.6f;
    e.sourcePositionVariance.y = size*0.6f;
            
    e.moveEaseMethod = EaseMethods.easeMethodFixed;
    e.speed = 0;
    e.speedVariance = 0;
    
    e.startParticleSize = 1f;
    e.startParticleSizeVariance = 0f;
    e.finishParticleSize = 0.0f;
    e.finishParticleSizeVariance = 0.0f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInCirc;
        
    e.startColor.a = 1.0f;
    e.startColor.b = 1.0f;
    e.startColor.g = 1.0f;
    e.startColor.r = 1.0f;
    
    e.startColorVariance.a = 0.0f;
    e.startColorVariance.b = 0.0f;
    e.startColorVariance.g = 0.0f;
    e.startColorVariance.r = 0.0f;
    
    e.finishColor.a = 0.0f;
    e.finishColor.b = 1.0f;
    e.finishColor.g = 1.0f;
    e.finishColor.r = 1.0f;
    
    e.finishColorVariance.a = 0.0f;
    e.finishColorVariance.b = 0.0f;
    e.finishColorVariance.g = 0.0f;
    e.finishColorVariance.r = 0.0f;
    
    e.fadeParticlesIn = true;
    e.colorEaseMethod = EaseMethods.easeMethodInCirc;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 5000;
    e.rotatePerSecondVariance = 1000;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationType = RotationTypes.PerSecond;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // With a duration of -1 the second rate is negative, so Max picks maxParticles / 0.6. For
    // example, maxNrOfParticles 12 gives 20 against -12, so emissionRate is 20, and 20 × 0.6 = 12
    // matches the count.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }


  /// <summary>
  /// Setup the medal Medal Bar emitter.
  /// </summary>
  public static void InitEmitter_Medal_Sparkle_Medal_Bar(ParticleEmitter e, float width, float height, int maxNrOfParticles) {
    // The same sparkle settings as InitEmitter_Medal_Sparkle. The only difference is that the
    // source is fixed at 0,0 and spread directly by width and height instead of by a position and
    // size.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Linear;

    e.particleLifespan = 0.6f;
    e.particleLifespanVariance = 0.2f;
        
    e.duration = -1; // Forever
    e.maxParticles = maxNrOfParticles;

    e.angle = 360;
    e.angleVariance = 360;

    e.gravity.x = 0;
    e.gravity.y = 0;
            
    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = 0f;
    e.sourcePosition.y = 0f;
    // width and height are used unscaled as the position variance, whereas the medal sparkle uses
    // 0.6 × size.
    e.sourcePositionVariance.x = width;
    e.sourcePositionVariance.y = height;
            
    e.moveEaseMethod = EaseMethods.easeMethodFixed;
    e.speed = 0;
    e.speedVariance = 0;
    
    e.startParticleSize = 1f;
    e.startParticleSizeVariance = 0f;
    e.finishParticleSize = 0.0f;
    e.finishParticleSizeVariance = 0.0f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInCirc;
        
    e.startColor.a = 1.0f;
    e.startColor.b = 1.0f;
    e.startColor.g = 1.0f;
    e.startColor.r = 1.0f;
    
    e.startColorVariance.a = 0.0f;
    e.startColorVariance.b = 0.0f;
    e.startColorVariance.g = 0.0f;
    e.startColorVariance.r = 0.0f;
    
    e.finishColor.a = 0.0f;
    e.finishColor.b = 1.0f;
    e.finishColor.g = 1.0f;
    e.finishColor.r = 1.0f;
    
    e.finishColorVariance.a = 0.0f;
    e.finishColorVariance.b = 0.0f;
    e.finishColorVariance.g = 0.0f;
    e.finishColorVariance.r = 0.0f;
    
    e.fadeParticlesIn = true;
    e.colorEaseMethod = EaseMethods.easeMethodInCirc;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 5000;
    e.rotatePerSecondVariance = 1000;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationType = RotationTypes.PerSecond;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // For example, maxNrOfParticles 30 gives 30 / 0.6 = 50 against -30, so emissionRate is 50.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }


  /// <summary>
  /// Setup the blast flash emitter.
  /// </summary>
  public static void initEmitter_Blast_Flash(ParticleEmitter e, Vector2 pos, float size) {
    // Two black particles within size of pos in each axis. They stay put, grow from 1 ± 0.3 to 3.2
    // ± 0.4 on an OutBack ease, and fade from alpha 1 to 0 on an InQuint ease.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Linear;

    e.particleLifespan = 0.45f;
    e.particleLifespanVariance = 0.1f;
        
    e.duration = 0.1f;
    e.maxParticles = 2;

    e.angle = 0;
    e.angleVariance = 0;

    e.gravity.x = 0;
    e.gravity.y = 0;
            
    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = pos.x;
    e.sourcePosition.y = pos.y;
    e.sourcePositionVariance.x = size;
    e.sourcePositionVariance.y = size;
            
    e.moveEaseMethod = EaseMethods.easeMethodLinear;
    e.speed = 0;
    e.speedVariance = 0;
    
    e.startParticleSize = 1f;
    e.startParticleSizeVariance = 0.3f;
    e.finishParticleSize = 3.2f;
    e.finishParticleSizeVariance = 0.4f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodOutBack;
        
    e.startColor.a = 1.0f;
    e.startColor.b = 0.0f;
    e.startColor.g = 0.0f;
    e.startColor.r = 0.0f;
    
    e.startColorVariance.a = 0.0f;
    e.startColorVariance.b = 0.0f;
    e.startColorVariance.g = 0.0f;
    e.startColorVariance.r = 0.0f;
    
    e.finishColor.a = 0.0f;
    e.finishColor.b = 0.0f;
    e.finishColor.g = 0.0f;
    e.finishColor.r = 0.0f;
    
    e.finishColorVariance.a = 0.0f;
    e.finishColorVariance.b = 0.0f;
    e.finishColorVariance.g = 0.0f;
    e.finishColorVariance.r = 0.0f;
    
    e.fadeParticlesIn = false;
    e.colorEaseMethod = EaseMethods.easeMethodInQuint;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 0;
    e.rotatePerSecondVariance = 0;
    e.rotationEnd = 0;
    e.rotationEndVariance = 0;
    e.rotationStart = 0;
    // With a Fixed rotation ease, the only rotation spread is this start variance of 30; every
    // other rotation value is 0.
    e.rotationStartVariance = 30;
    e.rotationEaseMethod = EaseMethods.easeMethodFixed;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = 0;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // 2 / 0.45 ≈ 4.4 against 2 / 0.1 = 20, so emissionRate is 20, and 20 × 0.1 = 2.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }


  /// <summary>
  /// Setup the blast sparkle emitter.
  /// </summary>
  public static void InitEmitter_Theme_Unlocked_Sparkle_Blast(ParticleEmitter e, Vector2 pos, float size, Color c) {
    // Twenty particles from a Circle spawn, with variance 0.25 × size around pos. They burst out
    // at speed size ± 0.4 × size on an OutQuint ease and shrink from 1 ± 0.5 to 0.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Linear;

    e.particleLifespan = 0.7f;
    e.particleLifespanVariance = 0.3f;
        
    e.duration = 0.01f;
    e.maxParticles = 20;

    e.angle = 360;
    e.angleVariance = 360;

    e.gravity.x = 0;
    e.gravity.y = 0;
            
    // Circle spawn is used only by this preset, the sparkle spray and the spaceship engine; the
    // others use Point.
    e.spawnType = EmitterSpawnTypes.Circle;
    
    e.sourcePosition.x = pos.x;
    e.sourcePosition.y = pos.y;
    e.sourcePositionVariance.x = size*0.25f;
    e.sourcePositionVariance.y = size*0.25f;
            
    e.moveEaseMethod = EaseMethods.easeMethodOutQuint;
    e.speed = size;
    e.speedVariance = size*0.4f;
    
    e.startParticleSize = 1f;
    e.startParticleSizeVariance = 0.5f;
    e.finishParticleSize = 0.0f;
    e.finishParticleSizeVariance = 0.0f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInCirc;
        
    // startColor takes c whole, alpha included, while finishColor copies only its RGB and sets
    // alpha to 0. startColorVariance is not written here, so it keeps the emitter's previous
    // value.
    e.startColor = c;
    e.finishColor.a = 0.0f;
    e.finishColor.b = c.b;
    e.finishColor.g = c.g;
    e.finishColor.r = c.r;
    
    e.finishColorVariance.a = 0.0f;
    e.finishColorVariance.b = 0.0f;
    e.finishColorVariance.g = 0.0f;
    e.finishColorVariance.r = 0.0f;
    
    e.fadeParticlesIn = true;
    e.colorEaseMethod = EaseMethods.easeMethodInCirc;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 0;
    e.rotatePerSecondVariance = 0;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // 20 / 0.7 ≈ 28.6 against 20 / 0.01 = 2000, so emissionRate is 2000.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }


  /// <summary>
  /// Setup the sparkle spray emitter.
  /// </summary>
  public static void InitEmitter_Theme_Unlocked_Sparkle_Spray(ParticleEmitter e, Vector2 pos, Color c) {
    // A continuous (duration -1), slow spray of up to 30 particles from a Circle spawn of variance
    // 2 at pos. Particles move at 50 ± 30 and shrink from 0.95 to 0.25 over 1.2 ± 0.25.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Linear;

    e.particleLifespan = 1.2f;
    e.particleLifespanVariance = 0.25f;
        
    e.duration = -1;
    e.maxParticles = 30;

    e.angle = 360;
    e.angleVariance = 360;

    e.gravity.x = 0;
    e.gravity.y = 0;
            
    e.spawnType = EmitterSpawnTypes.Circle;
    
    e.sourcePosition.x = pos.x;
    e.sourcePosition.y = pos.y;
    e.sourcePositionVariance.x = 2;
    e.sourcePositionVariance.y = 2;
            
    e.moveEaseMethod = EaseMethods.easeMethodOutSine;
    e.speed = 50;
    e.speedVariance = 30;
    
    e.startParticleSize = 0.95f;
    e.startParticleSizeVariance = 0.25f;
    e.finishParticleSize = 0.25f;
    e.finishParticleSizeVariance = 0.05f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInSine;
        
    // Neither startColorVariance nor finishColorVariance is written, so both keep their previous
    // values on the emitter.
    e.startColor = c;
    e.finishColor.a = 0.0f;
    e.finishColor.b = c.b;
    e.finishColor.g = c.g;
    e.finishColor.r = c.r;
    
    e.fadeParticlesIn = true;
    e.colorEaseMethod = EaseMethods.easeMethodLinear;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 0;
    e.rotatePerSecondVariance = 0;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // 30 / 1.2 = 25 against 30 / -1 = -30, so emissionRate is 25, and 25 × 1.2 = 30 matches
    // maxParticles.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }


  /// <summary>
  /// Setup the spaceship engine emitter.
  /// </summary>
  public static void InitEmitter_Spaceship_Engine(ParticleEmitter e, Vector2 pos, Color c) {
    // A continuous exhaust of up to 10 particles. They leave at angle -90 with no angle variance,
    // at speed 10, and shrink linearly from 0.6 to 0 over exactly 0.5.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Linear;

    e.particleLifespan = 0.5f;
    e.particleLifespanVariance = 0f;
        
    e.duration = -1;
    e.maxParticles = 10;

    e.angle = -90;
    e.angleVariance = 0;

    e.gravity.x = 0;
    e.gravity.y = 0;
            
    e.spawnType = EmitterSpawnTypes.Circle;
    
    e.sourcePosition.x = pos.x;
    e.sourcePosition.y = pos.y;
    // The only spawn spread is 0.25 in x around pos; y has none.
    e.sourcePositionVariance.x = 0.25f;
    e.sourcePositionVariance.y = 0;
            
    e.moveEaseMethod = EaseMethods.easeMethodLinear;
    e.speed = 10;
    e.speedVariance = 0;
    
    e.startParticleSize = 0.6f;
    e.startParticleSizeVariance = 0f;
    e.finishParticleSize = 0.0f;
    e.finishParticleSizeVariance = 0.0f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodLinear;
        
    // c supplies the start colour including alpha, and the finish is c's RGB at alpha 0. As in the
    // spray, the colour variances are left as they were.
    e.startColor = c;
    e.finishColor.a = 0.0f;
    e.finishColor.b = c.b;
    e.finishColor.g = c.g;
    e.finishColor.r = c.r;
    
    e.fadeParticlesIn = false;
    e.colorEaseMethod = EaseMethods.easeMethodLinear;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 0;
    e.rotatePerSecondVariance = 0;
    e.rotationEnd = 0;
    e.rotationEndVariance = 0;
    e.rotationStart = 0;
    e.rotationStartVariance = 0;
    e.rotationEaseMethod = EaseMethods.easeMethodFixed;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // 10 / 0.5 = 20 against -10, so emissionRate is 20, and 20 × 0.5 = 10.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }

  /// <summary>
  /// Setup the blast dust emitter.
  /// </summary>
  public static void initEmitter_Blast_Dust(ParticleEmitter e, Vector2 pos, float size, Color col) {
    // Fifteen particles in col's RGB, with alpha going from 1 to 0, so col's own alpha is unused.
    // They burst out at speed size ± 0.1 × size from within 0.25 × size of pos.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Linear;

    e.particleLifespan = 0.85f;
    e.particleLifespanVariance = 0.3f;
        
    e.duration = 0.01f;
    e.maxParticles = 15;

    e.angle = 360;
    e.angleVariance = 360;

    e.gravity.x = 0;
    e.gravity.y = 0;
            
    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = pos.x;
    e.sourcePosition.y = pos.y;
    e.sourcePositionVariance.x = size*0.25f;
    e.sourcePositionVariance.y = size*0.25f;
            
    e.moveEaseMethod = EaseMethods.easeMethodOutQuint;
    e.speed = size;
    e.speedVariance = size*0.1f;
    
    e.startParticleSize = 0.3f;
    e.startParticleSizeVariance = 0.3f;
    e.finishParticleSize = 0.0f;
    e.finishParticleSizeVariance = 0.0f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInCirc;
        
    e.startColor.a = 1.0f;
    e.startColor.b = col.b;
    e.startColor.g = col.g;
    e.startColor.r = col.r;
    
    e.startColorVariance.a = 0.0f;
    e.startColorVariance.b = 0.0f;
    e.startColorVariance.g = 0.0f;
    e.startColorVariance.r = 0.0f;
    
    e.finishColor.a = 0.0f;
    e.finishColor.b = col.b;
    e.finishColor.g = col.g;
    e.finishColor.r = col.r;
    
    e.finishColorVariance.a = 0.0f;
    e.finishColorVariance.b = 0.0f;
    e.finishColorVariance.g = 0.0f;
    e.finishColorVariance.r = 0.0f;
    
    e.fadeParticlesIn = true;
    e.colorEaseMethod = EaseMethods.easeMethodInCirc;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 0;
    e.rotatePerSecondVariance = 0;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // 15 / 0.85 ≈ 17.6 against 15 / 0.01 = 1500, so emissionRate is 1500.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }


  /// <summary>
  /// Setup the bullet hit emitter.
  /// </summary>
  public static void initEmitter_Bullet_Hit(ParticleEmitter e, Vector2 pos, float size, float particleSize, Color col, float rotation) {
    // Three short-lived particles (0.25 ± 0.05) sent along the rotation argument with only 5 of
    // angle variance, so they stay close to that direction.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Linear;

    e.particleLifespan = 0.25f;
    e.particleLifespanVariance = 0.05f;
        
    e.duration = 0.01f;
    e.maxParticles = 3;

    e.angle = rotation;
    e.angleVariance = 5;

    // This is the only preset whose gravity points along x (500); y gravity is 0.
    e.gravity.x = 500;
    e.gravity.y = 0;
            
    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = pos.x;
    e.sourcePosition.y = pos.y;
    e.sourcePositionVariance.x = size*0.25f;
    e.sourcePositionVariance.y = size*0.25f;
            
    e.moveEaseMethod = EaseMethods.easeMethodOutSine;
    e.speed = size;
    e.speedVariance = size*0.1f;
    
    // particleSize sets the start size, with a variance of 20% of it. For example, particleSize
    // 0.5 gives 0.5 ± 0.1, shrinking to 0 on an InCubic ease.
    e.startParticleSize = particleSize;
    e.startParticleSizeVariance = particleSize*0.2f;
    e.finishParticleSize = 0.0f;
    e.finishParticleSizeVariance = 0.0f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInCubic;
        
    e.startColor.a = 1.0f;
    e.startColor.b = col.b;
    e.startColor.g = col.g;
    e.startColor.r = col.r;
    
    e.startColorVariance.a = 0.0f;
    e.startColorVariance.b = 0.0f;
    e.startColorVariance.g = 0.0f;
    e.startColorVariance.r = 0.0f;
    
    e.finishColor.a = 0.0f;
    e.finishColor.b = col.b;
    e.finishColor.g = col.g;
    e.finishColor.r = col.r;
    
    e.finishColorVariance.a = 0.0f;
    e.finishColorVariance.b = 0.0f;
    e.finishColorVariance.g = 0.0f;
    e.finishColorVariance.r = 0.0f;
    
    e.fadeParticlesIn = true;
    e.colorEaseMethod = EaseMethods.easeMethodInCirc;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 0;
    e.rotatePerSecondVariance = 0;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // 3 / 0.25 = 12 against 3 / 0.01 = 300, so emissionRate is 300.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }


  /// <summary>
  /// Setup the ball hit emitter.
  /// </summary>
  public static void initEmitter_Ball_Hit(ParticleEmitter e, Vector2 pos, float size, float particleSize, Color col) {
    // Five particles in col's RGB thrown toward 90 ± 70, with a gravity.y of -500, starting within
    // 0.25 × size of pos.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Linear;

    e.particleLifespan = 0.25f;
    e.particleLifespanVariance = 0.05f;
        
    e.duration = 0.01f;
    e.maxParticles = 5;

    e.angle = 90;
    e.angleVariance = 70;
    e.gravity.x = 0;
    e.gravity.y = -500;
            
    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = pos.x;
    e.sourcePosition.y = pos.y;
    e.sourcePositionVariance.x = size*0.25f;
    e.sourcePositionVariance.y = size*0.25f;
            
    e.moveEaseMethod = EaseMethods.easeMethodOutSine;
    e.speed = size;
    e.speedVariance = size*0.1f;
    
    // Start and finish size are both particleSize with no variance, so the size never changes and
    // the InCubic size ease has nothing to move between.
    e.startParticleSize = particleSize;
    e.startParticleSizeVariance = 0f;
    e.finishParticleSize = particleSize;
    e.finishParticleSizeVariance = 0.0f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInCubic;
        
    e.startColor.a = 1.0f;
    e.startColor.b = col.b;
    e.startColor.g = col.g;
    e.startColor.r = col.r;
    
    e.startColorVariance.a = 0.0f;
    e.startColorVariance.b = 0.0f;
    e.startColorVariance.g = 0.0f;
    e.startColorVariance.r = 0.0f;
    
    e.finishColor.a = 0.0f;
    e.finishColor.b = col.b;
    e.finishColor.g = col.g;
    e.finishColor.r = col.r;
    
    e.finishColorVariance.a = 0.0f;
    e.finishColorVariance.b = 0.0f;
    e.finishColorVariance.g = 0.0f;
    e.finishColorVariance.r = 0.0f;
    
    e.fadeParticlesIn = true;
    e.colorEaseMethod = EaseMethods.easeMethodInCirc;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 0;
    e.rotatePerSecondVariance = 0;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // 5 / 0.25 = 20 against 5 / 0.01 = 500, so emissionRate is 500.
    float lifespanRate = (float)e.maxParticles / e.particleLifespan;
    float durationRate = (float)e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }
  

  /// <summary>
  /// Setup the volcano smoke emitter.
  /// </summary>
  public static void InitEmitter_Volcano_Smoke(ParticleEmitter e, float x, float y) {
    // Continuous smoke that takes separate x and y instead of a Vector2. Up to 20 particles drift
    // at 70 ± 10 and speed 50, grow from 0.5 to 0.75, and fade from alpha 0.4 ± 0.2 to 0 over 2 ±
    // 0.5.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Linear;

    e.particleLifespan = 2;
    e.particleLifespanVariance = 0.5f;
        
    e.duration = -1;
    e.maxParticles = 20;

    e.angle = 70;
    e.angleVariance = 10;

    e.gravity.x = 0;
    e.gravity.y = 0;
            
    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = x;
    e.sourcePosition.y = y;
    e.sourcePositionVariance.x = 0;
    e.sourcePositionVariance.y = 0;
            
    e.moveEaseMethod = EaseMethods.easeMethodLinear;
    e.speed = 50;
    e.speedVariance = 0;
    
    e.startParticleSize = 0.5f;
    e.startParticleSizeVariance = 0.25f;
    e.finishParticleSize = 0.75f;
    e.finishParticleSizeVariance = 0.25f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInCirc;
        
    // RGB stays 0.51, 0.58, 0.54 at both ends; only alpha changes.
    e.startColor.a = 0.4f;
    e.startColor.b = 0.54f;
    e.startColor.g = 0.58f;
    e.startColor.r = 0.51f;
    
    e.startColorVariance.a = 0.2f;
    e.startColorVariance.b = 0;
    e.startColorVariance.g = 0;
    e.startColorVariance.r = 0;
    
    e.finishColor.a = 0;
    e.finishColor.b = 0.54f;
    e.finishColor.g = 0.58f;
    e.finishColor.r = 0.51f;
    
    e.finishColorVariance.a = 0;
    e.finishColorVariance.b = 0;
    e.finishColorVariance.g = 0;
    e.finishColorVariance.r = 0;
    
    e.fadeParticlesIn = true;
    e.colorEaseMethod = EaseMethods.easeMethodInCirc;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 5000;
    e.rotatePerSecondVariance = 1000;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationType = RotationTypes.PerSecond;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // 20 / 2 = 10 against 20 / -1 = -20, so emissionRate is 10, and 10 × 2 = 20.
    float lifespanRate = (float) e.maxParticles / e.particleLifespan;
    float durationRate = (float) e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }


  /// <summary>
  /// Setup the smoke emitter.
  /// </summary>
  public static void InitEmitter_Smoke(ParticleEmitter e, float x, float y, Color col, float size) {
    // The volcano smoke motion with 10 particles, where the colour and size come from the caller.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Linear;

    e.particleLifespan = 2;
    e.particleLifespanVariance = 0.5f;
        
    e.duration = -1;
    e.maxParticles = 10;

    e.angle = 70;
    e.angleVariance = 10;

    e.gravity.x = 0;
    e.gravity.y = 0;
            
    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = x;
    e.sourcePosition.y = y;
    e.sourcePositionVariance.x = 0;
    e.sourcePositionVariance.y = 0;
            
    e.moveEaseMethod = EaseMethods.easeMethodLinear;
    e.speed = 50;
    e.speedVariance = 0;
    
    // size drives both ends: start is size ± 0.5 × size and finish is size ± 2 × size. For
    // example, size 0.4 gives 0.4 ± 0.2 at start and 0.4 ± 0.8 at finish.
    e.startParticleSize = size;
    e.startParticleSizeVariance = size*0.5f;
    e.finishParticleSize = size;
    e.finishParticleSizeVariance = size*2f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInCirc;
        
    // Start takes all four channels of col, unlike the presets that fix alpha. The finish keeps
    // col's RGB at alpha 0.
    e.startColor.a = col.a;
    e.startColor.b = col.b;
    e.startColor.g = col.g;
    e.startColor.r = col.r;
    
    e.startColorVariance.a = 0.2f;
    e.startColorVariance.b = 0;
    e.startColorVariance.g = 0;
    e.startColorVariance.r = 0;
    
    e.finishColor.a = 0;
    e.finishColor.b = col.b;
    e.finishColor.g = col.g;
    e.finishColor.r = col.r;
    
    e.finishColorVariance.a = 0;
    e.finishColorVariance.b = 0;
    e.finishColorVariance.g = 0;
    e.finishColorVariance.r = 0;
    
    e.fadeParticlesIn = true;
    e.colorEaseMethod = EaseMethods.easeMethodInCirc;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 5000;
    e.rotatePerSecondVariance = 1000;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationType = RotationTypes.PerSecond;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = -150;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // 10 / 2 = 5 against -10, so emissionRate is 5.
    float lifespanRate = (float) e.maxParticles / e.particleLifespan;
    float durationRate = (float) e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }


  /// <summary>
  /// Setup the freeze emitter.
  /// </summary>
  public static void InitEmitter_Freeze(ParticleEmitter e, float x) {
    // Only x is passed. Particles spawn in a column at x with an x variance of 5, centred on y 0
    // with a y variance of JalneRen.Core.gameHalfHeight read at call time.
    if(e == null)
      return;

    e.emitterType = ParticleTypes.Gravity;

    e.particleLifespan = 1;
    e.particleLifespanVariance = 0.5f;
        
    // A finite duration of 9.5, unlike the -1 presets. Speed is 0 with a Fixed ease, so gravity.y
    // of -50 is the only motion set.
    e.duration = 9.5f;
    e.maxParticles = 10;

    e.angle = 90;
    e.angleVariance = 0;

    e.gravity.x = 0;
    e.gravity.y = -50;
            
    e.spawnType = EmitterSpawnTypes.Point;
    
    e.sourcePosition.x = x;
    e.sourcePosition.y = 0;
    e.sourcePositionVariance.x = 5;
    e.sourcePositionVariance.y = JalneRen.Core.gameHalfHeight;
            
    e.moveEaseMethod = EaseMethods.easeMethodFixed;
    e.speed = 0;
    e.speedVariance = 0;
    
    e.startParticleSize = 0.15f;
    e.startParticleSizeVariance = 0.025f;
    e.finishParticleSize = 0.0f;
    e.finishParticleSizeVariance = 0.0f;
    e.particleSizeEaseMethod = EaseMethods.easeMethodInCirc;
        
    e.startColor.a = 0.8f;
    e.startColor.b = 1;
    e.startColor.g = 1;
    e.startColor.r = 1;
    
    e.startColorVariance.a = 0.2f;
    e.startColorVariance.b = 0;
    e.startColorVariance.g = 0;
    e.startColorVariance.r = 0;
    
    e.finishColor.a = 0;
    e.finishColor.b = 1;
    e.finishColor.g = 1;
    e.finishColor.r = 1;
    
    e.finishColorVariance.a = 0;
    e.finishColorVariance.b = 0;
    e.finishColorVariance.g = 0;
    e.finishColorVariance.r = 0;
    
    e.fadeParticlesIn = true;
    e.colorEaseMethod = EaseMethods.easeMethodInCirc;

    e.maxRadius = 0;
    e.maxRadiusVariance = 0;
    e.minRadius = 0;

    e.rotatePerSecond = 5000;
    e.rotatePerSecondVariance = 1000;
    e.rotationEnd = 90;
    e.rotationEndVariance = 90;
    e.rotationStart = 90;
    e.rotationStartVariance = 90;
    e.rotationType = RotationTypes.PerSecond;
    e.rotationEaseMethod = EaseMethods.easeMethodLinear;
    
    e.radialAccelVariance = 0;
    e.radialAcceleration = 0;
    
    e.tangentialAccelVariance = 0;
    e.tangentialAcceleration = 0;

    // 10 / 1 = 10 against 10 / 9.5 ≈ 1.05, so emissionRate is 10. This is the only preset with a
    // positive duration where the lifespan rate wins.
    float lifespanRate = (float) e.maxParticles / e.particleLifespan;
    float durationRate = (float) e.maxParticles / e.duration;
    e.emissionRate = Mathf.Max (lifespanRate, durationRate);
        
    e.emitCounter = 0;
    e.elapsedTime = 0;
    e.particleCount = 0;
  }

}
