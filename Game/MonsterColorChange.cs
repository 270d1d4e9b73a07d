using UnityEngine;

public class MonsterColorChange : MonoBehaviour
{
	Renderer[] OwnRender;
	float time;



	// Use this for initialization
	void Start ()
	{
			
			if(transform.GetComponentInChildren<Renderer >()!=null)
			{
				OwnRender=this.transform.GetComponentsInChildren<SkinnedMeshRenderer>(); 
				for(int i=0;i<OwnRender.Length;i++)
				{
					OwnRender[i].sharedMaterial.shader=Shader.Find("Castle/ColorMix"); 
					OwnRender[i].material.SetColor("_Color",new Color(1,1,1)); 
				}
				time =255;
			}
	}
	
	// Update is called once per frame
	 void Update ()
	{
		if(time<0)
			return;
		// Brightness drops by 13 out of 255 per frame, not per second, so the fade-in lasts about
		// 20 frames. For example, 255 then 242 gives a colour value of about 0.95.
		time-=20*0.65f;
		if(time<0)
		{
				// When the fade ends the colour is set to black and this component removes itself.
				for(int i=0;i<OwnRender.Length;i++)
					OwnRender[i].material.color =new Color(0,0,0);
				Destroy(GetComponent<MonsterColorChange>());
			
		}
		else
		if(OwnRender!=null)
		{
				for(int i=0;i<OwnRender.Length;i++)
					OwnRender[i].material.color =new Color(time/255,time/255,time/255);				

		}
	}
}
