/*
 * Whenever the widget renders, sets this renderer's render queue to the widget material's queue
 * plus Adder, in the editor as well as in play.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticleUI : MonoBehaviour
{
	public UIWidget DepthWidget;
	public int Adder;

	public void Awake(){
		if (DepthWidget == null)
			DepthWidget = GetComponent<UIWidget>();

		if (DepthWidget)
		{
			var rndr = GetComponent<Renderer>();
			DepthWidget.onRender += delegate(Material mat) {
				if(!Application.isPlaying){
					// In the editor the shared material is edited, since Renderer.material would
					// create a per-object material copy.
					if(rndr && rndr.sharedMaterial)
						rndr.sharedMaterial.renderQueue = mat.renderQueue + Adder;
				}else{
					if(rndr && rndr.material)
						rndr.material.renderQueue = mat.renderQueue + Adder;
				}
			};
		}
	}

}
