/*
 * Links two portal transforms in the level editor. When a LevelCreatorManager instance exists at
 * Start, it shows a line between the portals and a coroutine redraws it each frame. If the first
 * portal has no name, both get fresh GUID names that point at each other. If either portal is
 * gone, the survivor is removed from the editor and the pair destroys itself. Outside the editor
 * the line stays hidden.
 */
using System;
using System.Collections;
using Assets.Scripts.Components;
using Assets.Scripts.Items.Portals;
using LevelCreator;
using UnityEngine;

public class PortalPair : MonoBehaviour
{
	public Transform portal1;
	public Transform portal2;
	public LineRenderer line;

	private Portal _p1;
	private Portal _p2;

	void Start()
	{
		if (LevelCreatorManager.Instance)
		{
			_p1 = portal1.GetComponent<Portal>();
			_p2 = portal2.GetComponent<Portal>();
			
			line.enabled = true;
			StartCoroutine(UpdateMe());

			if (string.IsNullOrEmpty(_p1.portalName))
			{
				_p1.portalName = Guid.NewGuid().ToString();
				_p2.portalName = Guid.NewGuid().ToString();
				_p1.destinationName = _p2.portalName;
				_p2.destinationName = _p1.portalName;
			}
		}
		else
		{
			line.enabled = false;
		}
	}

	IEnumerator UpdateMe()
	{
		while (true)
		{
			// Unity's overloaded bool conversion makes a destroyed Transform read as false here.
			if (!portal1 || !portal2)
			{
				if (portal1) LevelCreatorManager.Instance.RemoveObject(portal1.GetComponent<BaseObject>());
				if (portal2) LevelCreatorManager.Instance.RemoveObject(portal2.GetComponent<BaseObject>());
				
				Destroy(this.gameObject);
				yield break;
			}
			
			
			line.SetPosition(0, portal1.position);
			line.SetPosition(1, portal2.position);
			yield return null;
		}
	}
	
	public void DestroyPair()
	{
		LevelCreatorManager.Instance.RemoveObject(_p1);
		LevelCreatorManager.Instance.RemoveObject(_p2);
		
		Destroy(this.gameObject);
	}
}
