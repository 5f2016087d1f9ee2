/*
 * Grabs one Vuforia camera frame in RGB888 and copies it into a shared full-frame texture. It then
 * crops the Size region from the bottom-left corner into a new texture shown on this object's
 * renderer. Finally it disables itself so the grab happens once.
 */
using UnityEngine;
using Vuforia;
using UnityEngine;

public class ARTextureGrabber : MonoBehaviour {

    public Vector2 Point, Size;
    public static Texture2D texture;
    public Texture2D texture2;

    // Use this for initialization
    public void Awake () {

        // Registers RGB888 with the flag both false and true, because Update requests the camera
        // image in that format.
        CameraDevice.Instance.SetFrameFormat(Image.PIXEL_FORMAT.RGB888, false);
        CameraDevice.Instance.SetFrameFormat(Image.PIXEL_FORMAT.RGB888, true);
    }

    // Update is called once per frame
    public void Update () {
        Image Ramka = CameraDevice.Instance.GetCameraImage(Image.PIXEL_FORMAT.RGB888);

        if (Ramka != null) {
            // The static texture is sized from the first frame and then shared by every instance.
            if (ARTextureGrabber.texture == null) ARTextureGrabber.texture = new Texture2D(Ramka.Width, Ramka.Height);
            texture2 = new Texture2D((int)Size.x, (int)Size.y);
            Ramka.CopyToTexture(ARTextureGrabber.texture);
            Color[] pixels = ARTextureGrabber.texture.GetPixels(0, 0, (int)Size.x, (int)Size.y);
            texture2.SetPixels(pixels);
            texture2.Apply();
            GetComponent<Renderer>().material.mainTexture = texture2;
            // Disabling the component stops Update, so later frames are not copied.
            enabled = false;
        }
	}
}
