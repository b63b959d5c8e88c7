using UnityEngine;

/// <summary>
/// Shared entry point: holds the registered managers and the easing, angle, modulo and random
/// helpers the games use.
/// </summary>
public static class HQ
{
	public static CameraController camController;
	public static CameraInfluencer camInfluencer;

	public static ManagerControls controls;
	public static Loading loading;
	public static ManagerMain main;
	public static ManagerDefault managerDefault;
	public static ManagerGen gen;
	public static ManagerEffects effects;
	public static ManagerSound sound;

	/// <summary>
	/// The preload roots, each registered by its own Awake.
	/// </summary>
	public static class Preloads
	{
		public static GamePreloaded Game;
		public static EffectsPreloaded Effects;
	}

	/// Empty until a scene is remembered; ManagerDefault then loads it instead of its first scene.
	public static string previousScene = "";
	/// Frames left before ManagerDefault writes the saves; 0 means no save is pending.
	public static int saveFrameCountDown;
	/// Set by the first ResolutionInit, so the window mode is applied only once per run.
	public static bool resolutionSet;

	/// The seed ResetRandomSeed puts UnityEngine.Random back to.
	const int fixedRandomSeed = 0;

	static int startupScreenWidth;
	static int startupScreenHeight;
	static bool startupFullScreen;

	static HQ()
	{
		// Captured the first time HQ is touched, which is before any startup resolution change.
		startupScreenWidth = Screen.width;
		startupScreenHeight = Screen.height;
		startupFullScreen = Screen.fullScreen;
	}

	/// <summary>
	/// Puts the screen back to the size (and full screen state) it had when HQ was first used.
	/// </summary>
	public static void ApplyStartupScreenSize()
	{
		Screen.SetResolution(startupScreenWidth, startupScreenHeight, startupFullScreen);
	}

	/// <summary>
	/// Re-seeds UnityEngine.Random with one fixed seed, so the picks made after it repeat on every
	/// call.
	/// </summary>
	public static void ResetRandomSeed()
	{
		Random.InitState(fixedRandomSeed);
	}

	/// <summary>
	/// An int in [min, max) decided by seed alone, leaving UnityEngine.Random untouched.
	/// </summary>
	public static int RandomRange(int min, int max, int seed)
	{
		return new System.Random(seed).Next(min, max);
	}

	/// <summary>
	/// Modulo that stays in [0, n) for negative values too, e.g. Mod(-1, 4) is 3. n must be
	/// positive.
	/// </summary>
	public static int Mod(int value, int n)
	{
		int result = value % n;

		return result < 0 ? result + n : result;
	}

	/// <summary>
	/// Float modulo in [0, n), e.g. Mod(-30, 90) is 60. n must be positive.
	/// </summary>
	public static float Mod(float value, float n)
	{
		float result = value % n;

		if (result < 0) { result += n; }

		// A tiny negative value plus n can round up to n itself.
		if (result >= n) { result = 0; }

		return result;
	}

	/// <summary>
	/// The angle in degrees from a to b, negative when a × b points away from normal.
	/// </summary>
	public static float SignedAngleBetween(Vector3 a, Vector3 b, Vector3 normal)
	{
		float angle = Vector3.Angle(a, b);
		float sign = Mathf.Sign(Vector3.Dot(normal, Vector3.Cross(a, b)));

		return angle * sign;
	}

	/// <summary>
	/// One step of (distance * mult + linear) * Time.deltaTime from current toward target; returns
	/// target exactly once the step would reach or pass it.
	/// </summary>
	public static float EaseFloat(float current, float target, float mult, float linear)
	{
		float distance = Mathf.Abs(target - current);
		float step = (distance * mult + linear) * Time.deltaTime;

		if (step >= distance) { return target; }

		return current + Mathf.Sign(target - current) * step;
	}

	public static Vector2 EaseVector2(Vector2 current, Vector2 target, float mult, float linear)
	{
		return EaseVector2(current, target, mult, linear, Time.deltaTime);
	}

	/// <summary>
	/// EaseVector3 in the plane, with an explicit deltaTime.
	/// </summary>
	public static Vector2 EaseVector2(Vector2 current, Vector2 target, float mult, float linear, float deltaTime)
	{
		return EaseVector3(current, target, mult, linear, deltaTime);
	}

	public static Vector3 EaseVector3(Vector3 current, Vector3 target, float mult, float linear)
	{
		return EaseVector3(current, target, mult, linear, Time.deltaTime);
	}

	/// <summary>
	/// Same as EaseFloat along the straight line to target, with an explicit deltaTime.
	/// </summary>
	public static Vector3 EaseVector3(Vector3 current, Vector3 target, float mult, float linear, float deltaTime)
	{
		Vector3 difference = target - current;
		float distance = difference.magnitude;
		float step = (distance * mult + linear) * deltaTime;

		if (step >= distance) { return target; }

		return current + difference / distance * step;
	}

	/// <summary>
	/// Penner's easing curves: each gives start at time 0 and end at time = duration. Time is
	/// clamped to [0, duration], and a duration of 0 or less gives end.
	/// </summary>
	public static class MathEasing
	{
		public enum types
		{
			Linear,
			ExpoEaseIn,
			ExpoEaseOut,
			SineEaseInOut
		}

		public static float CalculateEase(types type, float start, float end, float time, float duration)
		{
			switch (type)
			{
				case types.ExpoEaseIn:
					return ExpoEaseIn(start, end, time, duration);
				case types.ExpoEaseOut:
					return ExpoEaseOut(start, end, time, duration);
				case types.SineEaseInOut:
					return SineEaseInOut(start, end, time, duration);
				default:
					return Linear(start, end, time, duration);
			}
		}

		public static float ExpoEaseOut(float start, float end, float time, float duration)
		{
			if (time >= duration) { return end; }
			if (time <= 0) { return start; }

			return (end - start) * (1f - Mathf.Pow(2f, -10f * time / duration)) + start;
		}

		public static float SineEaseInOut(float start, float end, float time, float duration)
		{
			if (time >= duration) { return end; }
			if (time <= 0) { return start; }

			return -(end - start) / 2f * (Mathf.Cos(Mathf.PI * time / duration) - 1f) + start;
		}

		static float Linear(float start, float end, float time, float duration)
		{
			if (time >= duration) { return end; }
			if (time <= 0) { return start; }

			return (end - start) * time / duration + start;
		}

		static float ExpoEaseIn(float start, float end, float time, float duration)
		{
			if (time >= duration) { return end; }
			if (time <= 0) { return start; }

			return (end - start) * Mathf.Pow(2f, 10f * (time / duration - 1f)) + start;
		}
	}
}
