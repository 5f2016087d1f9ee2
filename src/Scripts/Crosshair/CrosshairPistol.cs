using UnityEngine;
using Quavafen.Common.Extention;

public class CrosshairPistol : Crosshair {
	
	
	public override void  OnFire(ref Transform targetTrasnform, ref Vector3 target) {
		iTween.ScaleTo(Scaler.gameObject, new Vector3(1.4f, 1.4f, 1.4f), 0.1f);
		iTween.ScaleTo(Scaler.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.1f, "delay", 0.1f));
	}
}
