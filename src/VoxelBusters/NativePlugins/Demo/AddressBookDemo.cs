/*
 * Holds serialized row-height and contact-limit settings, plus cached contacts, pictures and a
 * scroll view, for an address-book demo.
 */
using VoxelBusters.Utility;
using UnityEngine;

namespace VoxelBusters.NativePlugins.Demo
{
	public class AddressBookDemo : NPDisabledFeatureDemo
	{
		#region Fields

		[SerializeField]
		private	float m_eachRowHeight	= 150f;

		[SerializeField]
		private int m_maxContactsToRender 	= 50;    

		private float   				m_eachColumnWidth;
		private AddressBookContact[]	m_contactsInfo;
		private Texture[]				m_contactPictures;
		private GUIScrollView			m_contactsScrollView;
		#endregion
	}
}
