/*
 * Shrinks the camera viewport to a centred 16:9 area, adding bars top and bottom or at the sides
 * to fit the window.
 */
using UnityEngine;

public class CameraAspect : MonoBehaviour
{
	void Start ()
    {
        float target_aspect = 16.0f / 9.0f;
        float window_aspect = (float)Screen.width / Screen.height;
        float scale_height = window_aspect / target_aspect;
        
        Camera camera = GetComponent<Camera>();
     
        // For windows narrower than 16:9, width stays full and height shrinks; a 4:3 window gives
        // 1.333 / 1.778 = 0.75, so the view is 75% tall and starts 12.5% up.
        if (scale_height < 1.0f)
        {  
            Rect rect = camera.rect;

            rect.width = 1.0f;
            rect.height = scale_height;
            rect.x = 0;
            rect.y = (1.0f - scale_height) / 2.0f;
            
            camera.rect = rect;
        }
        else
        {
            // For wider windows, height stays full and width shrinks, e.g. a scale of 1.3125 gives
            // a width of about 0.76 centred at about 0.12.
            float scalewidth = 1.0f / scale_height;

            Rect rect = camera.rect;

            rect.width = scalewidth;
            rect.height = 1.0f;
            rect.x = (1.0f - scalewidth) / 2.0f;
            rect.y = 0;

            camera.rect = rect;
        }
    }
}
