// Plain stand-in for the AR SDK (the QCAR types): there is no camera and no recognition. Trackers and
// data sets read the data set's XML; a card is found or lost when the player says so
// (TrackableBehaviour.SetStatus), and each registered handler hears it.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace Vuforia
{
	/// <summary>The SDK's namespace, so that `using Vuforia;` resolves.</summary>
	public static class QCARVersion { public const string Name = "stand-in"; }
}

public interface ITrackableEventHandler
{
	void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
}

public class TrackableBehaviour : MonoBehaviour
{
	public enum Status { UNKNOWN = -2, UNDEFINED = -1, NOT_FOUND = 0, DETECTED = 2, TRACKED = 3 }
	public string TrackableName;
	public Status CurrentStatus = Status.NOT_FOUND;
	readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

	public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { handlers.Add(handler); }

	/// <summary>The card is seen or lost: each registered handler hears the change.</summary>
	public void SetStatus(Status status)
	{
		Status previous = CurrentStatus;
		CurrentStatus = status;
		foreach (ITrackableEventHandler h in handlers.ToArray()) h.OnTrackableStateChanged(previous, status);
	}
}

public class ImageTargetBehaviour : TrackableBehaviour { }

public class DataSet
{
	public enum StorageType { STORAGE_APP, STORAGE_APPRESOURCE, STORAGE_ABSOLUTE }
	readonly List<string> targets = new List<string>();
	internal List<TrackableBehaviour> behaviours = new List<TrackableBehaviour>();

	/// <summary>Reads the names of the data set's ImageTarget elements.</summary>
	public bool Load(string path, StorageType storageType)
	{
		var doc = new XmlDocument { XmlResolver = null };
		try { doc.Load(path); }
		catch (System.Exception e) { Debug.LogError("DataSet.Load: " + e.Message); return false; }
		targets.Clear();
		foreach (XmlElement e in doc.GetElementsByTagName("ImageTarget")) targets.Add(e.GetAttribute("name"));
		return true;
	}

	/// <summary>One trackable object a target, made when the data set is activated.</summary>
	internal void Activate()
	{
		foreach (string name in targets)
		{
			var go = new GameObject(name);
			ImageTargetBehaviour tb = go.AddComponent<ImageTargetBehaviour>();
			tb.TrackableName = name;
			behaviours.Add(tb);
		}
	}
	internal void Destroy() { foreach (TrackableBehaviour b in behaviours) Object.Destroy(b.gameObject); behaviours.Clear(); }
	public IEnumerable<TrackableBehaviour> GetTrackableBehaviours() { return behaviours.Where(b => b); }
}

public abstract class Tracker { }

public class ImageTracker : Tracker
{
	readonly List<DataSet> dataSets = new List<DataSet>();
	public DataSet CreateDataSet() { var d = new DataSet(); dataSets.Add(d); return d; }
	public bool ActivateDataSet(DataSet dataSet) { dataSet.Activate(); return true; }
	public bool DestroyAllDataSets(bool destroyTrackables)
	{
		foreach (DataSet d in dataSets) if (destroyTrackables) d.Destroy();
		dataSets.Clear();
		return true;
	}
}

public class TrackerManager
{
	public static readonly TrackerManager Instance = new TrackerManager();
	readonly ImageTracker imageTracker = new ImageTracker();
	public T GetTracker<T>() where T : Tracker { return imageTracker as T; }
}

public class CameraDevice
{
	public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO, FOCUS_MODE_INFINITY, FOCUS_MODE_MACRO }
	public static readonly CameraDevice Instance = new CameraDevice();
	public FocusMode Mode { get; private set; }
	/// <summary>Answers that the mode was set.</summary>
	public bool SetFocusMode(FocusMode mode) { Mode = mode; return true; }
}

public static class QCARRuntimeUtilities
{
	/// <summary>On the phone the SDK reports itself enabled.</summary>
	public static bool IsQCAREnabled() { return true; }
}

public class AndroidUnityPlayer { }

public class WireframeBehaviour : MonoBehaviour { }

public class KeepAliveAbstractBehaviour : MonoBehaviour { }
public class MarkerAbstractBehaviour : TrackableBehaviour { }
public class MaskOutAbstractBehaviour : MonoBehaviour { public Material maskMaterial; }
public class MultiTargetAbstractBehaviour : TrackableBehaviour { }
public class PropAbstractBehaviour : TrackableBehaviour { }
public class QCARAbstractBehaviour : MonoBehaviour { protected AndroidUnityPlayer mAndroidUnityPlayer; }
public class SetBGCameraLayerAbstractBehaviour : MonoBehaviour { }
public class SmartTerrainAbstractBehaviour : MonoBehaviour { }
public class SurfaceAbstractBehaviour : TrackableBehaviour { }
public class TextRecoAbstractBehaviour : MonoBehaviour { }
public class TurnOffAbstractBehaviour : MonoBehaviour { }
public class UserDefinedTargetBuildingAbstractBehaviour : MonoBehaviour { }
public class VirtualButtonAbstractBehaviour : MonoBehaviour { }
public class WebCamAbstractBehaviour : MonoBehaviour { }
public class WordAbstractBehaviour : TrackableBehaviour { }
