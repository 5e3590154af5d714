// Stand-in for HOTween v1's Holoville.HOTween.Core.Easing (HOTween is not rebuilt here): the ease equations the tweens use.
namespace Holoville.HOTween.Core.Easing
{
	/// <summary>Quadratic ease: the value at a time, from a start value changing by changeValue over duration.</summary>
	public static class Quad
	{
		public static float EaseIn(float time, float startValue, float changeValue, float duration)
		{
			time /= duration;
			return changeValue * time * time + startValue;
		}

		public static float EaseOut(float time, float startValue, float changeValue, float duration)
		{
			time /= duration;
			return -changeValue * time * (time - 2f) + startValue;
		}
	}
}
