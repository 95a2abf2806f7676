/*
 * Loads an AR dataset in two phases. Setting the static NeedLoad makes Update start a background
 * thread. That thread parses the named dataset's set XML into ARActor entries in ARStage.Actors
 * and queues LoadImageTracker with the dataset path. Update then dequeues at most one delegate per
 * frame and calls it on the main thread. currentDataSets records each dataset name once it is
 * queued, so a name already in it is skipped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
public partial class SetLoader : MonoBehaviour {	
	/// <summary>
	/// Cached once in Start and shared by all instances as a static.
	/// </summary>
	public static ImageTracker imageTracker;
	public static DataSet dataSet;
	public static ArrayList currentDataSets=new ArrayList();	
	public static bool NeedLoad=false;
	Thread LoadXmlThread;
	private LoadTracker lt;
	private Queue<LoadTracker> LoadTrackerQueue = new Queue<LoadTracker>();	

	void Start () {
		if(imageTracker == null) {
			imageTracker = TrackerManager.Instance.GetTracker<ImageTracker> ();
		}				
	}
	
	void Update () {	
		if(NeedLoad){
			if(dataSet!=null){
				// Queued loads that have not run yet are discarded before all data sets are
				// destroyed.
				lock(LoadTrackerQueue) LoadTrackerQueue.Clear();
				imageTracker.DestroyAllDataSets (true);
			}
			LoadXmlThread=new Thread(new ThreadStart(loadDataSetsFromDB));
			LoadXmlThread.IsBackground=true;
			LoadXmlThread.Start();
			NeedLoad=false;
		}
		// The queue is shared with the loader thread, so access is locked; dspath is read under
		// the same lock it was written in.
		lock(LoadTrackerQueue){
			if(LoadTrackerQueue.Count>0){
				lt = LoadTrackerQueue.Dequeue();
				lt(dspath);
			}
		}
	}
	
	void OnDisable(){
	}

	private string dspath;
	//线程加载数据库文件
	void loadDataSetsFromDB(){
		string dataName=MainThread.DataBaseName;
		// Empty names and already loaded names do nothing. For name X, the actors come from
		// DataSetsPath+"X/Xset.xml" and the queued path is DataSetsPath+"X/X.xml".
		if(dataName!=string.Empty&&!currentDataSets.Contains(dataName)){
			string dataPath=Global.DataSetsPath+dataName+"/"+dataName+".xml";
			loadXML(Global.DataSetsPath+dataName+"/",dataName);
			lock(LoadTrackerQueue){
				dspath=dataPath;
				LoadTrackerQueue.Enqueue(LoadImageTracker);
			}
			currentDataSets.Add(dataName);
		}
	}

	private delegate void LoadTracker(string dspath);

	private static Dictionary<string,int> dl;

	void loadXML(string path, string dsname){
		string fileName=dsname+"set.xml";
		XmlDocument xmlDoc=new XmlDocument();
		// With no resolver, external references in the XML are not fetched.
		xmlDoc.XmlResolver=null;
		xmlDoc.Load(path+fileName);
		if(xmlDoc!=null){
			XmlNode root=xmlDoc.DocumentElement;
			foreach (XmlElement actorNode in root.ChildNodes) {
				ARActor actor=new ARActor();
				actor.name=actorNode.GetAttribute("name");
				actor.type=ACTOR_TYPE.MODEL;
				// XmlElement.GetAttribute returns an empty string for a missing attribute. With
				// folder ".../X/", actor A uses ".../X/A/"; otherPath B makes it ".../X/B/" and
				// stores B as otherName.
				if(actorNode.GetAttribute("otherPath")!=null&&actorNode.GetAttribute("otherPath")!=string.Empty){
				    actor.path=path+actorNode.GetAttribute("otherPath")+"/";
					actor.otherName = actorNode.GetAttribute("otherPath");
				}else{
					actor.path=path+actor.name+"/";
				}
				if(actorNode.GetAttribute("interact")!=null&&actorNode.GetAttribute("interact")!=string.Empty){
					// Enum.Parse needs text that matches an enum member name and throws otherwise;
					// the same holds for kind and for the finger and state attributes.
					actor.interact=(INTERACT)System.Enum.Parse(typeof(INTERACT),actorNode.GetAttribute("interact"));
				}
				if(actorNode.GetAttribute("kind")!=null&&actorNode.GetAttribute("kind")!=string.Empty){
					actor.kind=(KIND)System.Enum.Parse(typeof(KIND),actorNode.GetAttribute("kind"));
				}
				if(actorNode.GetAttribute("stateNum")!=null&&actorNode.GetAttribute("stateNum")!=string.Empty){
					actor.stateAllNum=int.Parse(actorNode.GetAttribute("stateNum"));
				}
				if(actorNode.GetAttribute("className")!=null&&actorNode.GetAttribute("className")!=string.Empty){
					actor.andClassName = actorNode.GetAttribute("className");
				}
				actor.mainModelName=actorNode.GetAttribute("mainModel");
				// A missing mainModel attribute makes the main model default to the actor name.
				if(actor.mainModelName==string.Empty){
					actor.mainModelName=actor.name;
				}
				int count=0;
				foreach (XmlElement child in actorNode.ChildNodes) {
					switch(child.Name){
					case "class":
						if(child.GetAttribute("name").Equals("NormalAnimals")){
							foreach(XmlElement property in child.ChildNodes){
								if(property.GetAttribute("name").Equals("HowlAudio")){
									actor.hasHowlAudio=bool.Parse(property.InnerText);
								}
								if(property.GetAttribute("name").Equals("ClawAudio")){
									actor.hasClawAudio=bool.Parse(property.InnerText);
								}
							}
						}
						if(child.GetAttribute("name").Equals("Mechanics")){
							foreach(XmlElement property in child.ChildNodes){
								if(property.GetAttribute("name").Equals("ParticleName")){
									actor.ParticleName=property.InnerText;
								}
							}
						}						
						count++;
						break;
					case "button":
						actor.buttons.Add(child.InnerText);
						break;
					case "finger":
						FingerEvent fe=new FingerEvent();
						fe.action=(ACTION)System.Enum.Parse(typeof(ACTION),child.GetAttribute("action"));
						fe.type=(FingerType)System.Enum.Parse(typeof(FingerType),child.GetAttribute("type"));
						// parts is comma-separated: "A,B" gives two PartOfBody values in that
						// order.
						string[] parts=child.GetAttribute("parts").Split(',');
						fe.parts=new PartOfBody[parts.Length];
						int i=0;
						foreach (string p in parts) {
							fe.parts[i]=(PartOfBody)System.Enum.Parse(typeof(PartOfBody),p);
							i++;
						}				
						if(child.GetAttribute("sound")!=null&&child.GetAttribute("sound")!=string.Empty){
							fe.soundName=child.GetAttribute("sound");
						}
						actor.fingerEvents.Add(fe);
						break;
					case "state":
						ScenenStepFinerEvent sfe=new ScenenStepFinerEvent();
						sfe.step=(ScenenStateStep)System.Enum.Parse(typeof(ScenenStateStep),child.GetAttribute("step"));
						sfe.type=(FingerType)System.Enum.Parse(typeof(FingerType),child.GetAttribute("type"));
						// Position is read the same way into PartOfScene values.
						string[] positions=child.GetAttribute("Position").Split(',');
						sfe.parts=new PartOfScene[positions.Length];
						int j=0;
						foreach(string p in positions){
							sfe.parts[j]=(PartOfScene)System.Enum.Parse(typeof(PartOfScene),p);
							j++;
						}
						if(child.GetAttribute("stepsound")!=null&&child.GetAttribute("stepsound")!=string.Empty){
							sfe.stepSoundName=child.GetAttribute("stepsound");
						}
						if(child.GetAttribute("objName")!=null&&child.GetAttribute("objName")!=string.Empty){
							sfe.objName=child.GetAttribute("objName");
						}
						if(child.GetAttribute("resetAni")!=null&&child.GetAttribute("resetAni")!=string.Empty){
							sfe.resetAni=bool.Parse(child.GetAttribute("resetAni"));
						}
						actor.stepFingerEvents.Add(sfe);
						break;
					}
				}
				// Each actor is keyed by its name attribute.
				ARStage.Actors.Add(actor.name,actor);		
			}	
		}
	}	
}
