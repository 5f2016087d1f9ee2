/*
 * Renders the scene on the CPU into a texture shown on a plane. Start waits two seconds and
 * renders once, and Renderer repeats the render every second while the object exists. Each pixel
 * casts a camera ray. Hits are shaded red, using ambient plus diffuse light from each unshadowed
 * light. Results are written into Colors and then uploaded to the texture.
 */
using UnityEngine;
using System.Collections;

public partial class RayTrace : MonoBehaviour {
	public float Resolution;
	public Color32[] Colors;
	public Texture2D screen;
	public Light[] lights;
	public IEnumerator Start(){
		screen  =new Texture2D(1,1);
		Colors = new Color32[1];
		plane.GetComponent<Renderer>().material.mainTexture = screen;
		yield return new WaitForSeconds(2);
		Render();
	}

	public IEnumerator Renderer(){
		while(this.gameObject){
			Render();
			yield return new WaitForSeconds(1);
		}
	}
	public void Render(){
		// Output size is the screen scaled by Resolution: 800x600 at 0.25 gives 200x150, and the
		// plane is scaled to 20x15.
		int width  = (int)(Screen.width * Resolution);
		int height = (int)(Screen.height * Resolution);
		if(screen == null || screen.width!=width || screen.height !=height){
            screen.Resize(width, height);
			Colors = new Color32[width*height];
			plane.transform.localScale = new Vector3 (width/10.0f, height/10.0f, 1);

		}
		Camera camera = GetComponent<Camera>();
		for(int x=0;x<width; x++)
		{
			for(int y=0;y<height; y++)
			{
				Color32 pixel = Color.black;

				// Dividing by Resolution maps a texture pixel back to screen coordinates: at 0.25,
				// x 10 becomes 40.
				Ray ray = camera.ScreenPointToRay(new Vector3(x/Resolution, y/Resolution, 0));
				RaycastHit hit;


				if (Physics.Raycast(ray, out hit))
				{
					float intesity = 0.2f;  // начальная интенсивность
					pixel = Color.red;
					foreach(Light light in lights){
						Ray ray2nlight = new Ray(hit.point,(light.transform.position-hit.point).normalized);
						RaycastHit hitShadow;
						// Any hit closer than the light shadows the point, so that light adds
						// nothing.
						if (Physics.Raycast(ray2nlight, out hitShadow, Vector3.Distance(hit.point, light.transform.position)))
						{
							//shadow
						}else{
							// Each visible light adds the cosine between normal and light
							// direction: at 60 degrees that is 0.5, giving 0.7 with the 0.2
							// ambient. The total is capped at 1.
							float lightNormalCos =Mathf.Max(0,Vector3.Dot(hit.normal, ray2nlight.direction));
							intesity+=lightNormalCos;
						}
					}
					if(intesity>1)
					   intesity =1;
					pixel.r= (byte)(pixel.r*intesity);
					pixel.g = (byte)(pixel.g*intesity);
					pixel.b = (byte)(pixel.b*intesity);					           
				} 
				// Row-major, with y counting rows from the bottom, the order SetPixels32 expects.
				Colors[y*width+x] = pixel;
			}
		}
		screen.SetPixels32(Colors);
		screen.Apply();
	}	   
}
