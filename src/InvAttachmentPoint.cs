/*
 * Keeps one instance of an item prefab as a child of this transform for one equipment slot; Attach
 * swaps the instance only when a different prefab is passed in.
 */
using UnityEngine;

/// <summary>
/// Attach to a bone to specify where to attach items when equipped.
/// </summary>

[AddComponentMenu("NGUI/Examples/Item Attachment Point")]
public class InvAttachmentPoint : MonoBehaviour
{
	public InvBaseItem.Slot slot;

	GameObject mPrefab;
	GameObject mChild;

	/// <summary>
	/// Attach the specified GameObject to the attachment point.
	/// </summary>

	public GameObject Attach (GameObject prefab)
	{
		// Passing the same prefab again returns the current child without rebuilding it.
		if (mPrefab != prefab)
		{
			mPrefab = prefab;

			if (mChild != null)
			{
				Destroy(mChild);
			}

			if (mPrefab != null)
			{
				Transform t = transform;
				mChild = Instantiate(mPrefab, t.position, t.rotation) as GameObject;

				Transform ct = mChild.transform;
				ct.parent = t;
				// Local values are reset after parenting so the child sits exactly on the
				// attachment point at unit scale, whatever the parent's transform is.
				ct.localPosition = Vector3.zero;
				ct.localRotation = Quaternion.identity;
				ct.localScale = Vector3.one;
			}
		}
		return mChild;
	}
}
