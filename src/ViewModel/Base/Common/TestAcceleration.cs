using UnityEngine;

namespace Assets.ViewModel.Base.Common
{
	public class TestAcceleration : MonoBehaviour {

		private UILabel _label;

		// Use this for initialization
		void Start () 
		{
			// Needs a UILabel on this object; without one, Update throws.
			_label = this.GetComponent<UILabel>();

		}
		
		// Update is called once per frame
		void Update () {
			Vector3 ap = Input.acceleration;
			
			// Shows the raw accelerometer axes every frame.
			_label.text = string.Format("x: {0,1}\ny: {1,1}\nz: {2,1}", ap.x, ap.y, ap.z);
		} 
	}
}
