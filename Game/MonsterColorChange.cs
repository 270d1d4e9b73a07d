/*
 * Flashes a unit's skinned meshes white with a custom shader, fades them to black over the
 * following frames, and then removes itself.
 */
using UnityEngine;

public class MonsterColorChange : MonoBehaviour
{
	Renderer[] OwnRender;
	float brightness;



	// Use this for initialization
	void Start ()
	{
			
			// The check looks for any Renderer, but only SkinnedMeshRenderers are collected.
			if(transform.GetComponentInChildren<Renderer >()!=null)
			{
				OwnRender=this.transform.GetComponentsInChildren<SkinnedMeshRenderer>(); 
				for(int i=0;i<OwnRender.Length;i++)
				{
					OwnRender[i].sharedMaterial.shader=Shader.Find("Castle/ColorMix"); 
					OwnRender[i].material.SetColor("_Color",new Color(1,1,1)); 
				}
				brightness =255;
			}
	}
	
	// Update is called once per frame
	 void Update ()
	{
		if(brightness<0)
			return;
		// The fade is counted in frames, not time: it drops 13 per frame from 255, so frame 20
		// reaches -5, sets the meshes black and ends the fade.
		brightness-=20*0.65f;
		if(brightness<0)
		{
				for(int i=0;i<OwnRender.Length;i++)
					OwnRender[i].material.color =new Color(0,0,0);
				Destroy(GetComponent<MonsterColorChange>());
			
		}
		else
		if(OwnRender!=null)
		{
				for(int i=0;i<OwnRender.Length;i++)
					OwnRender[i].material.color =new Color(brightness/255,brightness/255,brightness/255);				

		}
	}
}
