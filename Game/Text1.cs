/*
 * A debug overlay. It measures frames per second over windows of f_UpdateInterval seconds. On a
 * touch or left click it appends the pointer position and the names of descendants up to six
 * levels below this transform to FileName2.txt, and the current FPS to FileName3.txt. Pressing
 * Menu or F1 rewrites FileName.txt with a line-per-name hierarchy list. OnGUI shows two 0/1 flags,
 * the last pointer point and the FPS. Init deletes and recreates all three files under
 * persistentDataPath, so each run starts with empty logs.
 */
using UnityEngine;
using System.IO;
using System;

public class Text1 : MonoBehaviour {

	/// <summary>
	/// Length in seconds of each FPS averaging window; a larger value smooths the reading but
	/// updates it less often.
	/// </summary>
	public float f_UpdateInterval=0.5f;

	/// <summary>
	/// 0 or 1 flags shown in the overlay: set on press and cleared on release, or on Menu/F1 key up
	/// for the second.
	/// </summary>
	private int DianjiXinxiShow=0;
	private int KongjianZuangtaiShow=0;
	private  string KongjianZuangtai=string.Empty;
	private  string DianjiXinxi=string.Empty;
	private int TouchX=0;
	private int TouchY=0;

	/// <summary>
	/// Start time of the current FPS window, set from realtimeSinceStartup so it is unaffected by
	/// time scale.
	/// </summary>
	private 	 float f_LastInterval;  // Last interval end time
	private int i_Frames=0;   // Frames over current interval
	private  float f_Fps;  // Fps

	
	
	
	// Use this for initialization
	void Start () {
		Init ();
	}
	
	void Init()
	{
		DeleteFile (Application.persistentDataPath, "FileName2.txt");
		
		MyCreatFile (Application.persistentDataPath, "FileName2.txt");

		DeleteFile (Application.persistentDataPath, "FileName.txt");
		
		MyCreatFile (Application.persistentDataPath, "FileName.txt");
		
		print ("Path: " + Application.persistentDataPath);
		
		f_LastInterval = Time.realtimeSinceStartup;
		
		i_Frames = 0;
		
		DeleteFile (Application.persistentDataPath, "FileName3.txt");
		
		MyCreatFile (Application.persistentDataPath, "FileName3.txt");
		
	}
	
	void OnGUI()
	{

		// Label x positions use integer width/4 scaled by 0, 1.2, 2.2 and 3. On an 800-pixel-wide
		// screen that gives 0, 240, 440 and 600, each label 1/2.1 of the width wide.
		GUI.Label (new Rect (0,0,Screen.width/(2.1f),Screen.height),"KongjianZuangtai: "+KongjianZuangtaiShow);
		
		GUI.Label (new Rect (Screen.width/4*1.2f,0,Screen.width/(2.1f),Screen.height),"DianjiXinxi: "+DianjiXinxiShow);
		
		GUI.Label (new Rect (Screen.width/4*2.2f,0,Screen.width/(2.1f),Screen.height),"X: "+TouchX+" Y:"+TouchY);
		
		GUI.Label (new Rect (Screen.width/4*3,0,Screen.width/(2.1f),Screen.height),"FPS:"+f_Fps.ToString("f2"));
		
	}
	
