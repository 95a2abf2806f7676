using UnityEngine;

public partial class SetLoader {
	/// <summary>
	/// Loads the data set at dspath into dataSet and activates it. Each of its trackables gets a
	/// MyTrackableEventHandler and an SAI whose ActorName is the trackable's name, the key under
	/// which loadXML put its actor in ARStage.Actors.
	/// </summary>
	void LoadImageTracker(string dspath){
		dataSet=imageTracker.CreateDataSet();
		if(!dataSet.Load(dspath,DataSet.StorageType.STORAGE_ABSOLUTE)){
			Debug.LogError("data set failed to load: "+dspath);
			return;
		}
		imageTracker.ActivateDataSet(dataSet);
		foreach(TrackableBehaviour tb in dataSet.GetTrackableBehaviours()){
			tb.gameObject.AddComponent<MyTrackableEventHandler>();
			tb.gameObject.AddComponent<SAI>().ActorName=tb.TrackableName;
		}
	}
}
