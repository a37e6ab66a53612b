/*
 * Scales the camera's orthographic size or field of view up by how much narrower the screen is
 * than the minimum aspect from Constants, rerunning on enable, in edit mode and after inspector
 * edits.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraAdjustByAspect : MonoBehaviour
	{
	public float minFieldOfView = 38;

	private void OnEnable()
		{
		Camera cam = GetComponent<Camera>();
		// The viewport is reset to full first, so pixelRect measures the whole screen.
		cam.rect = new Rect(0, 0, 1, 1);
		Rect pixelRect = cam.pixelRect;
		float screenWidth = pixelRect.width;
		float screenHeight = pixelRect.height;
		
		float screenAspectWidthHeight = screenWidth / screenHeight;
		
		float targetScreenAspectWidthHeight = SingletonPersistent<Constants>.Instance.minimumScreenAspectWidth / SingletonPersistent<Constants>.Instance.minimumScreenAspectHeight;

		float aspectRatioDifference = targetScreenAspectWidthHeight / screenAspectWidthHeight; // we want to increase the zoom by this much
		
		// Wider screens keep factor 1; a 1.0 screen against a 1.33 target gives 1.33, so FOV 38
		// becomes about 50.7.
		aspectRatioDifference = Mathf.Max(aspectRatioDifference, 1);
		
		if (cam.orthographic)
			{
			cam.orthographicSize = 1 * aspectRatioDifference; // almost fits to camera view.
			}
		else
			{
			cam.fieldOfView = minFieldOfView * aspectRatioDifference;  // almost fits to camera view
			}
		}
		
	private void OnValidate()
		{
		OnEnable();
		}
	}
