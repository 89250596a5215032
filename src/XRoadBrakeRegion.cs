/*
 * Sets its collider up as a trigger on the Region layer with the Brake tag, and makes any mesh
 * renderer translucent green with no shadows or probes. ExecuteInEditMode makes this setup run in
 * the editor too.
 */
using UnityEngine;

//A region which will constrain the car's Max Speed
[ExecuteInEditMode()]
[RequireComponent(typeof(Collider))]
public class XRoadBrakeRegion : MonoBehaviour {


	public	float	maxSpeedKPH = 80;



	Collider	co = null;

	private	void	Start () {
		co = GetComponent<Collider>();
		co.isTrigger = true;
		gameObject.layer = LayerMask.NameToLayer("Region");
		gameObject.tag = "Brake";
		
		MeshRenderer mr = GetComponent<MeshRenderer>();
		if ( mr != null ) {
			mr.receiveShadows = false;
			mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			mr.useLightProbes = false;
			mr.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
			// Changing the shared material alters every renderer that uses the same material, not
			// just this region.
			mr.sharedMaterial.shader = Shader.Find ("X/Transparent/Diffuse");
			mr.sharedMaterial.color = new Color(0,1,0,0.5f);
		
		}

	}
	
}
