/*
 * Recolors this object's Renderer material, or its Light when it has no Renderer. The three
 * setters each replace one channel and keep the others, and a pointer click picks a random opaque
 * color.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ChangeColor : MonoBehaviour, IPointerClickHandler {

	void OnEnable () {

	}

	public void SetRed ( float value ) {
		OnValueChanged(value, 0);
	}

	public void SetGreen ( float value ) {
		OnValueChanged(value, 1);
	}

	public void SetBlue ( float value ) {
		OnValueChanged(value, 2);
	}

	public void OnValueChanged ( float value, int channel ) {
		Color newRGB = Color.white;

		if(GetComponent<Renderer>() != null){
			newRGB = GetComponent<Renderer>().material.color;
		}else if(GetComponent<Light>() != null){
			newRGB = GetComponent<Light>().color;
		}

		// The Color indexer maps 0, 1 and 2 to red, green and blue, so SetGreen(0.9) on (0.2, 0.5,
		// 0.8, 1) gives (0.2, 0.9, 0.8, 1). With neither component, the edited white is discarded.
		newRGB[channel] = value;
		if(GetComponent<Renderer>() != null){
			GetComponent<Renderer>().material.color = newRGB;
		}else if(GetComponent<Light>() != null){
			GetComponent<Light>().color = newRGB;
		}
	}

	public void OnPointerClick ( PointerEventData data ) {
		if(GetComponent<Renderer>() != null){
			GetComponent<Renderer>().material.color = new Color(Random.value, Random.value, Random.value, 1f);
		}else if(GetComponent<Light>() != null){
			GetComponent<Light>().color = new Color(Random.value, Random.value, Random.value, 1f);
		}
	}
}
