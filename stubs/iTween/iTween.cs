// Stand-in for the iTween 2.0 library (iTween is not rebuilt here): MoveTo/ScaleTo add an iTween component that moves or scales its object over time on the frame loop; MoveUpdate/LookUpdate damp toward a goal each call.
using System.Collections;
using UnityEngine;

/// <summary>One running move or scale on the object it sits on.</summary>
public class iTween : MonoBehaviour
{
	/// <summary>Ease curves.</summary>
	public enum EaseType
	{
		easeInSine,
		easeInOutSine,
		easeInExpo,
		linear,
		easeInBack,
	}

	const float UpdateTime = 0.05f;

	bool m_Scale;
	Hashtable m_Args;
	float m_Delay;
	float m_Time;
	float m_Elapsed;
	bool m_Local;
	EaseType m_Ease;
	Vector3 m_From;
	Vector3 m_To;
	bool m_Running;
	bool m_Paused;
	bool m_Stopped;

	/// <summary>A table of name/value pairs: Hash("position", p, "time", 2f, ...).</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	/// <summary>Moves the object to "position" over "time" (or at "speed" units a second), after "delay", with "easetype";
	/// "islocal" moves the local position; "oncomplete" is sent when done.</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, false);
	}

	/// <summary>Scales the object to "scale" like MoveTo moves it.</summary>
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, true);
	}

	/// <summary>Stops and removes every iTween on the object.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.transform.GetComponents<iTween>())
		{
			tween.m_Stopped = true;
			Destroy(tween);
		}
	}

	/// <summary>Pauses every iTween on the object (delays too).</summary>
	public static void Pause(GameObject target)
	{
		foreach (iTween tween in target.transform.GetComponents<iTween>())
		{
			tween.m_Paused = true;
		}
	}

	/// <summary>Resumes the paused iTweens on the object.</summary>
	public static void Resume(GameObject target)
	{
		foreach (iTween tween in target.transform.GetComponents<iTween>())
		{
			tween.m_Paused = false;
		}
	}

	/// <summary>Call every frame: damps the position toward "position", taking about "time" seconds (0.05 by default).</summary>
	public static void MoveUpdate(GameObject target, Hashtable args)
	{
		Transform t = target.transform;
		bool local = args["islocal"] is bool && (bool)args["islocal"];
		Vector3 goal = (Vector3)args["position"];
		float k = DampFactor(args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : UpdateTime);
		if (local)
		{
			t.localPosition = t.localPosition + (goal - t.localPosition) * k;
		}
		else
		{
			t.position = t.position + (goal - t.position) * k;
		}
	}

	/// <summary>Call every frame: turns the object toward "looktarget" (a point or a Transform), taking about "time" seconds (0.05 by default).</summary>
	public static void LookUpdate(GameObject target, Hashtable args)
	{
		Transform t = target.transform;
		object look = args["looktarget"];
		Vector3 point = look is Transform ? ((Transform)look).position : (Vector3)look;
		Vector3 dir = point - t.position;
		if (dir.sqrMagnitude < 1e-8f)
		{
			return;
		}
		float k = DampFactor(args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : UpdateTime);
		t.rotation = Quaternion.Slerp(t.rotation, Quaternion.LookRotation(dir), k);
	}

	// The part of the way a critically damped spring covers this frame when it takes about `time` to settle.
	static float DampFactor(float time)
	{
		if (time <= 0f)
		{
			return 1f;
		}
		float x = 2f / time * Time.deltaTime;
		float e = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
		return 1f - (1f + x) * e;
	}

	static void Launch(GameObject target, Hashtable args, bool scale)
	{
		foreach (iTween old in target.transform.GetComponents<iTween>())
		{
			if (old.m_Scale == scale && !old.m_Stopped)
			{
				old.m_Stopped = true;
				Destroy(old);
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween.m_Scale = scale;
		tween.m_Args = args;
		tween.m_Delay = args.ContainsKey("delay") ? System.Convert.ToSingle(args["delay"]) : 0f;
		tween.m_Local = args["islocal"] is bool && (bool)args["islocal"];
		tween.m_Ease = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
		object goal = args[scale ? "scale" : "position"];
		tween.m_To = goal is Transform ? (scale ? ((Transform)goal).localScale : ((Transform)goal).position) : (Vector3)goal;
	}

	Vector3 Current
	{
		get { return m_Scale ? transform.localScale : (m_Local ? transform.localPosition : transform.position); }
		set
		{
			if (m_Scale)
			{
				transform.localScale = value;
			}
			else if (m_Local)
			{
				transform.localPosition = value;
			}
			else
			{
				transform.position = value;
			}
		}
	}

	void Update()
	{
		if (m_Stopped || m_Paused)
		{
			return;
		}
		float delta = Time.deltaTime;
		if (!m_Running)
		{
			m_Delay -= delta;
			if (m_Delay > 0f)
			{
				return;
			}
			m_Running = true;
			m_From = Current;
			if (m_Args.ContainsKey("speed"))
			{
				float speed = System.Convert.ToSingle(m_Args["speed"]);
				m_Time = speed > 0f ? Vector3.Distance(m_From, m_To) / speed : 0f;
			}
			else
			{
				m_Time = m_Args.ContainsKey("time") ? System.Convert.ToSingle(m_Args["time"]) : 1f;
			}
			delta = -m_Delay;
		}
		m_Elapsed += delta;
		float t = m_Time > 0f ? Mathf.Min(1f, m_Elapsed / m_Time) : 1f;
		float f = Ease(m_Ease, t);
		Current = new Vector3(m_From.x + (m_To.x - m_From.x) * f, m_From.y + (m_To.y - m_From.y) * f, m_From.z + (m_To.z - m_From.z) * f);
		if (t >= 1f)
		{
			m_Stopped = true;
			Destroy(this);
			SendComplete();
		}
	}

	void SendComplete()
	{
		string method = m_Args["oncomplete"] as string;
		if (string.IsNullOrEmpty(method))
		{
			return;
		}
		GameObject receiver = m_Args["oncompletetarget"] as GameObject;
		if (receiver == null)
		{
			receiver = gameObject;
		}
		if (m_Args.ContainsKey("oncompleteparams"))
		{
			receiver.SendMessage(method, m_Args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		}
	}

	static float Ease(EaseType ease, float t)
	{
		switch (ease)
		{
			case EaseType.easeInSine: return 1f - (float)System.Math.Cos(t * System.Math.PI / 2);
			case EaseType.easeInOutSine: return 0.5f * (1f - (float)System.Math.Cos(t * System.Math.PI));
			case EaseType.easeInExpo: return t <= 0f ? 0f : (float)System.Math.Pow(2, 10 * (t - 1));
			case EaseType.easeInBack: return t * t * (2.70158f * t - 1.70158f);
		}
		return t;
	}
}
