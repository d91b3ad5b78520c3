/// <summary>
/// Easing curves, picked by name and applied by NMMath.Lerp_ease: each maps progress 0..1 to an
/// amount 0..1 of the way from start to end. Fixed stays at the start.
/// </summary>
public enum EaseMethods
{
	easeMethodLinear,
	easeMethodFixed,
	easeMethodInSine,
	easeMethodOutSine,
	easeMethodInCubic,
	easeMethodOutCubic,
	easeMethodInQuint,
	easeMethodOutQuint,
	easeMethodInCirc,
	easeMethodOutBack,
	easeMethodOutBounce
}
