/*
 * Links two portals and shapes exit velocity. A few milliseconds after `Start`, `Validate` pairs
 * this portal, in both directions, with the first `Portal` whose `portalName` equals
 * `destinationName`. In the level creator, it also draws a line between the pair. `SendObject`
 * then zeroes, keeps, rotates or replaces the blob's velocity according to the three flags.
 */
using LevelCreator;
using UnityEngine;

namespace Assets.Scripts.Items.Portals
{
	public class Portal : BasePortal
	{

		#region Public Variables
		public bool keepSpeed = true;
		public bool rotateSpeed = false;
		public bool setSpeed = false;
		public float speedLimit = 10f;

		[SaveLC]
		public string portalName;

		[SaveLC]
		public string destinationName;
		#endregion

		#region Private Functions

		private void Start()
		{
			Invoke("Validate", 0.01f);
		}
		#endregion

		#region Public Functions

		public void Validate()
		{
			// A match sets both ends and returns at once, so the line setup below waits for a
			// later call. With no match, the portal is deactivated outside the level creator and
			// left alone inside it.
			if (!_destination)
			{
				var portals = FindObjectsOfType<Portal>();
				foreach (var portal in portals)
				{
					if (portal.portalName.Equals(destinationName))
					{
						_destination = portal;
						portal._destination = this;
						return;
					}
				}
				if (!_destination && !LevelCreatorManager.Instance)
				{
					gameObject.SetActive(false);
				}
			}

			if (_destination && LevelCreatorManager.Instance)
			{
				// The check covers both ends, so only one `PortalPair` and one line exist per
				// pair.
				if(GetComponent<PortalPair>() == null && _destination.GetComponent<PortalPair>() == null)
				{
					var pair = gameObject.AddComponent<PortalPair>();
					pair.portal1 = transform;
					pair.portal2 = _destination.transform;

					var l = gameObject.AddComponent<LineRenderer>();
					l.useWorldSpace = true;
					l.SetWidth(0.1f, 0.1f);
					l.material = (Material)Resources.Load("LevelCreator/Material_Line", typeof(Material));
					pair.line = l;
				}
			}
		}

		public override void SendObject(GameObject go)
		{
			base.SendObject(go);
			var rg2d = go.GetComponent<Rigidbody2D>();
			if (!keepSpeed)
			{
				rg2d.velocity = Vector2.zero;
			}
			else
			{
				var vel = rg2d.velocity;
				if (rotateSpeed)
				{
					// The turn from this portal to its destination, 0 to 360 counterclockwise, is
					// taken relative to facing opposite ways; a destination turned 90 degrees
					// counterclockwise turns velocity by -90, one turned clockwise by 90.
					var angle = (_destination.transform.rotation * Quaternion.Inverse(transform.rotation)).eulerAngles.z;
					angle -= 180f;
					vel = Quaternion.AngleAxis(angle, Vector3.forward) * vel;
				}
				if (setSpeed)
				{
					// This runs after rotation and replaces its result. `speedLimit` here is the
					// exact exit speed along this portal's right axis, not a cap.
					vel = transform.right * speedLimit;
				}
				rg2d.velocity = vel;
			}
		}

		#endregion
	}
}
