// Stand-in for Unity's UnityEngine.Screen (the engine is not rebuilt here): the screen size the host set (Host.ScreenWidth/ScreenHeight).
namespace UnityEngine
{
	/// <summary>
	/// The device screen in pixels.
	/// </summary>
	public static class Screen
	{
		public static int width { get { return Host.ScreenWidth; } }
		public static int height { get { return Host.ScreenHeight; } }
	}
}
