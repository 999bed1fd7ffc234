// Stand-in for the Unity engine: plays animation states (no clips ship; it keeps the state it is
// told to play and its parameters).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
		private string _state = string.Empty;

		public float speed { get; set; } = 1f;

		/// <summary>The parameters of the animator's controller; no controllers ship, so there are none.</summary>
		public AnimatorControllerParameter[] parameters { get { return new AnimatorControllerParameter[0]; } }

		public int parameterCount { get { return parameters.Length; } }

		public void Play(string stateName)
		{
			Play(stateName, -1, float.NegativeInfinity);
		}

		public void Play(string stateName, int layer)
		{
			Play(stateName, layer, float.NegativeInfinity);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			_state = stateName ?? string.Empty;
		}

		/// <summary>Plays the state whose name hashes to stateNameHash (a name this animator or a state info hashed before).</summary>
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			string name = AnimatorStateInfo.NameOfHash(stateNameHash);
			if (name != null) _state = name;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(_state);
		}

		public void SetTrigger(string name) { _parameters[name] = true; }
		public void ResetTrigger(string name) { _parameters.Remove(name); }
		public void SetBool(string name, bool value) { _parameters[name] = value; }
		public bool GetBool(string name) { object v; return _parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
		public void SetInteger(string name, int value) { _parameters[name] = value; }
		public int GetInteger(string name) { object v; return _parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }
		public void SetFloat(string name, float value) { _parameters[name] = value; }
		public float GetFloat(string name) { object v; return _parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
	}
}
