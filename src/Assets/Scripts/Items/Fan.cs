/*
 * Supplies a rotated wind force to an influence region. Start subscribes GetBlowForce to the
 * region's request event, and OnDestroy unsubscribes it.
 */
using UnityEngine;
using Assets.Scripts.Components;
using Assets.Scripts.Enums;
using Assets.Scripts.Managers;

namespace Assets.Scripts.Items
{
    public class Fan : BaseItem, IManageZIndex
    {
        #region Private

        [Header("Animation")]
        [SerializeField] private Animator _animator;

        public Influence influenceRegion;
        [Header("Blow Force")]
        [SerializeField] private Vector2 _blowForce = new Vector2(5,0);

        #endregion
        #region Behaviour

        public void ManageZIndex()
        {
            SetZIndex(ObjectName.Fan);
        }
        private void Start ()
        {
            if ( influenceRegion )
            {
                influenceRegion.OnInfluenceRequested += GetBlowForce;
            }
        }

        #endregion
        #region Fan methods

        private Vector2 GetBlowForce()
        {
            // The force turns with the fan: the default (5,0) on a fan rotated 90 degrees about z
            // becomes (0,5).
            return transform.rotation * _blowForce;
        }

        private void OnDestroy()
        {
            if ( influenceRegion )
            {
                influenceRegion.OnInfluenceRequested -= GetBlowForce;
            }
        }

        #endregion
    }
}
