using UnityEngine;

/* 
 * CompoundControls
 * 
 * A class that includes small methods for the implementation of Unity Compound
 * GUI elements. These methods are exterior to the user interfaces they are intended
 * for and so, if a controller-based control method is not found to be perfect, can
 * simply be replaced.
 * 
 */


public class CompoundControls : MonoBehaviour {
		
	//Method to display and operate a Unity horizontal slider with a label attached to it
	public static float LabelSlider(Rect screenRect, float sliderValue, float sliderMaxValue, string labelText) {
		GUI.Label(screenRect, labelText);
		// The slider is drawn one rect-width to the right of the label with the same size, so size
		// the rect for the label alone. Its range is always 0 to sliderMaxValue.
		screenRect.x += screenRect.width;
		sliderValue = GUI.HorizontalSlider(screenRect, sliderValue, 0.0f, sliderMaxValue);
		return sliderValue;
	}
	public static float LabelSlider(Rect screenRect, float sliderValue, float sliderMaxValue, string labelText, GUIStyle slider, GUIStyle thumb){
		GUI.Label(screenRect, labelText);
		screenRect.x += screenRect.width;
		sliderValue = GUI.HorizontalSlider(screenRect, sliderValue, 0.0f, sliderMaxValue, slider, thumb);
		return sliderValue;
	}
}