	// Update is called once per frame
	void Update () {
		
		i_Frames++;
		
		// Example: 31 frames counted and 0.52 s elapsed gives an FPS of about 59.6, then the
		// counter and window restart.
		if(Time.realtimeSinceStartup>f_LastInterval+f_UpdateInterval)
		{
			f_Fps=i_Frames/(Time.realtimeSinceStartup-f_LastInterval);
			i_Frames=0;
			
			f_LastInterval=Time.realtimeSinceStartup;

		}
		
		// This first block only logs FPS on press; the same touch or click is handled again in the
		// chain below.
		if (Input.touchCount > 0) {
			
			Touch oneFingerTouch = Input.GetTouch (0);
			switch (oneFingerTouch.phase) {
				
				//手指按下时执行
			case TouchPhase.Began:

				WriteIntoFile (Application.persistentDataPath, "FileName3.txt",  "FPS:"+f_Fps.ToString("f2"));
				
				break;
				
				//手指抬起的执行
			case TouchPhase.Ended:
				break;
			}
		} else if (Input.GetMouseButtonDown (0)) {
			
			WriteIntoFile (Application.persistentDataPath, "FileName3.txt",  "FPS:"+f_Fps.ToString("f2"));
			
			
		} 
		
		
		// Because this is an else-if chain, on a frame where Menu or F1 goes down or up, the touch
		// and mouse recording below is skipped.
		if (Input.GetKeyDown (KeyCode.Menu) || Input.GetKeyDown (KeyCode.F1)) {

			StartSever();

		}else if (Input.GetKeyUp (KeyCode.Menu) || Input.GetKeyUp (KeyCode.F1)) {
			KongjianZuangtaiShow=0;
		}else
		if (Input.touchCount > 0)
		{
			Touch oneFingerTouch=Input.GetTouch(0);
			switch (oneFingerTouch.phase)
			{
				
				//手指按下时执行
			case TouchPhase.Began:
				
				string JiluInfo=string.Empty;
				int i=1;
				// GameObject.Find matches any active object with the same name anywhere in the
				// scene, so a child is listed when such an object exists. Each entry is "/" plus
				// the top-level index, a depth digit and the name. For example, the third child
				// "Btn" gives "/31Btn" and its child "Icon" gives "/32Icon".
				if(transform)
				{
					foreach(Transform child in transform)
					{
						if(GameObject.Find(child.name)!=null)
						{
							
							JiluInfo=JiluInfo+"/"+i+"1"+child.name;
						}							
						
						if(child)
						{
							foreach(Transform child1 in child)
							{
								if(GameObject.Find(child1.name)!=null)
								{
									
									JiluInfo=JiluInfo+"/"+i+"2"+child1.name;
								}
								
								if(child1)
								{
									foreach(Transform child2 in child1)
									{
										if(GameObject.Find(child2.name)!=null)
										{
											JiluInfo=JiluInfo+"/"+i+"3"+child2.name;
										}
										
										if(child2)
										{
											foreach(Transform child3 in child2)
											{
												if(GameObject.Find(child3.name)!=null)
												{
													JiluInfo=JiluInfo+"/"+i+"4"+child3.name;
												}
												
												if(child3)
												{
													foreach(Transform child4 in child3)
													{
														if(GameObject.Find(child4.name)!=null)
														{
															JiluInfo=JiluInfo+"/"+i+"5"+child4.name;
														}
														
														if(child4)
														{
															foreach(Transform child5 in child4)
															{
																if(GameObject.Find(child5.name)!=null)
																{
																	JiluInfo=JiluInfo+"/"+i+"6"+child5.name;
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
						
						
						i++;
					}
				}
				
				// Y is flipped because Input.mousePosition counts from the bottom-left. On a
				// 600-pixel-high screen a point at y=100 is logged as 500.
				WriteIntoFile (Application.persistentDataPath, "FileName2.txt", Input.mousePosition.x+"/"+(Screen.height-Input.mousePosition.y)+JiluInfo);
				
				DianjiXinxi=(int)Input.mousePosition.x+"/"+(int)(Screen.height-Input.mousePosition.y)+JiluInfo;
				
				TouchX=(int)Input.mousePosition.x;
				TouchY=(int)(Screen.height-Input.mousePosition.y);
				
				print("DianjiXinxi: "+DianjiXinxi);
				DianjiXinxiShow=1;
				break;
				
				//手指在屏幕上移动执行
			case TouchPhase.Moved:
				
				break;
				
				//手指抬起的执行
			case TouchPhase.Ended:
				
				// Releasing the finger clears the click flag shown in the overlay.
				DianjiXinxiShow=0;
				break; 
			}
		}
		else if (Input.GetMouseButtonDown (0)) {
			
			// Mouse path builds the same path string as the touch path; here the logged line uses
			// integer coordinates.
			string JiluInfo=string.Empty;
			int i=1;
			if(transform)
			{
				foreach(Transform child in transform)
				{
					if(GameObject.Find(child.name)!=null)
					{
						
						JiluInfo=JiluInfo+"/"+i+"1"+child.name;
					}							
					
					if(child)
					{
						foreach(Transform child1 in child)
						{
							if(GameObject.Find(child1.name)!=null)
							{
								
								JiluInfo=JiluInfo+"/"+i+"2"+child1.name;
							}
							
							if(child1)
							{
								foreach(Transform child2 in child1)
								{
									if(GameObject.Find(child2.name)!=null)
									{
										JiluInfo=JiluInfo+"/"+i+"3"+child2.name;
									}
									
									if(child2)
									{
										foreach(Transform child3 in child2)
										{
											if(GameObject.Find(child3.name)!=null)
											{
												JiluInfo=JiluInfo+"/"+i+"4"+child3.name;
											}
											
											if(child3)
											{
												foreach(Transform child4 in child3)
												{
													if(GameObject.Find(child4.name)!=null)
													{
														JiluInfo=JiluInfo+"/"+i+"5"+child4.name;
													}
													
													if(child4)
													{
														foreach(Transform child5 in child4)
														{
															if(GameObject.Find(child5.name)!=null)
															{
																JiluInfo=JiluInfo+"/"+i+"6"+child5.name;
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					
					
					i++;
				}
			}
			
			DianjiXinxi=(int)Input.mousePosition.x+"/"+(int)(Screen.height-Input.mousePosition.y)+JiluInfo;
			
			WriteIntoFile (Application.persistentDataPath, "FileName2.txt", DianjiXinxi);
			
			
			print("DianjiXinxi: "+DianjiXinxi);
			
			
			TouchX=(int)Input.mousePosition.x;
			TouchY=(int)(Screen.height-Input.mousePosition.y);
			DianjiXinxiShow=1;
			
		}
		else if (Input.GetMouseButtonUp (0)) {
			
			DianjiXinxiShow=0;
			
		}
		
	}
	
	/// <summary>
	/// Empties FileName.txt, then lists each descendant name up to six levels deep, one per line
	/// with CRLF, in the form index, depth digit, name. It writes the list, keeps it in
	/// KongjianZuangtai and raises the flag until key up.
	/// </summary>
	void StartSever()
	{


		QingkongFileNeirong (Application.persistentDataPath, "FileName.txt");
		
		string XinxiData=string.Empty;
		int i=1;
		if(transform)
		{
			foreach(Transform child in transform)
			{
				if(GameObject.Find(child.name)!=null)
				{
					Vector3 objPosition = UICamera.currentCamera.WorldToScreenPoint(child.transform.position);
					
					XinxiData=XinxiData+i+"1"+child.gameObject.name+"\r\n";
				}							
				
				if(child)
				{
					foreach(Transform child1 in child)
					{
						if(GameObject.Find(child1.name)!=null)
						{
							Vector3 objPosition = UICamera.currentCamera.WorldToScreenPoint(child1.transform.position);
							
							XinxiData=XinxiData+i+"2"+child1.gameObject.name+"\r\n";
						}
						
						if(child1)
						{
							foreach(Transform child2 in child1)
							{
								if(GameObject.Find(child2.name)!=null)
								{
									Vector3 objPosition = UICamera.currentCamera.WorldToScreenPoint(child2.transform.position);
									
									XinxiData=XinxiData+i+"3"+child2.gameObject.name+"\r\n";
								}
								
								if(child2)
								{
									foreach(Transform child3 in child2)
									{
										if(GameObject.Find(child3.name)!=null)
										{
											Vector3 objPosition = UICamera.currentCamera.WorldToScreenPoint(child3.transform.position);
											
											XinxiData=XinxiData+i+"4"+child3.gameObject.name+"\r\n";
										}
										
										if(child3)
										{
											foreach(Transform child4 in child3)
											{
												if(GameObject.Find(child4.name)!=null)
												{
													Vector3 objPosition = UICamera.currentCamera.WorldToScreenPoint(child4.transform.position);
													
													XinxiData=XinxiData+i+"5"+child4.gameObject.name+"\r\n";
												}
												
												if(child4)
												{
													foreach(Transform child5 in child4)
													{
														if(GameObject.Find(child5.name)!=null)
														{
															Vector3 objPosition = UICamera.currentCamera.WorldToScreenPoint(child5.transform.position);
															
															XinxiData=XinxiData+i+"6"+child5.gameObject.name+"\r\n";
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				
				
				i++;
			}
		}
		
		
		WriteIntoFile (Application.persistentDataPath, "FileName.txt", XinxiData);
		
		KongjianZuangtai= XinxiData;
		
		
		print("KongjianZuangtai: "+KongjianZuangtai);
		
		KongjianZuangtaiShow=1;
		
	}
	
	
	void MyCreatFile(string path, string name)
	{
		
		// Close releases the handle returned by File.Create, so the StreamWriters used later can
		// open the file.
		File.Create(path+"//"+name).Close();
	}
	void DeleteFile(string path, string name)
	{
		
		// File.Delete does not throw when the file is absent, so the first run needs no existence
		// check.
		File.Delete(path+"//"+name);
	}
	void QingkongFileNeirong(string path, string name)
	{
		// Opening with append false truncates the file; any exception is swallowed and leaves the
		// file unchanged.
		try
		{
			StreamWriter writer=new StreamWriter(path+"//"+name,false);
			
			writer.Write(string.Empty);
			
			writer.Close();
		}
		catch (Exception)
		{
		}
		
	}
	void WriteIntoFile(string path, string name,string info)
	{
		try
		{
			// Append mode adds one line per call; failures are swallowed, so a missing log line
			// leaves no other trace.
			StreamWriter writer=new StreamWriter(path+"//"+name,true);
			
			writer.WriteLine(info);
			
			writer.Close();
		}
		catch (Exception)
		{
		}
	}
	
	/// <summary>
	/// Reads a whole file from persistentDataPath; any failure to open or read yields an empty
	/// string.
	/// </summary>
	public string ReadFile(string name)
	{
		StreamReader reader=null;
		string info=string.Empty;
		try
		{
			reader=File.OpenText(Application.persistentDataPath+"//"+name);
			
			if(reader!=null)
			{
				info=	reader.ReadToEnd();
			}						
			
			reader.Close();
			reader.Dispose();
		}
		catch (Exception)
		{
		}
		return info;
	}
}
