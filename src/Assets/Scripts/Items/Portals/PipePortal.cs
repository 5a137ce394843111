using UnityEngine;

namespace Assets.Scripts.Items.Portals
{
    public class PipePortal : BasePortal
    {
        #region Public Variables

        public float exitSpeed = 1f;

        #endregion

        #region Public Functions

        /// <summary>
        /// Exit velocity always points along this portal's right axis at exitSpeed, whatever the
        /// incoming speed.
        /// </summary>
        public override void SendObject(GameObject go)
        {
            base.SendObject(go);
            var rg2d = go.GetComponent<Rigidbody2D>();
            rg2d.velocity = transform.right*exitSpeed;
        }

        #endregion
    }
}
