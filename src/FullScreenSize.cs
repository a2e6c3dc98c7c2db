/*
 * Stretches the attached GUITexture's pixel inset to the screen's width and height at start and on
 * every frame, keeping its offset.
 */
using UnityEngine;

public class FullScreenSize : MonoBehaviour
{
	private GUITexture texture;
	
	private void Start() {
		texture = GetComponent<GUITexture>();
		RefreshSize();
	}
	
	private void Update() {
		RefreshSize();
	}
	
	private void RefreshSize() {
		Rect rect = texture.pixelInset;
		rect.width = Screen.width;
		rect.height = Screen.height;
		texture.pixelInset = rect;
	}
}
