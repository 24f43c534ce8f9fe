/*
 * Named easing curves sharing one delegate shape: progress, normally 0 to 1, maps to start at 0
 * and to end at 1. Every curve but Linear first turns end into the distance end - start, scales a
 * shape by it and adds start back. Linear uses Mathf.Lerp, which clamps progress into 0..1; the
 * others do not clamp.
 */
using UnityEngine;

public static class EasingFuncs
{
	public delegate float EasingFunc(float start, float end, float value);

	public static readonly EasingFunc Linear			= (start, end, value)	=> Mathf.Lerp(start, end, value);
	public static readonly EasingFunc EaseInSine		= (start, end, value)	=>{end-=start; return -end * Mathf.Cos(value/1 * (Mathf.PI/2)) + end + start;};
	public static readonly EasingFunc EaseOutSine		= (start, end, value)	=>{end-=start; return end * Mathf.Sin(value/1 * (Mathf.PI/2)) + start;};
	public static readonly EasingFunc EaseInOutSine		= (start, end, value)	=>{end-=start; return -end * 0.5f * (Mathf.Cos(Mathf.PI*value/1) - 1) + start;};
	/// <summary>
	/// With start 0, end 10, value 0.5 this gives 10 * 0.125 = 1.25.
	/// </summary>
	public static readonly EasingFunc EaseInCubic		= (start, end, value)	=>{end-=start; return end * (value/=1) * value * value + start;};
	/// <summary>
	/// value-- shifts progress into -1..0. With 0, 10, 0.5 it gives 10 * (-0.125 + 1) = 8.75.
	/// </summary>
	public static readonly EasingFunc EaseOutCubic		= (start, end, value)	=>{value--; end-=start; return end * (value * value * value + 1) + start;};
	/// <summary>
	/// Doubling progress gives each half its own 0..1 range. With 0, 10, 0.25 it gives 10 * 0.5 *
	/// 0.125 = 0.625.
	/// </summary>
	public static readonly EasingFunc EaseInOutCubic	= (start, end, value)	=>{value/=0.5f; end-=start; if (value < 1) return end * 0.5f * value * value * value + start; value -= 2f; return end * 0.5f * (value * value * value + 2) + start;};
	/// <summary>
	/// Mirrors EaseOutBounce by evaluating it at 1 - value and subtracting that from the distance.
	/// </summary>
	public static readonly EasingFunc EaseInBounce		= (start, end, value)	=>{end-=start; float d=1; return end - EaseOutBounce(0, end, d-value) + start;};
	/// <summary>
	/// Four parabolic pieces split at 1/2.75, 2/2.75 and 2.5/2.75. Each later piece is re-centred
	/// and lifted so the rebounds shrink, ending exactly at the distance.
	/// </summary>
	public static readonly EasingFunc EaseOutBounce		= (start, end, value)	=>{value/=1f; end-=start; if (value < (1f/2.75f))			return end*(7.5625f*value*value) + start; else if (value < (2f/2.75f)) 	{value-=(1.5f/2.75f);	return end*(7.5625f*(value)*value + 0.75f) + start;} else if (value < (2.5/2.75)) {value-=(2.25f/2.75f);	return end*(7.5625f*(value)*value + 0.9375f) + start;} else {value-=(2.625f/2.75f); return end*(7.5625f*(value)*value + 0.984375f) + start;}};
	public static readonly EasingFunc EaseInOutBounce	= (start, end, value)	=>{end-=start; float d=1; if (value < d*0.5f) return EaseInBounce(0, end, value*2) * 0.5f + start; else return EaseOutBounce(0, end, value*2-d) * 0.5f + end*0.5f + start;};
	/// <summary>
	/// With 0, 10, 0.5 this gives 2.5 * (1.35079 - 1.70158) ≈ -0.88, below start, before rising to
	/// 10.
	/// </summary>
	public static readonly EasingFunc EaseInBack		= (start, end, value)   =>{end-=start; value/=1; const float s = 1.70158f; return end*(value)*value*((s+1)*value - s) + start;};
	public static readonly EasingFunc EaseOutBack		= (start, end, value)   =>{const float s = 1.70158f; end-=start; value = (value)-1; return end*((value)*value*((s+1)*value + s) + 1) + start;};
	public static readonly EasingFunc EaseInOutBack		= (start, end, value)   =>{float s = 1.70158f; end-=start; value/=0.5f; if ((value) < 1) { s *= (1.525f); return end*0.5f*(value*value*(((s)+1)*value - s)) + start; } value-=2; s *= (1.525f); return end*0.5f*((value)*value*(((s)+1)*value + s) + 2) + start;};
}
