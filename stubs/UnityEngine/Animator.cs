// Stand-in for the Unity engine: plays animation states. No clips or controllers ship: it keeps the
// state it is told to play, and its controller has no parameters to set.
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private string _state = string.Empty;

		/// <summary>The parameters of the animator's controller; no controllers ship, so there are none.</summary>
		public AnimatorControllerParameter[] parameters { get { return new AnimatorControllerParameter[0]; } }

		public int parameterCount { get { return parameters.Length; } }

		public void Play(string stateName)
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

		public void SetTrigger(string name) { }
		public void ResetTrigger(string name) { }
		public void SetBool(string name, bool value) { }
		public void SetInteger(string name, int value) { }
	}
}
