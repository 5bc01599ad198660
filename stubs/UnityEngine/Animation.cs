// Stand-in for Unity's engine legacy Animation: no engine here. Nothing is animated; the clip states keep time,
// weight and playing state, advanced each frame by EngineLoop.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		// Unity reads the length from the clip's keys; here it is set by whoever makes the clip (1 s by default).
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationClip() { length = 1f; }
	}

	public sealed class AnimationState
	{
		internal float m_TargetWeight, m_FadeSpeed;
		internal bool m_Stopping;

		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public bool enabled { get; set; }
		public float weight { get; set; }
		public float speed { get; set; }
		public float time { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	public sealed class Animation : Behaviour
	{
		[SerializeField] AnimationClip m_Clip;
		[SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
		public bool playAutomatically = true;
		[SerializeField] WrapMode m_WrapMode;
		Dictionary<string, AnimationState> m_States;
		readonly List<KeyValuePair<string, float>> m_Queued = new List<KeyValuePair<string, float>>();
		bool m_AutoPlayed;

		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; if (value != null && GetState(value.name) == null) AddClip(value, value.name); } }
		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; foreach (AnimationState s in States.Values) s.wrapMode = value; } }

		Dictionary<string, AnimationState> States
		{
			get
			{
				if (m_States != null) return m_States;
				m_States = new Dictionary<string, AnimationState>();
				foreach (AnimationClip c in m_Clips) if (c != null) NewState(c, c.name);
				if (m_Clip != null && !m_States.ContainsKey(m_Clip.name)) NewState(m_Clip, m_Clip.name);
				return m_States;
			}
		}
		AnimationState NewState(AnimationClip c, string name)
		{
			AnimationState s = new AnimationState { name = name, clip = c, speed = 1f, wrapMode = m_WrapMode != WrapMode.Default ? m_WrapMode : c.wrapMode };
			m_States[name] = s;
			return s;
		}
		AnimationState GetState(string name)
		{
			AnimationState s;
			return name != null && States.TryGetValue(name, out s) ? s : null;
		}

		public AnimationState this[string name] { get { return GetState(name); } }
		public AnimationClip GetClip(string name) { AnimationState s = GetState(name); return s != null ? s.clip : null; }
		public void AddClip(AnimationClip c, string newName)
		{
			AnimationClip named = c;
			if (c.name != newName) named = new AnimationClip { name = newName, length = c.length, wrapMode = c.wrapMode };
			m_Clips.RemoveAll(x => x != null && x.name == newName);
			m_Clips.Add(named);
			if (m_States != null) NewState(named, newName);
		}

		public bool isPlaying { get { foreach (AnimationState s in States.Values) if (s.enabled) return true; return false; } }
		public bool IsPlaying(string name) { AnimationState s = GetState(name); return s != null && s.enabled; }

		public bool Play() { return m_Clip != null && Play(m_Clip.name); }
		public bool Play(string animation)
		{
			AnimationState target = GetState(animation);
			if (target == null) { Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			// Every other state stops and rewinds, because no layers are kept; Unity's default
			// play mode stops only the states on the same layer.
			foreach (AnimationState s in States.Values)
				if (s != target) { s.enabled = false; s.weight = 0f; s.time = 0f; }
			if (!target.enabled) target.time = 0f;
			target.enabled = true;
			target.weight = target.m_TargetWeight = 1f;
			target.m_Stopping = false;
			return true;
		}

		public void CrossFade(string animation) { CrossFade(animation, 0.3f); }
		public void CrossFade(string animation, float fadeLength)
		{
			AnimationState target = GetState(animation);
			if (target == null) { Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!"); return; }
			if (fadeLength <= 0f) { Play(animation); return; }
			foreach (AnimationState s in States.Values)
				if (s != target && s.enabled)
				{
					s.m_TargetWeight = 0f; s.m_FadeSpeed = 1f / fadeLength; s.m_Stopping = true;
				}
			if (!target.enabled) { target.time = 0f; target.weight = 0f; }
			target.enabled = true;
			target.m_Stopping = false;
			target.m_TargetWeight = 1f;
			target.m_FadeSpeed = 1f / fadeLength;
		}

		public AnimationState CrossFadeQueued(string animation) { return CrossFadeQueued(animation, 0.3f); }
		// plays once the playing states have finished (a looping state never does)
		public AnimationState CrossFadeQueued(string animation, float fadeLength)
		{
			AnimationState target = GetState(animation);
			if (target == null) return null;
			if (!isPlaying) CrossFade(animation, fadeLength);
			else m_Queued.Add(new KeyValuePair<string, float>(animation, fadeLength));
			// The named state itself is returned and later played, whereas Unity returns a new
			// copy of it made for the queued play.
			return target;
		}

		public void Stop()
		{
			m_Queued.Clear();
			foreach (AnimationState s in States.Values) { s.enabled = false; s.time = 0f; s.weight = 0f; }
		}
		public void Stop(string name)
		{
			AnimationState s = GetState(name);
			if (s != null) { s.enabled = false; s.time = 0f; s.weight = 0f; }
		}

		// one frame of time for the playing states
		internal void Tick(float dt)
		{
			// Auto-play waits for the first Tick, so isPlaying stays false until then, whereas
			// Unity starts the default clip when the object starts.
			if (!m_AutoPlayed) { m_AutoPlayed = true; if (playAutomatically && m_Clip != null && !isPlaying) Play(); }
			foreach (AnimationState s in new List<AnimationState>(States.Values))
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				if (s.weight != s.m_TargetWeight) s.weight = Mathf.MoveTowards(s.weight, s.m_TargetWeight, s.m_FadeSpeed * dt);
				if (s.m_Stopping && s.weight <= 0f) { s.enabled = false; s.time = 0f; s.m_Stopping = false; continue; }
				WrapMode w = s.wrapMode;
				if ((w == WrapMode.Once || w == WrapMode.Default) && s.time >= s.length) { s.enabled = false; s.time = 0f; }
				else if (w == WrapMode.ClampForever && s.time > s.length) s.time = s.length;
			}
			if (m_Queued.Count > 0 && !isPlaying)
			{
				KeyValuePair<string, float> q = m_Queued[0];
				m_Queued.RemoveAt(0);
				CrossFade(q.Key, q.Value);
			}
		}
	}
}
