/*
 * Shows materials on the renderer in random order without repeats, then swaps the used and unused
 * lists to start a new round. From the second change on, each change records the time, and
 * IsHidden is true for 0.1 s afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadingAnimation : MasterBehaviour
{
	public Material[] Materials;

	public List<Material> materialList;
	public List<Material> usedMaterialList;

	private float lastHidden;

	private int count;

	public override void Init()
	{
		// Starting far in the past keeps IsHidden false until a change is recorded.
		lastHidden = -100;
		count = 0;
	}

	public override void Setup()
	{
		materialList = new List<Material>(Materials);
		usedMaterialList = new List<Material>();

		changeMaterial();
	}

	public void changeMaterial ()
	{
		if (materialList.Count > 0) {
			int index = Random.Range (0, materialList.Count);
			Material material = materialList [index];
			GetComponent<Renderer> ().material = material;

			usedMaterialList.Add (material);
			materialList.Remove (material);
		}

		// With three materials, the third pick empties the list and the swap refills it; with
		// none, the two empty lists just swap on each call.
		if (materialList.Count == 0) {
			List<Material> tmp = materialList;
			materialList = usedMaterialList;
			usedMaterialList = tmp;
		}
			
		count++;
		// The first change, made from Setup, does not count toward IsHidden.
		if (count >= 2)
			lastHidden = Time.time;
	}

	public bool IsHidden ()
	{
		return Time.time - lastHidden < 0.1f;
	}
}
