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
        /// incoming speed; the first read of velocity is overwritten.
        /// </summary>
        public override void SendObject(GameObject go)
        {
            base.SendObject(go);
            var rg2d = go.GetComponent<Rigidbody2D>();
            var vel = rg2d.velocity;
            vel = transform.right*exitSpeed;
            rg2d.velocity = vel;
        }

        #endregion
    }
}
