using UnityEngine;

public class Skill : MonoBehaviour
{
		public UISlider slider; 
		public float max_time;
		private float now_time; 

		void Start ()
		{
				now_time = max_time;
		}

		// Update is called once per frame
		void Update ()
		{
				now_time -= Time.deltaTime;
				// Runs from 1 downward and drops below 0 after max_time; it never refills.
				slider.sliderValue = now_time / max_time;
		}
}
