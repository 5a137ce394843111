namespace Assets.Scripts.UI
{
    using GameData;
    using Managers;
    using UI.Widgets;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// One store tab: a consumable (in the order of Defaults.iapConsumablesNames), or for the
    /// special tab the non-consumable, with how many the player owns and a buy button.
    /// </summary>
    public class StorePanelUI : MonoBehaviour
    {
        public bool isSpecial;
        public Text txtOwned;
        public GraphicButton btnBuy;

        private string _productId;

        private void Awake()
        {
            btnBuy.OnClick += Buy;
        }

        private void OnDestroy()
        {
            btnBuy.OnClick -= Buy;
        }

        public void Init(int index)
        {
            _productId = isSpecial ? Defaults.iapNonConsumablesNames[index] : Defaults.iapConsumablesNames[index];
            UpdateOwned();
        }

        private void UpdateOwned()
        {
            if (!isSpecial)
            {
                txtOwned.text = Manager.Data.Player.Extras.GetConsumableIAP(_productId).Owned.ToString();
            }
        }

        private void Buy(string arg)
        {
            Manager.Audio.PlayMenuClick();
            Manager.IAPManager.BuyProduct(_productId);
            UpdateOwned();
        }
    }
}
